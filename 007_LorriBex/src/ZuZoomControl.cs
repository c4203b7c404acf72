/*
 * Drives a zoom navigator: the host draws a small picture into the panel through ImagePanelPaint,
 * and a red rectangle on top marks the part of the image being viewed. The rectangle is kept in
 * panel pixels in smZoomWindow, and it and the zoom amount are static fields, so every instance of
 * the control shares them. Zoom changes come from the slider, ZoomIn/ZoomOut, dragging the
 * rectangle, or callers passing a window in image coordinates. Each of these resizes or moves the
 * rectangle, clamps it inside the panel and raises ZoomWindowChanged. GetZoomWindow and the path
 * scaling methods convert between panel, image and zoomed coordinates.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using MB.Controls;

namespace LorriBex
{
    public partial class ZuZoomControl : UserControl
    {
        // Events
        [Category("Action")]
        public event EventHandler ZoomWindowChanged;
        [Category("Action")]
        public event EventHandler ZoomToolChanged;
        /// <summary>
        /// Raised from plImage_Paint before the red outline is drawn, so whatever the handler
        /// paints ends up underneath the rectangle.
        /// </summary>
        public event EventHandler<PaintEventArgs> ImagePanelPaint;

        // Properties
        static double zoomAmount=1;
        public double ZoomAmount
        {
            get { return zoomAmount; }
            // Setting the property zooms about the centre of the current window (0.5, 0.5).
            set { SetZoomAmount(value,0.5,0.5); }
        }
        static double zoomRatio=1;  // ratio between image and zoom window


        /// <summary>
        /// Panel-sized rectangle at the origin, i.e. the area the rectangle is clamped to.
        /// </summary>
        public Rectangle ImageRect
        {
            get { return new Rectangle(0, 0, plImage.Width, plImage.Height); }
        }


        // Methods

        public void SetZoomAmount(double amount, double centrePointXPercent, double centrePointYPercent)
        {
            // Resizes the window to panel size divided by the zoom, then shifts it so the point at
            // the given percentages of the old window becomes the new centre. Example: panel
            // 130x97, window covering the whole panel, amount 2, percentages 0.5: old centre (65,
            // 48.5), new size 65x48.5 with centre (32.5, 24.25), so the window moves by (32.5,
            // 24.25) and ends at (32.5, 24.25).
            zoomAmount = amount;

            // find ratio of the zoomwindow to the whole window and store in zoomRatio
            zoomRatio = 1 / zoomAmount;

            PointF RecCenterOldPoint;
            PointF RecCenterNewPoint;


            RecCenterOldPoint = new PointF(smZoomWindow.X + (float)((double)(smZoomWindow.Width) * centrePointXPercent),
                                          (float)(smZoomWindow.Y + (double)smZoomWindow.Height * centrePointYPercent));
           
                    smZoomWindow = new RectangleF(smZoomWindow.X, smZoomWindow.Y,
                                          (float)((double)plImage.Width * zoomRatio),
                                          (float)((double)plImage.Height * zoomRatio));

                    RecCenterNewPoint = new PointF(smZoomWindow.X + (float)((double)(smZoomWindow.Width) * 0.5),
                                                   (float)(smZoomWindow.Y + (double)smZoomWindow.Height * 0.5));
                    smZoomWindow.X += (RecCenterOldPoint.X - RecCenterNewPoint.X);
                    smZoomWindow.Y += (RecCenterOldPoint.Y - RecCenterNewPoint.Y);

            

            KeepSmallWindowInView();
            // The slider runs inverted: amount 1 gives 900 (its maximum) and amount 10 gives 0.
            csZoom.Value = 1000 - (int)(zoomAmount * 100);

            // Handlers receive null EventArgs here and in every other raise of these events.
            if(ZoomWindowChanged!=null)
                ZoomWindowChanged(this, null);
            lbZoomAmount.Text = ((int)(zoomAmount * 100)).ToString()+"%";
        }

        public void DoUpdate()
        {
            // Resyncs slider and label from zoomAmount; Math.Max keeps the slider at 0 for amounts
            // above 10.
            csZoom.Value = Math.Max(0, 1000 - (int)(zoomAmount * 100));
            lbZoomAmount.Text = ((int)(zoomAmount * 100)).ToString() + "%";
         }

        /// <summary>
        /// Reads the button selection that the two MouseDown handlers keep mutually exclusive.
        /// </summary>
        public DrawingTools CurrentZoomTool
        {
            get
            {
                if (btnZoomOut.Selected)
                    return DrawingTools.ZoomOut;
                else
                    return DrawingTools.ZoomIn;
            }
        }

        public void ZoomIn(double centrePointXpercent, double centrePointYpercent)
        {
            // Steps by whole units up to a cap of 10; at the cap the zoom is reset to 10 about the
            // centre rather than about the given point.
            if (zoomAmount <= 9)  // don't want to zoom in on a an image that is less than 1 pixel dimension
                SetZoomAmount(this.ZoomAmount+1,centrePointXpercent,centrePointYpercent);
            else
                this.ZoomAmount = 10;

            Refresh();
        }

        public void ZoomOut( double centrePointXpercent, double centrePointYpercent)
        {
            // Steps down by one to a floor of 1, where the window covers the whole panel.
            if (zoomAmount >= 2)
                SetZoomAmount(this.ZoomAmount-1,centrePointXpercent,centrePointYpercent);
            else
                this.ZoomAmount = 1;

            Refresh();
        }


        
        const int lineWidth = 3;
        const int zoomStep = 1;

        /// <summary>
        /// Scales the panel window into the coordinates of an image of the given size. Height comes
        /// from the window width times aspectRatio, not from the window height. Example: panel 130
        /// wide, image 1300 wide gives ratio 0.1, so a window at X 32.5 and 65 wide becomes X 325
        /// and 650 wide.
        /// </summary>
        public RectangleF GetZoomWindow(Size ImageSizeToScaleTo,double aspectRatio)
        {
            double UnzoomedImageToDisplayRatio = (double)plImage.Width / (double)ImageSizeToScaleTo.Width;

            RectangleF ZoomWindow = new RectangleF((float)(smZoomWindow.X / UnzoomedImageToDisplayRatio),
                                                   (float)(smZoomWindow.Y / UnzoomedImageToDisplayRatio),
                                                   (float)(smZoomWindow.Width / UnzoomedImageToDisplayRatio),
                                                    (float)((double)smZoomWindow.Width * aspectRatio / UnzoomedImageToDisplayRatio));

            // Only the origin is clamped; the far edges are not checked against the image size.
            if (ZoomWindow.Left < 0)
                ZoomWindow.X = 0;

            if (ZoomWindow.Top < 0)
                ZoomWindow.Y = 0;

            return ZoomWindow;

        }


        public ZuZoomControl()
        {
            InitializeComponent();

            // These styles plus DoubleBuffered make the control paint itself off-screen during
            // WM_PAINT and repaint on resize.
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.ResizeRedraw, true);

            DoubleBuffered = true;

        }

        public void SetAspectRatio(double aspectRatio)
        {
            // Example: width 130 and aspectRatio 0.75 give height 97, which also bounds how far
            // the window can be dragged vertically.
            plImage.Height = (int)((double)plImage.Width * aspectRatio);
        }

        public Point DisplayToUnZoomedImage(Point zoomedPoint, Size displaySize, double aspectRatio)
        {
            Point imagePoint = new Point();
            RectangleF ZoomWindow = GetZoomWindow(displaySize, aspectRatio);

            // The window origin in image coordinates is multiplied by the zoom and added to the
            // point, then rounded to whole pixels.
            imagePoint.X = (int)Math.Round(((double)ZoomWindow.X * this.ZoomAmount) + zoomedPoint.X);
            imagePoint.Y = (int)Math.Round(((double)ZoomWindow.Y * this.ZoomAmount) + zoomedPoint.Y);

            return imagePoint;
        }

        /// <summary>
        /// Maps a path from image coordinates to zoomed display coordinates; with Append order the
        /// translation by minus the window origin happens before the scale by ZoomAmount. Null
        /// gives null, and a path of fewer than two points is returned as is; otherwise a new path
        /// is returned and the input is left unchanged.
        /// </summary>
        public GraphicsPath ScalePathToImage(GraphicsPath path, Size displaySize, double aspectRatio)
        {
            if (path == null) return null;
            if (path.PointCount < 2) return path;

            RectangleF ZoomWindow = GetZoomWindow(displaySize, aspectRatio);

            GraphicsPath flattenedPath = new GraphicsPath();
            flattenedPath.AddPath(path, false);


            float translatex = -ZoomWindow.X;
            float translatey = -ZoomWindow.Y;


            Matrix matrix = new Matrix();
            matrix.Translate(translatex, translatey, MatrixOrder.Append);
            matrix.Scale((float)this.ZoomAmount, (float)this.ZoomAmount, MatrixOrder.Append);

            flattenedPath.Transform(matrix);

            return flattenedPath;
        }

        /// <summary>
        /// Inverse of ScalePathToImage: scales by 1/ZoomAmount, then adds the window origin. At
        /// zoom 1 or with fewer than two points the caller gets back the same instance it passed
        /// in, so it must not dispose the result as if it were a separate copy.
        /// </summary>
        public GraphicsPath ScalePathForZoom(GraphicsPath path, Size displaySize, double aspectRatio)
        {
            if (ZoomAmount == 1) return path;
            if (path == null) return null;
            if (path.PointCount < 2) return path;


            RectangleF ZoomWindow = GetZoomWindow(displaySize, aspectRatio);


            GraphicsPath flattenedPath = new GraphicsPath();
            flattenedPath.AddPath(path, false);

            float translatex = ZoomWindow.X;
            float translatey = ZoomWindow.Y;

            Matrix matrix = new Matrix();
            matrix.Scale((float)(1 / this.ZoomAmount), (float)(1 / this.ZoomAmount), MatrixOrder.Append);
            matrix.Translate(translatex, translatey, MatrixOrder.Append);

            flattenedPath.Transform(matrix);

            return flattenedPath;
        }

        // Event Handling

        PointF windowOldPos = PointF.Empty;
        /// <summary>
        /// Drag state captured on MouseDown: the window origin and the mouse position at that
        /// moment.
        /// </summary>
        PointF startMousePos = PointF.Empty;

        private void csZoom_Scroll(object sender, ScrollEventArgs e)
        {
            // Example: slider 800 gives 200/100 = 2; slider 900 gives 1.
            ZoomAmount = ((1000 - csZoom.Value) / 100);
            Refresh();

        }



        private void plImage_Paint(object sender, PaintEventArgs e)
        {
            // Skipped in the designer, where the host has no handler to draw the image.
            if (this.DesignMode) return;

            if (ImagePanelPaint != null)
                ImagePanelPaint(this, e);

            // Width stays 0 until some method sets the window, so nothing is outlined before the
            // first zoom. The outline is shrunk by the pen width so the right and bottom edges
            // stay inside the window.
            if (smZoomWindow.Width > 0)
            {
                using (Pen pn = new Pen(Color.FromArgb(200, 255, 0, 0), lineWidth))
                {
                    e.Graphics.DrawRectangle(pn,
                                             new Rectangle((int)smZoomWindow.X,
                                                           (int)smZoomWindow.Y, (int)smZoomWindow.Width - lineWidth, (int)smZoomWindow.Height - lineWidth));
                }
            }
        }
        
        /// <summary>
        /// True only between a MouseDown inside the window and the next MouseUp.
        /// </summary>
        bool movingWindow = false;

        private void plImage_MouseMove(object sender, MouseEventArgs e)
        {
            if (smZoomWindow.Contains(e.Location))
                Cursor = Cursors.Hand;
            if (movingWindow)
            {
                // The offset is measured from the press position and added to the saved origin,
                // not accumulated per move, so rounding does not build up during a drag.
                int delta_x = (int)e.Location.X - (int)(int)startMousePos.X;
                int delta_y = (int)e.Location.Y - (int)(int)startMousePos.Y;


                smZoomWindow.Location = new PointF(windowOldPos.X + delta_x, windowOldPos.Y + delta_y);
                KeepSmallWindowInView();
               
                if (ZoomWindowChanged!=null)
                    ZoomWindowChanged(this, null);

                Refresh();

            }
        }

        /// <summary>
        /// Size is clamped first (at most the panel, at least 2x2) so the position corrections
        /// below cannot push the origin negative. Example: panel 130 wide, window 65 wide at X 100:
        /// Right is 165, so X becomes 65.
        /// </summary>
        private void KeepSmallWindowInView()
        {
            if (smZoomWindow.Width >= plImage.Width) smZoomWindow.Width = plImage.Width;
            if (smZoomWindow.Height >= plImage.Height) smZoomWindow.Height = plImage.Height;

            if (smZoomWindow.Width < 2) smZoomWindow.Width = 2;
            if (smZoomWindow.Height < 2) smZoomWindow.Height = 2;


            if (smZoomWindow.Top < 0) smZoomWindow.Y = 0;
            if (smZoomWindow.Left < 0) smZoomWindow.X = 0;
            if (smZoomWindow.Right > plImage.Width) smZoomWindow.X = plImage.Width - smZoomWindow.Width;
            if (smZoomWindow.Bottom > plImage.Height) smZoomWindow.Y = plImage.Height - smZoomWindow.Height;

        }

        private void plImage_MouseDown(object sender, MouseEventArgs e)
        {

            if (smZoomWindow.Contains(e.Location))
            {
                movingWindow = true;
                windowOldPos = smZoomWindow.Location;
                startMousePos = e.Location;
            }

        }

        private void plImage_MouseUp(object sender, MouseEventArgs e)
        {
            movingWindow = false;
        }

        // moves the zoom window position
        public void MoveZoomWindow(int xpos, int ypos, Size ImageSizeToScaleTo)
        {

            // xpos and ypos are in image coordinates and each axis is scaled separately. The zoom
            // is then recomputed from the clamped width, but the label is left unchanged here.
            double UnzoomedImageToDisplayRatioX = (double)plImage.Width / (double)ImageSizeToScaleTo.Width;
            double UnzoomedImageToDisplayRatioY = (double)plImage.Height / (double)ImageSizeToScaleTo.Height;

            smZoomWindow.X = (float)((double)xpos * UnzoomedImageToDisplayRatioX);
            smZoomWindow.Y = (float)((double)ypos * UnzoomedImageToDisplayRatioY);
            KeepSmallWindowInView();

            zoomAmount = (double)plImage.Width / (double)smZoomWindow.Width;
            csZoom.Value = Math.Max(0, 1000 - (int)(zoomAmount * 100));

            if(ZoomWindowChanged!=null)
                ZoomWindowChanged(this, null);
        }

        public void SetZoomWindow(RectangleF zoomWindow, Size ImageSizeToScaleTo)
        {
            double UnzoomedImageToDisplayRatioX = (double)plImage.Width / (double)ImageSizeToScaleTo.Width;

            // Every field uses the horizontal ratio and is rounded to whole panel pixels.
            smZoomWindow.X = (float)Math.Round((double)zoomWindow.X * UnzoomedImageToDisplayRatioX);
            smZoomWindow.Y = (float)Math.Round((double)zoomWindow.Y * UnzoomedImageToDisplayRatioX);

            smZoomWindow.Width = (float)Math.Round((double)zoomWindow.Width * UnzoomedImageToDisplayRatioX);
            smZoomWindow.Height = (float)Math.Round((double)zoomWindow.Height * UnzoomedImageToDisplayRatioX);

            KeepSmallWindowInView();

            // Example: panel 130, image 1300, window 650 wide scales to 65, giving zoom 2.0 and
            // slider 800.
            zoomAmount = (double)plImage.Width / (double)smZoomWindow.Width;
            csZoom.Value = Math.Max(0, 1000 - (int)(zoomAmount * 100));

            if(ZoomWindowChanged!=null)
                ZoomWindowChanged(this, null);

            lbZoomAmount.Text = ((int)(zoomAmount * 100)).ToString()+"%";


            Refresh();


        }

        /// <summary>
        /// Kept in panel pixel coordinates; being static, a drag in one instance moves the window
        /// of all of them.
        /// </summary>
        private static RectangleF smZoomWindow;


        /// <summary>
        /// Selecting one button deselects the other before ZoomToolChanged fires, so
        /// CurrentZoomTool already reports the new tool to handlers.
        /// </summary>
        private void btnZoomIn_MouseDown(object sender, MouseEventArgs e)
        {
            btnZoomIn.Selected = true;
            btnZoomOut.Selected = false;
            if (ZoomToolChanged != null)
                ZoomToolChanged(this, null);

        }

        private void btnZoomOut_MouseDown(object sender, MouseEventArgs e)
        {
            btnZoomOut.Selected = true;
            btnZoomIn.Selected = false;
            if (ZoomToolChanged != null)
                ZoomToolChanged(this, null);
        }
    }
}
