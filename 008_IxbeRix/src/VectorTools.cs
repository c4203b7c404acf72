/*
 * Names ten vector tools: pens, three selectors, fill, resizer, rubber and shape, with ZNone as
 * the last value.
 */
namespace IxbeRix
{
    #region Using directives

    #endregion

    public enum VectorTools
    {
        WigglePen,
        StraightPen,
        Selector,
        SubSelector,
        PointSelector,
        Fill,
        Resizer,
        Rubber,
        Shape,
        ZNone,
    }
}
