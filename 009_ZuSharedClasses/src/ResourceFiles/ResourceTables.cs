using System.Resources;

namespace ZuiOSLib
{
    /// <summary>Serialized preset speech bubbles (byte[] entries).</summary>
    internal static class SpeechBubbles
    {
        internal static readonly ResourceManager ResourceManager = new ResourceManager("ZuiOSLib.ResourceFiles.SpeechBubbles", typeof(SpeechBubbles).Assembly);
    }

    /// <summary>Background images for blank clips, by name.</summary>
    internal static class TitleBackgrounds
    {
        internal static readonly ResourceManager ResourceManager = new ResourceManager("ZuiOSLib.ResourceFiles.TitleBackgrounds", typeof(TitleBackgrounds).Assembly);
    }
}
