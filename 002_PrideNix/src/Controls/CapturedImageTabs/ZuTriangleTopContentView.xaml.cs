/*
 * Hosts the brush size and fuzziness sliders inside a panel whose outline is a rectangle with a
 * small triangular notch rising from its top edge. The notch's horizontal position comes from
 * Indx. Setup rebuilds the outline whenever Indx is set or the control is resized. Slider moves
 * are passed on as new brush settings to the current project, if one exists.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using LorriBex;
using ZuGraphics;

namespace PrideNix.Controls.CapturedImageTabs
{
    /// <summary>
    /// Interaction logic for ZuTriangleTopContentView.xaml
    /// </summary>
    public partial class ZuTriangleTopContentView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Position index for the notch, which Setup turns into an x coordinate.
        /// </summary>
        private int indx = 0;
        private const int TriHeight = 10;
        private bool showTriangle = true;

        public ZuTriangleTopContentView()
        {
            InitializeComponent();

            // Fuzziness is passed on as a raw double in the range 0 to 1.
            this.sliderBrushFuzziness.Minimum = 0;
            this.sliderBrushFuzziness.Maximum = 1;

            // Size runs from 1 to 75 and is truncated to int before it is passed on.
            this.sliderBrushSize.Minimum = 1;
            this.sliderBrushSize.Maximum = 75;
        }

        public int Indx
        {
            get { return indx; }
            set
            {
                this.indx = value;
                // Rebuilds the outline at once using the current render size. Before the first
                // layout pass that size is zero, and the next OnRenderSizeChanged redraws it at
                // the real size.
                this.Setup((ZuGraphics.SizeF)this.RenderSize);
            }
        }

        public bool ShowTriangle
        {
            get { return showTriangle; }
            // Only stores the flag. The outline keeps its old shape until Setup runs again through
            // Indx or a resize.
            set
            {
                showTriangle = value;
            }
        }

        /// <summary>
        /// Every resize re-traces the outline to the new size before the base class handles the
        /// change.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            this.Setup((ZuGraphics.SizeF)sizeInfo.NewSize);
            base.OnRenderSizeChanged(sizeInfo);
        }

        public void Setup(ZuGraphics.SizeF size)
        {
            size = new ZuGraphics.SizeF(size.Width, size.Height);
            // Notch centre x. For Indx 2, mid = 2*70+30 = 170, so the notch base runs from x=160
            // to x=180 and the tip sits at (170, 1).
            int mid = (this.indx * 70 + 30);
            int lineln = mid - TriHeight;
            int lineRn = mid + TriHeight;
            // With the triangle shown, the top edge lies at y=10 and the tip rises to y=1. When it
            // is hidden, the top edge is at y=1, so the tip and base share one line and the notch
            // flattens away.
            int startAt = showTriangle ? TriHeight : 1;

               //* Lines (drawing style)
            ZuPath path = new ZuPath(1, startAt);  //<-- start point
            // Traces the outline inset by 1: the left part of the top edge, up to the tip, down,
            // the rest of the top edge, the right side, the bottom, then the left side back to the
            // start.
            path.AddLine(new ZuGraphics.PointF(1, startAt), new ZuGraphics.PointF(lineln, startAt));
            path.AddLine(new ZuGraphics.PointF(lineln, startAt), new ZuGraphics.PointF(mid, 1));
            path.AddLine(new ZuGraphics.PointF(mid, 1), new ZuGraphics.PointF(lineRn, startAt));
            path.AddLine(new ZuGraphics.PointF(lineRn, startAt), new ZuGraphics.PointF(size.Width - 1, startAt));
            path.AddLine(new ZuGraphics.PointF(size.Width - 1, startAt), new ZuGraphics.PointF(size.Width - 1, size.Height - 1));
            path.AddLine(new ZuGraphics.PointF(size.Width - 1, size.Height - 1), new ZuGraphics.PointF(1, size.Height - 1));
            path.AddLine(new ZuGraphics.PointF(1, size.Height - 1), new ZuGraphics.PointF(1, startAt));
            path.CloseFigure();

            // Both gradient stops share one colour, which gives a flat fill. The new path replaces
            // the inner panel's previous outline.
            this.bkPanel.BackgroundBottomColor = new ZuGraphics.ZuColor(0.5, 1, 1, 1);
            this.bkPanel.BackgroundTopColor = new ZuGraphics.ZuColor(0.5, 1, 1, 1);
            this.bkPanel.UseInnerGlow = false;
            this.bkPanel.ControlPath = path;
        }

        private void sliderBrushSize_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The project is a static shared instance that may not exist yet. Slider changes made
            // while it is null are dropped.
            if (ZuiOSLib.PrideNixProject.theProject != null)
                ZuiOSLib.PrideNixProject.theProject.UserChangeBrushSize((int)this.sliderBrushSize.Value);
        }

        private void sliderBrushFuzziness_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (ZuiOSLib.PrideNixProject.theProject != null)
                ZuiOSLib.PrideNixProject.theProject.UserChangeBrushFuzzy(this.sliderBrushFuzziness.Value);
        }
    }
}
