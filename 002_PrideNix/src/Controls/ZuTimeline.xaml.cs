/*
 * Draws a project timeline and turns mouse and drag-and-drop input into calls on the shared
 * PrideNixProject.theProject instance. Pointer positions are shifted by the two scroll bar values
 * first, so the project always receives canvas coordinates rather than control coordinates. When
 * the project raises SetProjectDelegates, the control hands it lambdas to read the view size and
 * scroll, set the scrollable size and scroll position, and request repaints. While the left button
 * holds mouse capture, dragging past an edge starts an autoscroll loop that re-runs itself on the
 * dispatcher about every 60 ms. Rendering clips to a rounded rectangle, translates by the scroll
 * offset and leaves the drawing itself to the project.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ZuGraphics;
using ZuiOSLib;

namespace PrideNix.Controls
{
    /// <summary>
    /// Interaction logic for ZuTimeline.xaml
    /// </summary>
    public partial class ZuTimeline : UserControl
    {
        /// <summary>
        /// Holds the sound read from the current drag data, and is reset to null after a sound is
        /// dropped or dragged out.
        /// </summary>
        private ZuSound draggedZuSound = null;
        /// <summary>
        /// True while an autoscroll tick is scheduled, so OnMouseMove does not start a second loop
        /// alongside the timer-driven one.
        /// </summary>
        private bool autoscrollpending = false;
        /// <summary>
        /// Pointer position in control coordinates from the previous AutoScroll call; an edge
        /// scroll fires only when this and the current point lie beyond the same edge and the
        /// pointer has not moved back toward the control.
        /// </summary>
        private System.Windows.Point lastScrollPos = new System.Windows.Point(0, 0);

        public ZuTimeline()
        {
            InitializeComponent();
            PrideNixProject.SetProjectDelegates += PrideNixProject_SetProjectDelegates;
        }

        /// <summary>
        /// Adds the scroll offsets to a control-relative point, e.g. a click at (50, 20) with
        /// horizontal scroll 300 and vertical scroll 10 becomes (350, 30).
        /// </summary>
        private ZuGraphics.PointF GetPosition(ZuGraphics.PointF localPos)
        {
            ZuGraphics.PointF result = localPos;
            result.X += scrollTimelineHoriz.Value;
            result.Y += scrollTimelineVert.Value;
            return result;
        }

        protected override void OnMouseDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                // Capture keeps moves and the button release arriving here even outside the
                // control, which AutoScroll needs in order to see positions beyond the edges.
                CaptureMouse();

                ZuGraphics.PointF p = GetPosition(e.GetPosition(this));
                // Modifiers are compared with equality, so holding Ctrl and Shift together passes
                // false for both flags.
                PrideNixProject.theProject.UserSinglePressOnTimeLine(p, Keyboard.Modifiers == ModifierKeys.Control, Keyboard.Modifiers == ModifierKeys.Shift);
            }
            else if (e.RightButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                ZuGraphics.PointF p = GetPosition(e.GetPosition(this));
                // Asks the project for the menu at the clicked canvas point; only its enabled
                // items are turned into WPF menu entries.
                PrideNixProject.TimelinePopupMenuItemList menuItemList = PrideNixProject.theProject.UserContextPressOnTimeLine(p);
                PrideNixProject.TimelineContentMenuItem[] menuItems = menuItemList.EnabledItems;
                if (menuItems.Length > 0)
                {
                    System.Windows.Controls.ContextMenu menu = new System.Windows.Controls.ContextMenu();
                    foreach (PrideNixProject.TimelineContentMenuItem menuItem in menuItems)
                    {
                        MenuItem menuI = new MenuItem();
                        // Separator entries become a plain Separator with no click handler.
                        if (menuItem.IsSeperator)
                        {
                            menu.Items.Add(new Separator());
                        }
                        else
                        {
                            // Each iteration has its own foreach variable, so every entry invokes
                            // its own action; a null action makes the click do nothing.
                            menuI.Click += (o, re) =>
                            {
                                if (menuItem.ActionOnClick != null)
                                {
                                    menuItem.ActionOnClick();
                                }
                            };

                            menuI.Header = menuItem.Name;
                            // An icon is attached only when an image exists and reports itself
                            // valid.
                            if (menuItem.IconImage != null && menuItem.IconImage.isValid)
                            {
                                menuI.Icon = new Image()
                                {
                                    Source = menuItem.IconImage.Img
                                };
                            }
                            menuI.IsChecked = menuItem.IsChecked;
                            menu.Items.Add(menuI);
                        }
                    }
                    // The menu is attached and opened explicitly; when no item is enabled,
                    // ContextMenu is cleared so a menu from an earlier right click is not left
                    // attached.
                    this.ContextMenu = menu;
                    menu.IsOpen = true;
                }
                else
                {
                    this.ContextMenu = null;
                }
            }
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Checks the right, left, top and bottom edges in that order, and only the first match
        /// scrolls in a tick, by half the overshoot. For example, with a width of 800 and the
        /// pointer at 840, diffX is 40 and the horizontal value rises by 20. Each matching tick
        /// schedules the next call through Task.Delay(60) and Dispatcher.InvokeAsync, so it runs on
        /// the UI thread and reads a fresh mouse position. The loop ends and clears
        /// autoscrollpending once no edge matches or capture is gone.
        /// </summary>
        private void AutoScroll()
        {
            System.Windows.Point p = Mouse.GetPosition(this);
            // Without capture no drag is in progress, so the position is recorded and the loop
            // stops.
            if (!IsMouseCaptured)
            {
                lastScrollPos = p;
                autoscrollpending = false;
                return;
            }
            if (p.X > ActualWidth && lastScrollPos.X > ActualWidth && p.X - lastScrollPos.X >= 0)
            {
                double diffX = p.X - this.ActualWidth;
                if (scrollTimelineHoriz.Value + diffX > scrollTimelineHoriz.Maximum)
                {
                    // ScrollBar coerces Value to Maximum, so the maximum is raised first to let
                    // the view scroll past the former end while dragging.
                    scrollTimelineHoriz.Maximum = scrollTimelineHoriz.Value + diffX;
                }
                scrollTimelineHoriz.Value += (diffX / 2);

                autoscrollpending = true;
                // Schedules the next tick on the UI thread roughly 60 ms from now.
                System.Threading.Tasks.Task.Delay(60).ContinueWith(t =>
                {
                    return this.Dispatcher.InvokeAsync(() =>
                    {
                        AutoScroll();
                    });
                });
                InvalidateVisual();
                lastScrollPos = p;
                return;
            }
            else if (p.X < 0 && lastScrollPos.X < 0 && p.X - lastScrollPos.X <= 0)
            {
                // diffX is negative here, so adding half of it moves the view left, e.g. p.X of
                // -30 lowers the value by 15.
                double diffX = p.X;
                if (scrollTimelineHoriz.Value - diffX >= 0)
                {
                    scrollTimelineHoriz.Value += (diffX / 2);
                }

                autoscrollpending = true;
                System.Threading.Tasks.Task.Delay(60).ContinueWith(t =>
                {
                    return this.Dispatcher.InvokeAsync(() =>
                    {
                        AutoScroll();
                    });
                });
                InvalidateVisual();
                lastScrollPos = p;
                return;
            }
            else if (p.Y < 0 && lastScrollPos.Y < 0 && p.Y - lastScrollPos.Y <= 0)
            {
                // Same as the left edge, on the vertical bar: a pointer above the control scrolls
                // up by half the overshoot.
                double diffY = p.Y;
                if (scrollTimelineVert.Value - diffY >= 0)
                {
                    scrollTimelineVert.Value += (diffY / 2);
                }

                autoscrollpending = true;
                System.Threading.Tasks.Task.Delay(60).ContinueWith(t =>
                {
                    return this.Dispatcher.InvokeAsync(() =>
                    {
                        AutoScroll();
                    });
                });
                InvalidateVisual();
                lastScrollPos = p;
                return;
            }
            else if (p.Y > ActualHeight && lastScrollPos.Y > ActualHeight && p.Y - lastScrollPos.Y >= 0)
            {
                // Mirrors the right edge, growing the vertical maximum when the scroll would pass
                // it.
                double diffY = p.Y - this.ActualHeight;
                if (scrollTimelineVert.Value + diffY > scrollTimelineVert.Maximum)
                {
                    scrollTimelineVert.Maximum = scrollTimelineVert.Value + diffY;
                }
                scrollTimelineVert.Value += (diffY / 2);

                autoscrollpending = true;
                System.Threading.Tasks.Task.Delay(60).ContinueWith(t =>
                {
                    return this.Dispatcher.InvokeAsync(() =>
                    {
                        AutoScroll();
                    });
                });
                InvalidateVisual();
                lastScrollPos = p;
                return;
            }

            // The pointer is inside or moving back toward the control, so no further tick is
            // scheduled.
            lastScrollPos = p;
            autoscrollpending = false;
        }

        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
        {
        }

        protected override void OnMouseMove(System.Windows.Input.MouseEventArgs e)
        {
            // Only starts a loop when none is pending, because later ticks are driven by the
            // timer.
            if (!autoscrollpending)
            {
                AutoScroll();
            }
            // The project gets every move in canvas coordinates, including moves during an
            // autoscroll.
            PrideNixProject.theProject.UserMoveOverTimeLine(GetPosition(e.GetPosition(this)));
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            // Releasing capture also makes any pending autoscroll tick stop on its next run.
            ReleaseMouseCapture();
            PrideNixProject.theProject.UserLiftOffTimeline(GetPosition(e.GetPosition(this)));
            base.OnMouseUp(e);
        }

        private void PrideNixProject_SetProjectDelegates(object sender, EventArgs e)
        {
            // Repaint requests are marshalled to the UI thread with Invoke, and are skipped once
            // the dispatcher has begun shutting down.
            PrideNixProject.theProject.RefreshTimeLine += new Action(() =>
            {
                if (!this.Dispatcher.HasShutdownStarted)
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        InvalidateVisual();
                    });
                }
            });

            PrideNixProject.theProject.GetTimeLineWindowSize = new Func<ZuGraphics.SizeF>(() =>
            {
                return this.RenderSize;
            });
            
            PrideNixProject.theProject.GetTimeLineWindowScroll = new Func<ZuGraphics.PointF>(() =>
            {
                return new ZuGraphics.PointF(scrollTimelineHoriz.Value, scrollTimelineVert.Value);
            });
            
            PrideNixProject.theProject.UpdateTimeLineSize = new Action<ZuGraphics.SizeF>((size) =>
            {
                UpdateSize(size);
            });

            // Both scroll setters run synchronously on the UI thread, and the bool result of
            // theProject_UpdateTimeLineScroll is ignored.
            PrideNixProject.theProject.UpdateTimelineScroll = new PrideNixProject.UpdateTimelineScrollDelegate((newScroll, percentFromLeftEdge, allowNegative) =>
            {
                this.Dispatcher.Invoke(() =>
                    {
                        theProject_UpdateTimeLineScroll(newScroll, percentFromLeftEdge, allowNegative);
                    });
            });
            
            PrideNixProject.theProject.UpdateTimelineXScroll = new PrideNixProject.UpdateTimelineScrollXDelegate((newScrollX, percentFromLeftEdge, allowNegative) =>
            {
                this.Dispatcher.Invoke(() =>
                {
                    // theProject_UpdateTimeLineScroll reads only X, so the vertical scroll is left
                    // as it is.
                    ZuGraphics.PointF newScroll = new ZuGraphics.PointF(scrollTimelineHoriz.Value, 0);
                    newScroll.X = newScrollX;
                    theProject_UpdateTimeLineScroll(newScroll, percentFromLeftEdge, allowNegative);
                });
            });

        }

        /// <summary>
        /// Sets each scroll range to content extent minus visible extent, floored at 0, with the
        /// viewport at half that range. For example, a width of 3000 in an 800-wide control gives a
        /// maximum of 2200 and a viewport of 1100.
        /// </summary>
        public void UpdateSize(ZuGraphics.SizeF size)
        {
            double max = size.Width - this.ActualWidth;
            if (max < 0)
            {
                max = 0;
            }
            scrollTimelineHoriz.Maximum = max;
            scrollTimelineHoriz.Minimum = 0;
            scrollTimelineHoriz.ViewportSize = scrollTimelineHoriz.Maximum / 2;
            
            double vmax = size.Height - this.ActualHeight;
            if (vmax < 0)
            {
                vmax = 0;
            }
            scrollTimelineVert.Maximum = vmax;
            scrollTimelineVert.Minimum = 0;
            scrollTimelineVert.ViewportSize = scrollTimelineVert.Maximum / 2;
        }

        public ZuGraphics.PointF GetTimelineScroll()
        {
            return new ZuGraphics.PointF(scrollTimelineHoriz.Value, scrollTimelineVert.Value);
        }
        
        /// <summary>
        /// Scrolls so that newScrollPos.X sits at the given fraction of the visible width from the
        /// left edge. For example, X of 1000 with 0.25 and a width of 800 gives 1000 - 200 = 800.
        /// The fraction times the width is truncated to int before subtracting. A negative result
        /// without allowNegative returns false and changes nothing; otherwise the value is clamped
        /// to [0, Maximum].
        /// </summary>
        private bool theProject_UpdateTimeLineScroll(ZuGraphics.PointF newScrollPos, double pluspercentofwidth, bool allowNegative)
        {
            {
                double newValue = newScrollPos.X - ((int)(pluspercentofwidth * this.ActualWidth));
                if (newValue >= 0 || allowNegative)
                {
                    if (newValue > scrollTimelineHoriz.Maximum)
                    {
                        newValue = scrollTimelineHoriz.Maximum;
                    }
                    if (newValue < 0)
                    {
                        newValue = 0;
                    }
                    scrollTimelineHoriz.Value = newValue;
                    InvalidateVisual();
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Nothing is drawn without a project or when either dimension is zero.
        /// </summary>
        protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
        {
            if (PrideNixProject.theProject != null)
            {
                if (this.RenderSize.Height > 0)
                {
                    if (this.RenderSize.Width > 0)
                    {
                        ZuGraphics.RectangleF r = new ZuGraphics.RectangleF(0, 0, this.RenderSize.Width, this.RenderSize.Height);
                        // Clips all drawing to the control bounds with corners of radius 8.
                        RectangleGeometry cl = new RectangleGeometry(r, 8, 8);
                        drawingContext.PushClip(cl);
                        ZuGraphics.ZuGraphicsContext graphicsContext = new ZuGraphics.ZuGraphicsContext(drawingContext, r);
                        // Tells the project which part of the canvas is visible: top-left at the
                        // scroll offsets, sized like the control.
                        ZuGraphics.RectangleF viewportInCanvasCoords = new ZuGraphics.RectangleF(scrollTimelineHoriz.Value, scrollTimelineVert.Value, this.RenderSize.Width, this.RenderSize.Height);

                        //translate to account for scrolling
                        //(may not be necessary for bitmap or gles based rendering)
                        graphicsContext.TranslateTransform(-scrollTimelineHoriz.Value, -scrollTimelineVert.Value);

                        PrideNixProject.theProject.DrawTheTimeline(graphicsContext, viewportInCanvasCoords, r, scrollTimelineHoriz.Value, scrollTimelineVert.Value, false);
                    }
                }
            }
        }

        /// <summary>
        /// Repaints whenever a scroll bar value changes, whether the change came from the user or
        /// from code.
        /// </summary>
        private void scrollTimeline_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            InvalidateVisual();
        }
        
        /// <summary>
        /// A drop carrying a ZuSound places that sound; any other drop is passed to the project as
        /// a fade drop.
        /// </summary>
        private void UserControl_Drop(object sender, System.Windows.DragEventArgs e)
        {
            // GetData gives null when no ZuSound is present, so the cast yields null instead of
            // throwing.
            draggedZuSound = (ZuSound)e.Data.GetData(typeof(ZuSound));
            if (draggedZuSound != null)
            {
                PrideNixProject.theProject.UserDropSoundOnTimeline(draggedZuSound, GetPosition(e.GetPosition(this)));
                draggedZuSound = null;
            }
            else
            {
                PrideNixProject.theProject.UserDropFadeOntoTimeline(GetPosition(e.GetPosition(this)));
            }
        }

        /// <summary>
        /// Called repeatedly during a drag, reporting either the sound or a fade at the current
        /// canvas position.
        /// </summary>
        private void UserControl_DragOver(object sender, System.Windows.DragEventArgs e)
        {
            draggedZuSound = (ZuSound)e.Data.GetData(typeof(ZuSound));
            if (draggedZuSound != null)
            {
                PrideNixProject.theProject.UserDragSoundOverTimeline(draggedZuSound, GetPosition(e.GetPosition(this)));
            }
            else
            {
                PrideNixProject.theProject.UserDragFadeOverTimeline(GetPosition(e.GetPosition(this)));
            }
        }

        /// <summary>
        /// Only sound drags are reported when they leave the timeline; no leave notification is
        /// sent for fades.
        /// </summary>
        private void UserControl_DragLeave(object sender, System.Windows.DragEventArgs e)
        {
            draggedZuSound = (ZuSound)e.Data.GetData(typeof(ZuSound));
            if (draggedZuSound != null)
            {
                PrideNixProject.theProject.UserDragSoundOutOfTimeline(draggedZuSound, GetPosition(e.GetPosition(this)));
                draggedZuSound = null;
            }
        }
    }
}
