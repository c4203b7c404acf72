/*
 * Shows six shape buttons, each with a yellow-filled, black-outlined picture of its shape drawn at
 * run time to fit the button. The pictures are drawn in Loaded because they depend on each
 * button's RenderSize, which WPF layout sets. A click hands that shape's picture and its
 * DrawingShapes value to whatever was assigned to ButtonPressed. With nothing assigned, clicks do
 * nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using ZuiOSLib;
using ZuGraphics;
using LorriBex;
using DrawingShapes = ZuiOSLib.PrideNixProject.DrawingShapes;

namespace PrideNix.Controls
{
    /// <summary>
    /// Interaction logic for ZuShapeSelector.xaml
    /// </summary>
    public partial class ZuShapeSelector : UserControl
    {
        public ZuShapeSelector()
        {
            this.InitializeComponent();
            this.Loaded += this.ZuShapeSelector_Loaded;
        }

        private void ZuShapeSelector_Loaded(object sender, RoutedEventArgs e)
        {
            imgStar.Source = this.GetShapeImage(DrawingShapes.Star, btnStar).Img;
            imgExplode.Source = this.GetShapeImage(DrawingShapes.Explode, btnExplode).Img;
            imgCircle.Source = this.GetShapeImage(DrawingShapes.Circle, btnCircle).Img;
            imgArrow.Source = this.GetShapeImage(DrawingShapes.Arrow, btnArrow).Img;
            imgSquare.Source = this.GetShapeImage(DrawingShapes.Square, btnSquare).Img;
            imgLightening.Source = this.GetShapeImage(DrawingShapes.Lightning, btnLightening).Img;
        }

        /// <summary>
        /// Builds a square image from the button's size: the button rectangle is shrunk by 10 on
        /// every side, and its height becomes the square's side. An 80x60 button gives a 60x40
        /// rectangle and so a 40x40 image, with the shape drawn from (2,2) to (38,38), leaving a
        /// 2-pixel margin.
        /// </summary>
        private ZuImage GetShapeImage(DrawingShapes shape, ZuBlankButton btn)
        {
            RectangleF rectangle = new RectangleF(new PointF(0, 0), (SizeF)(btn.RenderSize));
            rectangle.Inflate(-10, -10);
            SizeF ImageSize = new SizeF(rectangle.Height, rectangle.Height);
            ZuGraphicsContext gc = ZuGraphicsContext.ForImage((int)ImageSize.Width, (int)ImageSize.Height);
            ZuPath thePath = DrawingLayer.GetPath(new PointF(2, 2), new PointF(ImageSize.Width - 2, ImageSize.Height - 2), shape);
            gc.FillPath(ZuGraphics.ZuColor.Yellow, thePath);
            gc.StrokePath(ZuGraphics.ZuColor.Black, 1.0, thePath);
            // The image is taken from the context before the context is disposed.
            ZuImage theImage = gc.UnderLyingImage;

            gc.Dispose();
            return theImage;
        }

        /// <summary>
        /// A public field rather than an event, so each click handler checks it for null before
        /// calling it. The picture is passed through an as-cast, so the callback gets null whenever
        /// the image source is not a BitmapSource.
        /// </summary>
        public Action<BitmapSource, DrawingShapes> ButtonPressed;
        private void btnSquare_Click(object sender, RoutedEventArgs e)
        {
            if (this.ButtonPressed != null)
            {
                this.ButtonPressed(this.imgSquare.Source as BitmapSource, DrawingShapes.Square);
            }
        }

        private void btnCircle_Click(object sender, RoutedEventArgs e)
        {
            if (this.ButtonPressed != null)
            {
                this.ButtonPressed(this.imgCircle.Source as BitmapSource, DrawingShapes.Circle);
            }
        }

        private void btnStar_Click(object sender, RoutedEventArgs e)
        {
            if (this.ButtonPressed != null)
            {
                this.ButtonPressed(this.imgStar.Source as BitmapSource, DrawingShapes.Star);
            }
        }

        private void btnExplode_Click(object sender, RoutedEventArgs e)
        {
            if (this.ButtonPressed != null)
            {
                this.ButtonPressed(this.imgExplode.Source as BitmapSource, DrawingShapes.Explode);
            }
        }

        private void btnArrow_Click(object sender, RoutedEventArgs e)
        {
            if (this.ButtonPressed != null)
            {
                this.ButtonPressed(this.imgArrow.Source as BitmapSource, DrawingShapes.Arrow);
            }
        }

        private void btnLightening_Click(object sender, RoutedEventArgs e)
        {
            if (this.ButtonPressed != null)
            {
                this.ButtonPressed(this.imgLightening.Source as BitmapSource, DrawingShapes.Lightning);
            }
        }
    }
}
