/*
 * Draws a tab-strip background for a Grid as one filled Path whose raised tab moves with CurTab.
 * The Path child holds the geometry; on the first size change with a Background set, that brush
 * moves onto the path and the Grid's own Background is cleared. Setting CurTab or resizing
 * rebuilds the geometry.
 */
using ZuGraphics;
using System.Windows;
using System.Windows.Controls;

namespace PrideNix.Controls
{
    public class ZuTitleMainTabs : Grid
    {
        private System.Windows.Shapes.Path bkgPath;
        float TB_Width = 100;
        float TB_RISE_WIDTH = 40;
        float TB_Height = 52;
        float R = 16;
        private double W { get { return this.Width; } }
        private double H { get { return this.Height; } }
        private float R2 { get { return R * 2; } }

        private int curTab = 1;
        public int CurTab
        {
            get { return curTab; }
            set {
                curTab = value;
                // Built from RenderSize, so setting this before the first layout pass produces a
                // path for a zero size.
                bkgPath.Data = SetupBorderPath3(RenderSize.Width, RenderSize.Height).basePathGeom;
                }
        }
        /// <summary>
        /// Left edge of the raised tab: curTab 1 gives 172, curTab 2 gives 344.
        /// </summary>
        private float TabStart{get { return curTab * 172; } }

        public ZuTitleMainTabs()
        {
            bkgPath = new System.Windows.Shapes.Path();
            Children.Add(bkgPath);
        }
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // The brush is moved only once; after Background is nulled, later resizes keep the
            // path's fill.
            if (Background != null)
            {
                bkgPath.Fill = Background;
                Background = null;
            }
            bkgPath.Data = SetupBorderPath3(sizeInfo.NewSize.Width, sizeInfo.NewSize.Height).basePathGeom;
        }
        /// <summary>
        /// x1..x4 are the tab's left foot, top-left, top-right and right foot, e.g. 172, 212, 312
        /// and 352 for curTab 1. The tab top is at y0=8, the strip line at y1=60, and the bottom y3
        /// is Height-78, so 22 for a 100-high control.
        /// </summary>
        private ZuPath SetupBorderPath3(double Width, double Height)
        {
            float x0 = 0;
            float x1 = TabStart;
            float x2 = (float)(x1 + TB_RISE_WIDTH);
            float x3 = (float)(x2 + TB_Width);
            float x4 = (float)(x3 + TB_RISE_WIDTH);
            float x5 = (float)Width;

            float y0 = 0 + 8;
            float y1 = (float)(y0 + TB_Height);
            float y2 = (float)H;
            float y3 = (float)(Height - 78);

            ZuPath path = new ZuPath(new PointF(x0, y1));
            float arcAngle = 60.0F;
            path.AddArc(x1 - R, y1 - R2, R2, R2, 90, -arcAngle);
            path.AddArc(x2 - R, y0, R2, R2, 270 - arcAngle, arcAngle);
            path.AddArc(x3 - R, y0, R2, R2, 270, arcAngle);
            path.AddArc(x4 - R, y1 - R2, R2, R2, 90 + arcAngle, -arcAngle);
            path.AddLine(x5, y1);
            path.AddLine(x5, y3);
            path.AddLine(x0, y3);
            path.AddLine(x0, y0);
            path.CloseFigure();

            return path;
        }
    }
}
