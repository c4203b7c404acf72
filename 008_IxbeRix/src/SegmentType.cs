/*
 * Separates the two segment kinds, a straight line or a curve.
 */
namespace IxbeRix
{
    #region Using directives

    #endregion

    public enum SegmentType
    {
        Line,
        Curve,
    }
}
