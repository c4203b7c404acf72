using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace LorriBex
{
    /// <summary>
    /// Tool button with an optional pop-over (for example the shape or selection types). Holding
    /// the button down opens the pop-over; the release then clicks with PopOverDisplayed true, so
    /// the tool stays selected. A plain click on a selected tool sees it closed.
    /// </summary>
    public class ZuToolButton : ZuButton
    {
        readonly Popup popOver;
        readonly DispatcherTimer holdTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };

        public ZuToolButton()
        {
            popOver = new Popup { PlacementTarget = this, Placement = PlacementMode.Bottom, StaysOpen = true };
            registeredPopUps.Add(popOver);
            holdTimer.Tick += (s, e) =>
            {
                holdTimer.Stop();
                if (IsPressed && popOver.Child != null) popOver.IsOpen = true;
            };
        }

        public UIElement PopOverContents
        {
            get { return popOver.Child; }
            set { popOver.Child = value; }
        }

        public bool PopOverDisplayed { get { return popOver.IsOpen; } }

        public void HidePopOut()
        {
            popOver.IsOpen = false;
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            holdTimer.Start();
            base.OnPreviewMouseLeftButtonDown(e);
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            holdTimer.Stop();
            base.OnPreviewMouseLeftButtonUp(e);
        }
    }
}
