/*
 * Lists three line kinds as enum values: none, straight or free-form.
 */
namespace IxbeRix
{
    #region Using directives

    #endregion

    public enum LineTypes
    {
        None,
        Straight,
        FreeForm,
    }
}
