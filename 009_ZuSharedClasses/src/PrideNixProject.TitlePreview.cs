using System.Drawing;
using System.Linq;
using ZuGraphics;

namespace ZuiOSLib
{
    /// <summary>
    /// The film behind the title editor's preview, and the image files a title background may be.
    /// </summary>
    public partial class PrideNixProject
    {
        /// <summary>An open-file dialog pattern for every image extension (ImageExtensions).</summary>
        public static string ImageExtensionFilter
        {
            get { return string.Join(";", ImageExtensions.Select(e => "*." + e)); }
        }

        /// <summary>
        /// Draws the film at frameIndex (or the given frames) with the titles showing there, all but
        /// excludeTitle (the one the editor shows itself), at size onto ctx. lowRes draws the tracks'
        /// preview images, fast enough for each tick of a playing preview.
        /// </summary>
        public void DrawCompositeFrame(ZuGraphicsContext ctx, System.Drawing.Size size, int frameIndex, AnimationFrameCollection frames, ZuTitle excludeTitle, bool lowRes = false)
        {
            Rectangle rect = new Rectangle(Point.Empty, size);
            using (Bitmap bmp = new Bitmap(size.Width, size.Height))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.Clear(DefaultBackgroundColour);
                    if (frames == null)
                        frames = GetFramesAtIndex(frameIndex);
                    if (frames != null)
                        frames.DrawFrameImage(g, rect, rect, lowRes ? AnimationFrame.FrameImageType.Preview : AnimationFrame.FrameImageType.Production);
                    ZuTitleCollection titles = Titles.GetTitlesAtFrame(frameIndex);
                    if (titles != null)
                        foreach (ZuTitle title in titles)
                            if (title != excludeTitle)
                                title.CreateTitlesImage(g, size, frameIndex - title.StartFrame);
                }
                ctx.DrawImage(bmp, rect, !lowRes);
            }
        }
    }
}
