/*
 * Wires the camera tab's buttons to the current project and the camera control, and updates button
 * state from their events on the UI thread. The hookups wait for two static setup events instead
 * of happening in the constructor. While a frame capture runs, the capture button is disabled and
 * an eight-second timer is armed, which re-enables the button if the capture-ended event has not
 * done so first. The auto-capture checkbox swaps between the standard and auto-capture panels and
 * stores its state in the shared auto-capture singleton.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PrideNix.Controls.CameraTab;
using ZuiOSLib;

namespace PrideNix.Controls
{
    /// <summary>
    /// Interaction logic for ZuCameraTab.xaml
    /// </summary>
	public partial class ZuCameraTab :  UserTabControl
	{
		/// <summary>
		/// Fallback timer built in ZuCamController2_SetupDelegates; it re-enables the capture
		/// button 8 seconds after a capture starts if no end event has arrived.
		/// </summary>
		System.Windows.Threading.DispatcherTimer dt;
        Dialogs.ZuAlertView avAutoCaptureSettings;
        ZuAutoCaptureSettings ucAutoCaptureSettings;
        bool tmp = false;
		public ZuCameraTab ()
		{
			this.InitializeComponent();
			// Hookups to the project and the camera control are deferred to these static events;
			// each handler attaches its lambdas when its event fires.
			PrideNixProject.SetProjectDelegates += PrideNixProject_SetProjectDelegates;
			ZuCamController.SetupDelegates += ZuCamController2_SetupDelegates;
            ZuHelpOverlay.SetupToolTips(((Grid)this.Content));
        }

        private void ZuCamController2_SetupDelegates(object sender, EventArgs e)
        {
            // A fresh timer is made each time this runs; the lambdas below read the dt field, so
            // they act on the newest timer.
            dt = new System.Windows.Threading.DispatcherTimer();
            dt.Tick += Dt_Tick;
            dt.Interval = new TimeSpan(0, 0, 8);
            // Capture start disables the button and arms the timer; capture end stops the timer
            // and re-enables the button.
            ZuCamController.CamControl.CaptureFrameStarted += (o, s) =>
            {
                dt.Start();
                this.btnCapture.IsEnabled = false;
            };
            ZuCamController.CamControl.CaptureFrameEnded += (o, s) =>
            {
                dt.Stop();
                this.btnCapture.IsEnabled = true;
            };
        }

        void PrideNixProject_SetProjectDelegates (object sender, EventArgs e)
		{
			PrideNixProject.theProject.PlayBackStarted += () =>
            {
                // Dispatcher.Invoke runs the update on the control's UI thread and blocks the
                // raising thread until it finishes.
                this.Dispatcher.Invoke(() =>
                {
                    this.btnCamPlay.Selected = true;
                });
            };
			PrideNixProject.theProject.PlayBackStopped += () => {
                this.Dispatcher.Invoke(() =>
                {
                    this.btnCamPlay.Selected = false;
                });
			};
            PrideNixProject.theProject.RefreshTimelineFunctionBtns += () =>
            {
                // InvokeAsync queues the refresh without blocking, so the project is checked again
                // inside because it may be gone when the queued work runs.
                this.Dispatcher.InvokeAsync(() =>
                {
                    if (PrideNixProject.theProject != null)
                    {
                        // Delete is enabled only when there is at least one playback frame and the
                        // first is non-null; a null or empty array disables it.
                        this.btnDeleteFrame.IsEnabled = PrideNixProject.theProject.CurrentPlaybackFrames != null && PrideNixProject.theProject.CurrentPlaybackFrames.Length > 0 && PrideNixProject.theProject.CurrentPlaybackFrames[0] != null;
                    }
                });
            };
			
            // Setting IsChecked here raises Checked or Unchecked if the value changes, which also
            // swaps the panels to match.
            chkAutoCapture.IsChecked = ZuAutoCapture.Instance.AutoCapture;
  
        }

        /// <summary>
        /// Stopping the timer makes it fire only once for each capture start.
        /// </summary>
        void Dt_Tick(object sender, EventArgs e)
        {
            this.btnCapture.IsEnabled = true;
            dt.IsEnabled = false;
        }

		private void btn_Click (object sender, RoutedEventArgs e)
		{
			
		}


        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
        }


		void btnCapture_Click (object sender, RoutedEventArgs e)
		{
            if (!PrideNixProject.Exists)
                return;
            // Ignores clicks routed up from a child element, so only a click raised by the button
            // itself starts a capture.
            if (e.OriginalSource != sender)
                return;
            ZuCamController.CamControl.CaptureNewImage(1);

		}

		void btnPlay_Click (object sender, RoutedEventArgs e)
		{
			if (!PrideNixProject.Exists)
				return;
            // The camera play button is passed so the project knows which button toggled playback.
            PrideNixProject.theProject.UserTogglePlay(PrideNixProject.PlayButton.Cam);
		}
		void btnDeleteFrame_Click(object sender, RoutedEventArgs e)
		{
			if (!PrideNixProject.Exists)
				return;
			PrideNixProject.theProject.UserDeleteCurrentFrame();
		}
		 private void Image_MouseDown(object sender, MouseButtonEventArgs e)
         {
            
        }
		 private void Image_MouseDown_1(object sender, MouseButtonEventArgs e)
		 {
		 }

         private void chkAutoCapture_Checked(object sender, RoutedEventArgs e)
         {
             // Checking hides the standard controls and shows the auto-capture panel; Handled
             // stops the routed event from bubbling further.
             plStandardControls.Visibility = System.Windows.Visibility.Collapsed;
             plAutoCapture.Visibility = System.Windows.Visibility.Visible;
             ZuAutoCapture.Instance.AutoCapture = true;
             e.Handled = true;
        }

         private void chkAutoCapture_Unchecked(object sender, RoutedEventArgs e)
         {
             plAutoCapture.Visibility = System.Windows.Visibility.Collapsed;
             plStandardControls.Visibility = System.Windows.Visibility.Visible;
             ZuAutoCapture.Instance.AutoCapture = false;
             e.Handled = true;
         }

    }
}
