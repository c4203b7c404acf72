/*
 * Gives three shape fill modes: no fill, line and fill, or no line.
 */
namespace IxbeRix
{
    #region Using directives

    #endregion

    public enum ShapeFillMode
    {
        NoFill,
        LineAndFill,
        NoLine,
    }
}
