/*
 * Draws the same notched outline as the content view, but on this panel itself rather than on a
 * child panel. Its ControlPath is replaced with the rectangle-plus-triangle shape each time Indx
 * is set or the size changes. Callers place a single control inside it with AddSubView.
 */
namespace PrideNix.Controls.CapturedImageTabs
{
    using System.Windows;
    using System.Windows.Controls;
    using LorriBex;
    using System.Windows.Controls.Primitives;
    using ZuiOSLib;
    using ZuGraphics;
    using System.Windows.Threading;

    /// <summary>
    /// Derives from ZuPathPanel, so the fill colours, glow flag and ControlPath set in Setup are
    /// its own inherited properties.
    /// </summary>
    public class ZuTriangleTopCtrl : ZuPathPanel
    {
        private int indx = 0;
        private const int TriHeight = 10;
        private bool showTriangle = true;

        /// <summary>
        /// Replaces any existing content, because the panel holds one child and not a list.
        /// </summary>
        public void AddSubView(Control ctrl)
        {
            this.Content = ctrl;
        }

        public int Indx
        {
            get { return indx; }
            set
            {
                this.indx = value;
                // Redraws at once. Before layout RenderSize is zero, so the real shape arrives
                // with the first size change.
                this.Setup((ZuGraphics.SizeF)this.RenderSize);
            }
        }

        public bool ShowTriangle
        {
            get { return showTriangle; }
            set
            {
                // Only stores the flag. The shape changes on the next Indx set or resize.
                showTriangle = value;
            }
        }

        public void Setup(ZuGraphics.SizeF size)
        {
            size = new ZuGraphics.SizeF(size.Width, size.Height);
            // For Indx 0, mid = 30, so the base runs from x=20 to x=40 with the tip at (30, 1).
            int mid = (this.indx * 70 + 30);
            int lineln = mid - TriHeight;
            int lineRn = mid + TriHeight;
            int startAt = showTriangle ? TriHeight : 1;

            //* Lines (drawing style)
            ZuPath path = new ZuPath(1, startAt);  //<-- start point
            path.AddLine(new ZuGraphics.PointF(1, startAt), new ZuGraphics.PointF(lineln, startAt));
            path.AddLine(new ZuGraphics.PointF(lineln, startAt), new ZuGraphics.PointF(mid, 1));
            path.AddLine(new ZuGraphics.PointF(mid, 1), new ZuGraphics.PointF(lineRn, startAt));
            path.AddLine(new ZuGraphics.PointF(lineRn, startAt), new ZuGraphics.PointF(size.Width - 1, startAt));
            path.AddLine(new ZuGraphics.PointF(size.Width - 1, startAt), new ZuGraphics.PointF(size.Width - 1, size.Height - 1));
            path.AddLine(new ZuGraphics.PointF(size.Width - 1, size.Height - 1), new ZuGraphics.PointF(1, size.Height - 1));
            path.AddLine(new ZuGraphics.PointF(1, size.Height - 1), new ZuGraphics.PointF(1, startAt));
            path.CloseFigure();

            this.BackgroundBottomColor = new ZuGraphics.ZuColor(0.5, 1, 1, 1);
            this.BackgroundTopColor = new ZuGraphics.ZuColor(0.5, 1, 1, 1);
            this.UseInnerGlow = false;
            this.ControlPath = path;

            // Asks the panel to refresh once the new path and colours are in place.
            this.UpdateDisplay();
        }

        /// <summary>
        /// Re-traces the path to the new size before passing the change on to the base class.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            this.Setup((ZuGraphics.SizeF)sizeInfo.NewSize);
            base.OnRenderSizeChanged(sizeInfo);
        }
    }
}
