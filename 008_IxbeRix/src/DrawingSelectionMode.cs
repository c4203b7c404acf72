/*
 * Enumerates the two modes for a drawing selection, rectangle or lasso.
 */
namespace IxbeRix
{
    #region Using directives

    #endregion

    public enum DrawingSelectionMode
    {
        Rectangle,
        Lasso,
    }
}
