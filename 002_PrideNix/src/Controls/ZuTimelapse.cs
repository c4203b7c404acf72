/*
 * Runs time-lapse capture from a small panel. The button toggles a dispatcher timer, and each tick
 * asks the camera controller for one new image and counts it. Start reads the interval, locks the
 * seconds box and captures a first frame at once. Stop, which also runs on unload, halts the timer
 * and unlocks the box. Nothing is captured while there is no project or camera controller.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Xceed.Wpf.Toolkit;
using ZuiOSLib;

namespace PrideNix.Controls
{
    /// <summary>
    /// Time-lapse: while started, captures a frame from the camera every so many seconds, as the
    /// capture button does. Stops when the control is closed.
    /// </summary>
    public class ZuTimelapse : UserControl
    {
        /// <summary>
        /// Interval range is 1 second to an hour, 5 by default.
        /// </summary>
        readonly IntegerUpDown ndSeconds = new IntegerUpDown { Minimum = 1, Maximum = 3600, Value = 5, Width = 80 };
        readonly Button btnStart = new Button { Margin = new Thickness(8, 0, 0, 0), MinWidth = 80 };
        readonly Label lblCount = new Label();
        readonly DispatcherTimer timer = new DispatcherTimer();
        /// <summary>
        /// Frames taken since the control was created; Stop does not reset it.
        /// </summary>
        int captured;

        public ZuTimelapse()
        {
            Width = 360;
            Height = 50;
            var panel = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(8) };
            panel.Children.Add(new Label { Content = LC.gs("Seconds between frames") });
            panel.Children.Add(ndSeconds);
            panel.Children.Add(btnStart);
            panel.Children.Add(lblCount);
            Content = panel;
            btnStart.Content = LC.gs("Start");
            btnStart.Click += (s, e) => { if (timer.IsEnabled) Stop(); else Start(); };
            timer.Tick += (s, e) => Capture();
            Unloaded += (s, e) => Stop();
        }

        void Start()
        {
            // Falls back to 5 seconds when the box is empty.
            timer.Interval = TimeSpan.FromSeconds(ndSeconds.Value.GetValueOrDefault(5));
            // The timer reads the value only once here, so the box stays locked while it runs.
            ndSeconds.IsEnabled = false;
            btnStart.Content = LC.gs("Stop");
            timer.Start();
            Capture();
        }

        void Stop()
        {
            timer.Stop();
            ndSeconds.IsEnabled = true;
            btnStart.Content = LC.gs("Start");
        }

        void Capture()
        {
            if (!PrideNixProject.Exists || ZuCamController.CamControl == null)
                return;
            ZuCamController.CamControl.CaptureNewImage(1);
            lblCount.Content = ++captured;
        }
    }
}
