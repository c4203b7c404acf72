/*
 * Test control that draws a tab with rounded top corners and an inner shadow. Setup builds the
 * outline as a ZuPath and hands it to VisualHost for a grey gradient fill. It hands the
 * PathForInnerShadow geometry, a frame left by cutting the tab out of an enlarged rectangle, to
 * VisualHostEx, which is blurred and then clipped to the tab so the shadow shows only inside its
 * edges. Both hosts draw one DrawingVisual, once, at construction. D2 draws a similar tab straight
 * into a DrawingContext.
 */
using LorriBex;
using System.Drawing;
using Color = System.Windows.Media.Color;
using Rectangle = System.Windows.Shapes.Rectangle;
using Point = System.Windows.Point;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using NAudio.CoreAudioApi;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using Xceed.Wpf.Toolkit;
using ZuGraphics;
using ZuiOSLib;
using Shape = ZuGraphics.Shape;
using ColorFont;
using Brushes = System.Windows.Media.Brushes;
using DrawingContext = System.Windows.Media.DrawingContext;
using Pen = System.Windows.Media.Pen;
using Path = ZuGraphics.ZuPath;
using Image = System.Windows.Controls.Image;


namespace PrideNix.Controls
{
    public partial class test : ContentControl
    {
    /// <summary>
    /// Hosts one DrawingVisual holding the given geometry filled in black; Width and Height are
    /// fixed from ww and hh.
    /// </summary>
    public class VisualHostEx : System.Windows.FrameworkElement
    {
        DrawingVisual path;

        public VisualHostEx(double ww, double hh, Geometry p, bool o)
        {


            this.Width = ww;
            this.Height = hh;
            double h = this.Height;
            double w = this.Width;

            path = new DrawingVisual();
            using (DrawingContext ctx = path.RenderOpen())
            {
                ctx.DrawGeometry(System.Windows.Media.Brushes.Black, null, p);
            }

            // Registers the visual as this element's child; together with the two overrides below,
            // this is what makes the drawing render.
            this.AddVisualChild(path);
        }
        // Provide a required override for the VisualChildrenCount property.
        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        // Provide a required override for the GetVisualChild method.
        protected override Visual GetVisualChild(int index)
        {

            // There is exactly one child, so the index is not checked.
            return path;
        }
        /// <summary>
        /// Fills the path with a gradient from grey 215 to grey 127 (235 and 147, each less bok =
        /// 20) in a context whose bounds come from RenderSize, then disposes both the path and the
        /// context.
        /// </summary>
        void D2(System.Windows.Media.DrawingContext dc, Path p, bool o)
        {


            int k = 20;
            int nRound = 20;
            double ht = (double)k - 3;
            double w = this.Width;
            double h = this.Height;
            Path pth = p;

            ZuGraphicsContext zug = new ZuGraphicsContext(dc, new ZuGraphics.RectangleF(0, 0, this.RenderSize.Width, this.RenderSize.Height));

            ZUPathEffects pe = new ZUPathEffects(pth, zug);
            byte bok = 20;
            byte bt = (byte)(235 - bok);
            byte bm = (byte)(147 - bok);
            pe.FillGradient(new ZuGraphics.ZuColor(bt, bt, bt), new ZuGraphics.ZuColor(bm, bm, bm));

            pth.Dispose();
            zug.Dispose();
        }
    }

    /// <summary>
    /// Same single-visual host, but its content is the ZuPath drawn by D2 with the grey gradient.
    /// </summary>
    public class VisualHost : System.Windows.FrameworkElement
        {
            DrawingVisual path;

            public VisualHost(double ww, double hh, Path p, bool o)
            {


                this.Width = ww;
                this.Height = hh;
                double h = this.Height;
                double w = this.Width;

                path = new DrawingVisual();
                using (DrawingContext ctx = path.RenderOpen())
                {
                    // Drawing happens inside RenderOpen; closing the context at the end of the
                    // using block commits it to the visual.
                    D2(ctx, p, o);
                }

                this.AddVisualChild(path);
            }
            // Provide a required override for the VisualChildrenCount property.
            protected override int VisualChildrenCount
            {
                get { return 1; }
            }

            // Provide a required override for the GetVisualChild method.
            protected override Visual GetVisualChild(int index)
            {

                return path;
            }
            /// <summary>
            /// Same gradient as VisualHostEx.D2, 215 to 127 grey; the path passed in is disposed
            /// here.
            /// </summary>
            void D2(System.Windows.Media.DrawingContext dc, Path p, bool o)
            {


                int k = 20;
                int nRound = 20;
                double ht = (double)k - 3;
                double w = this.Width;
                double h = this.Height;
                Path pth = p;

                ZuGraphicsContext zug = new ZuGraphicsContext(dc, new ZuGraphics.RectangleF(0, 0, this.RenderSize.Width, this.RenderSize.Height));

                ZUPathEffects pe = new ZUPathEffects(pth, zug);
                byte bok = 20;
                byte bt = (byte)(235 - bok);
                byte bm = (byte)(147 - bok);
                pe.FillGradient(new ZuGraphics.ZuColor(bt, bt, bt), new ZuGraphics.ZuColor(bm, bm, bm));

                pth.Dispose();
                zug.Dispose();

            }

        }


