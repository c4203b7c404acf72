namespace PrideNix.Controls.CameraTab
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Threading;
    using ZuiOSLib;

    /// <summary>
    /// Interaction logic for ZuStandardCamControls.xaml
    /// </summary>
    public partial class ZuStandardCamControls : UserControl
    {
        public ZuStandardCamControls()
        {
            this.InitializeComponent();

            PrideNixProject.SetProjectDelegates += new EventHandler(PrideNixProject_SetProjectDelegates);

            // Without a main window, clicking elsewhere never commits typed text; only the
            // 4-second timer does.
            if (Application.Current != null &&
                Application.Current.MainWindow != null)
            {
                Application.Current.MainWindow.PreviewMouseDown += new MouseButtonEventHandler(MainWindow_PreviewMouseDown);
            }
        }

        /// <summary>
        /// Preview fires before the clicked element handles the press, so any click commits the
        /// typed rate first.
        /// </summary>
        void MainWindow_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            StopTextEdittingFrameRate();
        }

        void PrideNixProject_SetProjectDelegates(object sender, EventArgs e)
        {
            ZuHelpOverlay.SetupToolTips((Grid)this.Content);

            // The flag stops a loaded rate from being sent back through SetFrameRate; the text box
            // is still refreshed.
            this.suspendFrameRateEvent = true;
            this.sliderFrameRate.Value = PrideNixProject.theProject.FrameRate;
            this.suspendFrameRateEvent = false;

            // These handlers are added again each time SetProjectDelegates fires.
            PrideNixProject.theProject.RefreshFrameRateDisplay += new Action(() =>
            {
                UpdateFrameRateDisplay();
            });

            PrideNixProject.theProject.CurrentFrameChanged += new Action(() =>
            {
                UpdateTimeDisplay();
            });
            sliderOS.Value = ZuLiveImage.Instance.LiveImageAlpha;
        }

        private void UpdateTimeDisplay()
        {
            this.Dispatcher.Invoke(new Action(() =>
                {
                    lblCurrentTime.Content = PrideNixProject.theProject.CurrentAnimationTime();
                    lblFrameCount.Content = PrideNixProject.theProject.CurrentFrameIndex;
                }));
        }

        private void UpdateFrameRateDisplay()
        {
            this.Dispatcher.Invoke(new Action(() =>
                {
                    this.suspendFrameRateEvent = true;
                    this.sliderFrameRate.Value = PrideNixProject.theProject.FrameRate;
                    this.suspendFrameRateEvent = false;
                }));
            UpdateTimeDisplay();

        }

        private void tbFrameRate_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!PrideNixProject.Exists)
                return;

            // "Cancel" our timer
            double val = PrideNixProject.theProject.FrameRate;
            // sliderFrameRate is null until InitializeComponent creates it. Unparsable text leaves
            // the slider unchanged, and so does text the user is typing: the slider would rewrite
            // the box mid-typing, so typed text reaches it only when the edit is committed.
            if (
                (sliderFrameRate != null) && !this.tbFrameRate.IsKeyboardFocused &&
                double.TryParse(this.tbFrameRate.Text, out val))
            {
                this.sliderFrameRate.Value = val;
            }

            // We swoosh in our new frame rate once finished, and we stop
            if (timer != null)
                timer.Stop();

            // Each keystroke restarts the 4-second wait, so the text is committed 4 seconds after
            // the last change.
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(4);
            timer.Tick += new EventHandler((object ss, EventArgs args) => {
                StopTextEdittingFrameRate();
                timer.Stop();
            });
            timer.Start();
        }

        public void StopTextEdittingFrameRate()
        {
            if (!PrideNixProject.Exists)
                return;

            // If we are editting move focus on a keyboard return
            if (this.tbFrameRate.IsFocused)
            {
                this.tbFrameRate.MoveFocus(new TraversalRequest(FocusNavigationDirection.Down));
            }

            // Get the text from our textbox and reset the slider
            double val = PrideNixProject.theProject.FrameRate;
            if (
                (sliderFrameRate != null) &&
                double.TryParse(this.tbFrameRate.Text, out val))
            {
                // The slider coerces to 0.5–30; typing 45 leaves 30 and the text is rewritten to
                // match.
                this.sliderFrameRate.Value = val;
            }

            // Update our display with the enforced real framerate, after the slider clips it to min/max range
            this.tbFrameRate.Text = this.sliderFrameRate.Value.ToString();

        }

        /// <summary>
        /// Updates our live image alpha with the new slider value
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!PrideNixProject.Exists)
                return;

            // Update our opacity with the key value
            ZuLiveImage.Instance.LiveImageAlpha = (byte)this.sliderOS.Value;
        }

        /// <summary>
        /// Clicking on the Tortoise image will decrease our frame rate
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void imgTortoise_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Set the value in the slider and let cascade take effect from there
            if (this.sliderFrameRate.Value > 0.5)
            {
                // At or below 0.5 nothing changes, matching the slider minimum.
                this.sliderFrameRate.Value -= 0.5;
            }
        }

        // Clicking on the bunny will increase our frame rate
        private void imgHare_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Set the value in the slider and let cascade take effect from there
            if (this.sliderFrameRate.Value < this.sliderFrameRate.Maximum)
            {
                // From 29.8 this asks for 30.3, and the slider coerces it to 30.
                this.sliderFrameRate.Value += 0.5;
            }
        }

        // Clicking on the video decreases our Onion Skinning value by 10
        private void btnOSVid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Set the value in the slider and let cascade take effect from there
            if (this.sliderOS.Value - 10 > this.sliderOS.Minimum)
            {
                // The strict test means a value of 10 or less never steps down, so the button
                // cannot reach exactly 0.
                this.sliderOS.Value -= 10;
            }
        }

        // Clicking on the frame image increases our Onion Skinning value by 10
        private void btnOSFrame_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Set the value in the slider and let cascade take effect from there
            if (this.sliderOS.Value + 10 < this.sliderOS.Maximum)
            {
                // Likewise, a value of 245 or more never steps up.
                this.sliderOS.Value += 10;
            }
        }

        bool suspendFrameRateEvent;
        DispatcherTimer timer;
        // Anytime the frame rate changes, update our hare/tortoise
        private void sliderFrameRate_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!PrideNixProject.Exists)
                return;

            if (!suspendFrameRateEvent)
                // Update our project with new user settings, round it to nearest .5 value (This makes the slider snap)
                PrideNixProject.theProject.SetFrameRate(Math.Round(this.sliderFrameRate.Value * 2, 0) / 2, true);

            // Shows the project's stored rate to one decimal, even while suspended.
            this.tbFrameRate.Text = PrideNixProject.theProject.FrameRate.ToString("0.0");
        }
    }
}
