/*
 * Shows an image and raises PixelColorSelected with the colour of the pixel under a mouse-up. The
 * click position is mapped from the displayed size to the image's own pixel size.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ZuGraphics;

namespace PrideNix.Controls.CapturedImageTabs
{
    /// <summary>
    /// Interaction logic for PrideNixCt_ImagePixelSelector.xaml
    /// </summary>
    public partial class ZuImagePixelSelector : UserControl
    {
        private ZuImage image;

        public class EventColorArgs : EventArgs
        {
            ZuColor color;
            public ZuColor Color { get { return color; } set { color = value; } }
            public EventColorArgs(ZuColor col) { color = col; }
        }
        public event EventHandler<EventColorArgs> PixelColorSelected;

        public ZuImagePixelSelector()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Null or invalid images are ignored and the previous image stays shown.
        /// </summary>
        public void SetImage(ZuImage img)
        {
            if (img != null && img.isValid)
            {
                image = img;
                imgTheImage.Source = image.Img;
            }
        }

        private void imgTheImage_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (image == null)
            {
                return;
            }

            ZuPixelData pd = new ZuPixelData(image);

            PointF clickedPixel = (PointF)e.GetPosition(imgTheImage);
            // The ratios scale display coordinates to image pixels. For example, an image 1920
            // wide shown 480 wide gives xRatio 4, so a click at x 100.3 becomes 401.2, truncated
            // to 401.
            double xRatio = image.Width / imgTheImage.RenderSize.Width;
            double yRatio = image.Height / imgTheImage.RenderSize.Height;
            PointF actualPixel = new PointF((int)(clickedPixel.X * xRatio), (int)(clickedPixel.Y * yRatio));

            // Only the upper bounds are checked. A click mapping exactly onto Width or Height is
            // skipped.
            if (actualPixel.X < pd.Width && actualPixel.Y < pd.Height)
            {
                ZuColor color = pd.GetPixelColor(actualPixel);

                if (PixelColorSelected != null)
                {
                    // The event is raised with a null sender.
                    PixelColorSelected(null, new EventColorArgs(color));
                }
            }
        }
    }
}
