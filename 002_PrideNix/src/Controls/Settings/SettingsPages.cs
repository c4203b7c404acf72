namespace PrideNix.Controls.Settings
{
    /// <summary>
    /// All our settings pages for our tab enumerated
    /// </summary>
    public enum SettingsPages
    {
        /// <summary>
        /// Values number from 0 in declared order; inserting a member renumbers later ones.
        /// </summary>
        GeneralSettings,
        CameraSettings,
        GridSettings,
    }
}
