/*
 * Defines nine resize modes in all: None plus eight other named values.
 */
namespace IxbeRix
{
    #region Using directives

    #endregion

    public enum ResizeModes
    {
        None,
        N,
        S,
        E,
        W,
        NE,
        NW,
        SW,
        SE,
    }
}