        /// <summary>
        /// Read by PathForInnerShadow, which builds a new geometry only while this is null.
        /// </summary>
        private System.Windows.Media.CombinedGeometry pathforInnerShadow = null;

            static test()
            {
                // Makes the control look up a default style keyed on its own type.
                System.Windows.FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(test),
           new System.Windows.FrameworkPropertyMetadata(typeof(test)));
            }

            public test()
            {
            InitializeComponent();

            // Caches the rendered control as a bitmap at scale 2, which keeps it sharp when it is
            // shown at up to twice its size.
            CacheMode = new BitmapCache(2);
            }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
        }

        private DrawingVisual dv = new DrawingVisual();



            private int Y = 5;
            private int H = 40;

            /// <summary>
            /// Rebuilds mooGrid's content from this.Width and this.Height. The outline is built
            /// from (0, h), adds arcs in two 40 by 40 boxes (nRound = 2 × 20) set 10 in from the
            /// sides and 5 down from the top, then a line to the bottom corners, and is closed. For
            /// w = 200 the second box starts at x = 200 − 40 − 10 = 150.
            /// </summary>
            void Setup()
            {

                mooGrid.Children.Clear();

                int k = 20;
                int nRound = 2 * k;
                double w = this.Width;
                double h = this.Height;

                var pth = new Path(new ZuGraphics.PointF(0, h));
                pth.AddArc(10, 5, nRound, nRound, 194, 80);
                pth.AddArc(w - (nRound) - 10, 5, nRound, nRound, 275, 80);
                pth.AddLine(w, h, 0, h);
                pth.CloseFigure();


            var pthInner = PathForInnerShadow(pth);

            test.VisualHost visPath = new test.VisualHost(w, h, pth, true);
            test.VisualHostEx visPathInner = new test.VisualHostEx(w, h, pthInner, false);


            // Depth 0 keeps the 3-unit blur centred on the frame's edge; clipping to the tab
            // outline keeps only the part that falls inside the tab.
            DropShadowEffect shInner = new DropShadowEffect();
            shInner.ShadowDepth = 0;
            shInner.BlurRadius = 3;
            shInner.Direction = 0;
            visPathInner.Effect = shInner;
            visPathInner.Clip = pth.BasePath;

            // Added in this order, so the shadow layer sits above the gradient fill.
            mooGrid.Children.Add(visPath);
            mooGrid.Children.Add(visPathInner);
            }

        /// <summary>
        /// With the cache empty, takes a rectangle of the control's size, grows it by 15 on each
        /// axis and excludes the tab from it, leaving a frame whose inner edge is the tab outline.
        /// </summary>
        private System.Windows.Media.CombinedGeometry PathForInnerShadow(Path path)
        {
            System.Windows.Media.CombinedGeometry combineGeometry = null;
            if (pathforInnerShadow == null)
            {
                var rectangle = new ZuGraphics.RectangleF(0, 0, this.Width, this.Height);
                rectangle.Inflate(15, 15);

                combineGeometry = new System.Windows.Media.CombinedGeometry();
                combineGeometry.GeometryCombineMode = System.Windows.Media.GeometryCombineMode.Exclude;
                combineGeometry.Geometry1 = new System.Windows.Media.RectangleGeometry((Rect)rectangle);   // should be your canvas size
                combineGeometry.Geometry2 = path.basePathGeom;
            }

            return combineGeometry;
        }

        protected override void OnRender(DrawingContext drawingContext)
            {
            base.OnRender(drawingContext);
        }

            /// <summary>
            /// Draws directly into the given context: the same outline, but with the arcs at y = 0
            /// and starting from PointF.Empty, sized from RenderSize and gradient-filled like the
            /// hosts.
            /// </summary>
            private void D2(DrawingContext dc)
            {

                int k = 20;
                int nRound = 2 * k;
                double ht = (double)k - 3;
                float w = (float) this.RenderSize.Width;
                float h = (float) this.RenderSize.Height;

                Path pth = new Path(ZuGraphics.PointF.Empty);
                pth.AddArc(10, 0, nRound, nRound, 194, 80);
                pth.AddArc(w - (nRound) - 10, 0, nRound, nRound, 275, 80);
            pth.AddLine(w, h, 0, h);
            ZuGraphicsContext zug = new ZuGraphicsContext(dc, new ZuGraphics.RectangleF(0, 0, (float)this.RenderSize.Width, (float)this.RenderSize.Height));


            pth.CloseFigure();

            ZUPathEffects pe = new ZUPathEffects(pth, zug);
            byte bok = 20;
            byte bt = (byte)(235 - bok);
            byte bm = (byte)(147 - bok);
            pe.FillGradient(new ZuGraphics.ZuColor(bt, bt, bt), new ZuGraphics.ZuColor(bm, bm, bm));
              // Adds a black inner glow of width 6 on top of the gradient fill.
              pe.DrawInnerGlow(ZuGraphics.ZuColor.Black, 6);


            pth.Dispose();
            zug.Dispose();
        }

    }
}
