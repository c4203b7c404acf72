using System.Drawing;
using ZuGraphics;

namespace ZuiOSLib
{
    /// <summary>The title editor's pictures. The art is not in the project, so each is a blank placeholder of its size.</summary>
    public static partial class LocalizeTools
    {
        static ZuImage Blank(int width, int height) { return new Bitmap(width, height); }

        public static ZuImage TitlePresetStyles { get { return Blank(48, 48); } }
        public static ZuImage TitlesCustomise { get { return Blank(48, 48); } }
        public static ZuImage TitlesFX { get { return Blank(48, 48); } }
        public static ZuImage TitlesSpeechBubble { get { return Blank(48, 48); } }
        public static ZuImage TitlesAnimations { get { return Blank(48, 48); } }
        public static ZuImage TitleColourPaletteIcon { get { return Blank(48, 48); } }
        public static ZuImage TitleBackgroundIcon { get { return Blank(48, 48); } }
        public static ZuImage CrossHair { get { return Blank(20, 20); } }
        public static ZuImage NoneBlack { get { return Blank(100, 80); } }
    }
}
