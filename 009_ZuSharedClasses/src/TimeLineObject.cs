/*
 * Base class for items drawn on a timeline that can have a fade-in at their left edge and a
 * fade-out at their right edge. Each subclass supplies its DisplayRect, and every fade rectangle
 * is derived from it: the fade body is AnimationFrame.FrameWidth times the fade frame count wide,
 * the hover and grab areas add FadeGrabWidth, and the invalidate areas are integer copies widened
 * for the drag handle. DrawFades paints each enabled fade as a triangle. It highlights a fade when
 * the pointer is over it, when its Changing flag is set, or when the FadeDrag passed in refers to
 * this object.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZuiOSLib
{
    public abstract class TimeLineObject
    {
        bool selected = false;

        /// <summary>
        /// The fade length in frames. It is converted to pixels as AnimationFrame.FrameWidth *
        /// count, so with a FrameWidth of 5 the default of 12 gives a 60 pixel fade.
        /// </summary>
        public int FadeOutFrameCount = 12;
        public int FadeInFrameCount = 12;
        /// <summary>
        /// A static value, so every timeline object shares it. It is the pixel margin added around
        /// a fade's inner edge for hover and grab hit-testing.
        /// </summary>
        protected static int FadeGrabWidth = 6;
        bool _fadeIn = false;
        bool _fadeOut = false;

        public bool FadeInHighLighted = false;
        public bool FadeInChanging = false;
        public bool FadeOutHighLighted = false;
        public bool FadeOutChanging = false;

        protected TimeLineObject() { }


        public virtual bool Selected
        {
            get
            {
                return selected;
            }
            set
            {
                selected = value;
            }
        }
        public abstract RectangleF DisplayRect
        {
            get;
        }

        public abstract object ID
        {
            get;
        }

        public abstract int StartFrame
        {
            get;
        }

        public virtual bool FadeIn
        {
            get
            {
                return _fadeIn;
            }
            set
            {
                _fadeIn = value;
            }
        }

        public virtual bool FadeOut
        {
            get
            {
                return _fadeOut;
            }
            set
            {
                _fadeOut = value;
            }
        }
        public RectangleF FadeInRect
        {
            get
            {
                RectangleF rect = this.DisplayRect;
                // The fade-in is anchored to the left edge of the display rect and spans its full
                // height.
                RectangleF FadeInRect = new RectangleF(rect.Left, rect.Y, AnimationFrame.FrameWidth * FadeInFrameCount, rect.Height);
                return FadeInRect;
            }
        }
        public RectangleF FadeInHoverRect
        {
            get
            {
                RectangleF FadeInRect = this.FadeInRect;
                // The hover area extends FadeGrabWidth past the inner end of the fade, so the
                // pointer still counts as over it just beyond the edge. A fade at X=100 with width
                // 60 gives a hover span of 100 to 166.
                RectangleF HoverRect = new RectangleF(FadeInRect.Left, FadeInRect.Y, FadeInRect.Width + FadeGrabWidth, FadeInRect.Height);
                return HoverRect;
            }
        }
        public RectangleF FadeInGrabRect
        {
            get
            {
                RectangleF FadeInRect = this.FadeInRect;
                // The grab strip is centred on the fade's right edge and is twice FadeGrabWidth
                // wide. For a fade from 100 to 160 it spans 154 to 166.
                RectangleF HoverRect = new RectangleF(FadeInRect.Right - FadeGrabWidth, FadeInRect.Y, FadeGrabWidth*2, FadeInRect.Height);
                return HoverRect;
            }
        }

        /// <summary>
        /// Rectangle is a struct, so Offset moves only the local copy. The cached property value is
        /// not changed. This lets a caller translate the area into another coordinate space before
        /// invalidating it.
        /// </summary>
        public Rectangle FadeInInvalidateRectOffset(int XOffset, int YOffset)
        {
            Rectangle invalidateRect = this.FadeInInvalidateRect;
            invalidateRect.Offset(XOffset, YOffset);
            return invalidateRect;
        }

        public Rectangle FadeInInvalidateRect
        {
            get
            {
                RectangleF InvalidateRect = this.FadeInHoverRect;
                // The float hover rect is truncated to ints by the casts. Each FadeInHoverRect
                // access recomputes the rectangle from DisplayRect.
                Rectangle Ret = new Rectangle((int)InvalidateRect.X, (int)this.FadeInHoverRect.Y, (int)this.FadeInHoverRect.Width, (int)this.FadeInHoverRect.Height);
                Ret.Width += 30;  // for handle
                return Ret;
            }

        }


        public RectangleF FadeOutRect
        {
            get
            {
                RectangleF rect = this.DisplayRect;
                // The fade-out is anchored so its right edge sits on the display rect's right
                // edge.
                float Width = AnimationFrame.FrameWidth * FadeOutFrameCount;
                RectangleF FadeOutRect = new RectangleF(rect.Right - Width, rect.Y, Width, rect.Height);
                return FadeOutRect;
            }
        }

        public RectangleF FadeOutHoverRect
        {
            get
            {
                RectangleF FadeOutRect = this.FadeOutRect;
                // The hover area extends FadeGrabWidth to the left of the fade. Its width grows by
                // the same amount, so its right edge still equals the display rect's right edge.
                RectangleF HoverRect = new RectangleF(FadeOutRect.Left- FadeGrabWidth, FadeOutRect.Y, FadeOutRect.Width + FadeGrabWidth, FadeOutRect.Height);
                return HoverRect;
            }
        }
        public RectangleF FadeOutGrabRect
        {
            get
            {
                RectangleF FadeOutRect = this.FadeOutRect;
                // The grab strip is centred on the fade-out's inner (left) edge and is twice
                // FadeGrabWidth wide.
                RectangleF HoverRect = new RectangleF(FadeOutRect.Left- FadeGrabWidth, FadeOutRect.Y, FadeGrabWidth*2, FadeOutRect.Height);
                return HoverRect;
            }
        }


        public Rectangle FadeOutInvalidateRectOffset(int XOffset, int YOffset)
        {
            Rectangle invalidateRect = this.FadeOutInvalidateRect;
            invalidateRect.Offset(XOffset, YOffset);
            return invalidateRect;
        }

        public Rectangle FadeOutInvalidateRect
        {
            get
            {
                RectangleF InvalidateRect = this.FadeOutHoverRect;
                // The area starts at the hover rect's left edge, so the extra 30 pixels extend
                // past the object's right edge.
                Rectangle Ret = new Rectangle((int)InvalidateRect.X, (int)this.FadeOutHoverRect.Y, (int)this.FadeOutHoverRect.Width, (int)this.FadeOutHoverRect.Height);
                Ret.Width += 30;  // for handle
                return Ret;
            }

        }

        /// <summary>
        /// Paints both fades onto g. VisibleArea limits the normal drawing, and curMousePos,
        /// curMouseMoveAction and fadeDrag decide whether each fade is drawn highlighted. The clip
        /// region on g is replaced and then reset before returning.
        /// </summary>
        public void DrawFades(Graphics g, Rectangle VisibleArea, System.Drawing.Point curMousePos,TimelineMouseMoveAction curMouseMoveAction, FadeDrag fadeDrag)
        {
            
            // When neither fade is enabled, nothing is drawn and the clip on g is left untouched.
            if (this.FadeIn == false && this.FadeOut == false)
            {
                return;
            }

            RectangleF DisplayRect = this.DisplayRect;

            // now, regardless of the zoom, the fade beginnings will be visible within the timeline control size
            // the X for these segments is either the leftmost part of the visible are
            // or the left of clip rect
            float X = Math.Max(VisibleArea.Left, DisplayRect.Left);

            // the width is either the distance from the left to the right of clip rect or the right of the visible area
            float Width = Math.Min(DisplayRect.Right, VisibleArea.Right) - X;

            // now get the rect for the fade beginning

            RectangleF FadesDisplayRect = new RectangleF(X, DisplayRect.Y, Width, DisplayRect.Height);
           
            

            // clip to the visible area and the fade area
            g.SetClip(FadesDisplayRect);
            
            // The fade is drawn in yellow normally and in red when the object is selected. The
            // brush is half transparent (alpha 128).
            Color FadeColor;
            if (this.Selected == false)
            {
                FadeColor = Color.Yellow;
            }
            else
            {
                FadeColor = Color.Red;
            }

            SolidBrush FadeBrush = new SolidBrush(Color.FromArgb(128, FadeColor));

            PointF[] Points;

            if (this.FadeIn)
            {
                // The triangle has a vertical side on the object's left edge and a top point at
                // the end of the fade. It shows as a ramp from full height down to nothing. For a
                // fade of 60 pixels starting at X=100, the top point is (160, Y).
                Points = new PointF[3];
                Points[0] = new PointF(DisplayRect.Left, DisplayRect.Y);
                Points[2] = new PointF(DisplayRect.Left, DisplayRect.Y + DisplayRect.Height);
                Points[1] = new PointF(DisplayRect.Left + AnimationFrame.FrameWidth * FadeInFrameCount, DisplayRect.Y);

                // A fade is highlighted in any of these cases. The pointer is in the hover rect
                // while no other mouse move action is running. FadeInChanging is set, which
                // applies whatever the pointer position. Or the drag object is this instance. The
                // drag object is only taken when it has the same runtime type as this, and it is
                // then compared by reference.
                TimeLineObject object2Test = null;
                if (fadeDrag != null && fadeDrag.FadeInObject != null && fadeDrag.FadeInObject.GetType() == this.GetType())
                {
                    object2Test = (TimeLineObject)fadeDrag.FadeInObject;
                }

                // if the mouse is in the fade area
                if (((this.FadeInHoverRect.Contains(curMousePos) || FadeInChanging == true) && (FadeInChanging == true || curMouseMoveAction == TimelineMouseMoveAction.None))
                    || object2Test == this )
                {
                    // The clip is removed so the highlighted outline and fill are not cut off at
                    // the visible area.
                    g.ResetClip();
                    RectangleF FadeRect = this.FadeInRect;
                    // Shrinking the rect by one pixel on each side keeps the one pixel dashed
                    // outline inside the fade rectangle.
                    FadeRect.Inflate(-1, -1);
                    Pen FadePen = new Pen(FadeColor, 1);
                    FadePen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                    g.DrawRectangle(FadePen, FadeRect.X, FadeRect.Y, FadeRect.Width, FadeRect.Height);

                    FadeBrush = new SolidBrush(Color.FromArgb(128, FadeColor));
                    g.FillPolygon(FadeBrush, Points);
                    FadePen.Dispose();
                }
                else
                {
                    // otherwise draw the transparnet version
                    using (SolidBrush BlankBrush = new SolidBrush(Color.FromArgb(128, 0, 0, 0)))
                    {
                        // An unhighlighted fade is filled with half transparent black, clipped to
                        // the visible part of the object.
                        g.FillPolygon(BlankBrush, Points);
                    }
                
                }
            }
            // The drag target for the fade-out is resolved here even when FadeOut is false. It
            // uses the same type check as the fade-in.
            TimeLineObject object2Test2 = null;
            if (fadeDrag != null && fadeDrag.FadeOutObject != null && fadeDrag.FadeOutObject.GetType() == this.GetType())
            {
                object2Test2 = (TimeLineObject)fadeDrag.FadeOutObject;
            }
            if (this.FadeOut)
            {
                Points = new PointF[3];
                // This mirrors the fade-in triangle. The vertical side is on the right edge and
                // the top point is FadeOutFrameCount frames to the left.
                Points[0] = new PointF(DisplayRect.Right, DisplayRect.Y);
                Points[2] = new PointF(DisplayRect.Right, DisplayRect.Y + DisplayRect.Height);
                Points[1] = new PointF(DisplayRect.Right - AnimationFrame.FrameWidth * FadeOutFrameCount, DisplayRect.Y);

                // if the mouse is in the fade area
                if (((this.FadeOutHoverRect.Contains(curMousePos) || FadeOutChanging == true) && (FadeOutChanging == true || curMouseMoveAction == TimelineMouseMoveAction.None))
                    || object2Test2 == this )
                {
                    g.ResetClip();

                    RectangleF FadeRect = this.FadeOutRect;
                    FadeRect.Inflate(-1, -1);
                    Pen FadePen = new Pen(FadeColor, 1);
                    FadePen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                    g.DrawRectangle(FadePen, FadeRect.X, FadeRect.Y, FadeRect.Width, FadeRect.Height);

                    FadeBrush = new SolidBrush(Color.FromArgb(128, FadeColor));
                    g.FillPolygon(FadeBrush, Points);
                    FadePen.Dispose();

                }
                else
                {
                    // otherwise draw the transparnet version
                    using (SolidBrush BlankBrush = new SolidBrush(Color.FromArgb(128, 0, 0, 0)))
                    {
                        g.FillPolygon(BlankBrush, Points);
                    }
                }


 
            }
            // Clears any clip still set by the unhighlighted path, so drawing done later on g is
            // not limited to this object.
            g.ResetClip();
 
        }
    }
}
