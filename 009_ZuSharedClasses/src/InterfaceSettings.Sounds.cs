namespace ZuiOSLib
{
    public partial class InterfaceSettings
    {
        /// <summary>Set while narration is recorded, so the film plays without its sounds.</summary>
        public bool bMute { get; set; }
    }
}
