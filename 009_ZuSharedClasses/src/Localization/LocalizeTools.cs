using System.Resources;

namespace ZuiOSLib
{
    /// <summary>
    /// Looks up the program's text by key in the Strings table. A key with no entry gives its
    /// own words (underscores as spaces).
    /// </summary>
    public static partial class LocalizeTools
    {
        static readonly ResourceManager strings = new ResourceManager("ZuiOSLib.Localization.Strings", typeof(LocalizeTools).Assembly);

        public static string GetString(string key)
        {
            string text = strings.GetString(key);
            return text != null ? text : key.Replace('_', ' ').Trim();
        }
    }
}

namespace ZuSharedClasses.Localization
{
    /// <summary>The name 009's older lines call; the table is ZuiOSLib.LocalizeTools.</summary>
    public static class LocalizeTools
    {
        public static string GetString(string key) { return ZuiOSLib.LocalizeTools.GetString(key); }
    }
}
