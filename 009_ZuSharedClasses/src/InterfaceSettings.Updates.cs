namespace ZuiOSLib
{
    public partial class InterfaceSettings
    {
        /// <summary>An update the start-up check finds is downloaded without asking.</summary>
        public bool AutomaticallyDownloadUpdates { get; set; }
    }
}

namespace ZuiOSLib
{
    public static partial class LC
    {
        /// <summary>The text of key with args put into its {0}, {1}...</summary>
        public static string gs(string key, object[] args)
        {
            return string.Format(LocalizeTools.GetString(key), args);
        }
    }
}
