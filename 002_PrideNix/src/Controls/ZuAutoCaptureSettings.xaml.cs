/*
 * Settings panel tying four sliders to the thresholds of the ZuAutoCapture singleton and showing
 * live auto-capture feedback. Init copies the current values into the sliders, subscribes to the
 * singleton's events, and hooks the project's FrameCaptured either at once or when the project
 * later raises SetProjectDelegates. Singleton events update labels and check boxes through
 * Dispatcher.Invoke, while slider moves write their value back to the singleton once loaded is
 * set.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using ZuiOSLib;

namespace PrideNix.Controls
{
	/// <summary>
	/// Interaction logic for ZuAutoCaptureSettings.xaml
	/// 
	/// </summary>
	public partial class ZuAutoCaptureSettings : UserControl
	{
		/// <summary>
		/// Until Init sets this, the slider handlers do nothing. It is set before the slider
		/// assignments, so those assignments run the handlers, refreshing the display labels and
		/// writing the same values back.
		/// </summary>
		bool loaded;
		public ZuAutoCaptureSettings()
		{
			InitializeComponent();
			Init();
		}
		public void Init()
		{
			loaded = true;

			slider1.Value = ZuAutoCapture.Instance.AutoCaptureFrameSameThreshold;
			slider2.Value = ZuAutoCapture.Instance.HandInThreshold;
			slider3.Value = ZuAutoCapture.Instance.AutoCapRequiredNumberSteadyShots;
			sliderHandOut.Value = ZuAutoCapture.Instance.HandOutThreshold;

			ZuAutoCapture.Instance.OnAutoCaptureDifferenceChanged += Instance_OnAutoCaptureThresholdsChanged;
			ZuAutoCapture.Instance.OnAutoCaptureFrameChanged += Instance_OnAutoCaptureFrameChanged;
			ZuAutoCapture.Instance.OnAutoCapturedFrameReverted += Instance_OnAutoCapturedFrameReverted;
			ZuAutoCapture.Instance.OnAutoCaptureFrameTaken += Instance_OnAutoCaptureFrameTaken;
			ZuAutoCapture.Instance.OnNumberSteadyShotsChanged += Instance_OnNumberSteadyShotsChanged;

			loaded = true;

			SubscribeProjectFrameCaptured();

			PrideNixProject.SetProjectDelegates += PrideNixProject_SetProjectDelegates;

		}

		/// <summary>
		/// Returns when no project exists yet; SetProjectDelegates calls this again later. Removing
		/// before adding keeps at most one subscription from this control.
		/// </summary>
		private void SubscribeProjectFrameCaptured()
		{
			if (PrideNixProject.theProject == null)
				return;
			PrideNixProject.theProject.FrameCaptured -= Project_FrameCaptured;
			PrideNixProject.theProject.FrameCaptured += Project_FrameCaptured;
		}

		private void Project_FrameCaptured(AnimationFrame fr)
		{
			// Resets the countdown to required plus one, e.g. required 3 shows "4".
			lblSteadyShots.Content = (ZuAutoCapture.Instance.AutoCapRequiredNumberSteadyShots+1).ToString();
		}

		void PrideNixProject_SetProjectDelegates(object sender, EventArgs e)
		{
			SubscribeProjectFrameCaptured();
		}

		void Instance_OnNumberSteadyShotsChanged(object sender, EventArgs e)
		{
			this.Dispatcher.Invoke( () =>
				{
					// Remaining steady shots: required 3 with 1 already counted shows 3+1-1 = "3".
					lblSteadyShots.Content = (ZuAutoCapture.Instance.AutoCapRequiredNumberSteadyShots+1-ZuAutoCapture.Instance.NumberSteadyShots).ToString();
				});
		}

		void Instance_OnAutoCaptureFrameTaken(object sender, EventArgs e)
		{
			this.Dispatcher.Invoke(() =>
			   {
				   chkFrameTaken.IsChecked = true;
				   chkFrameReverted.IsChecked = false;
				   chkFrameChanged.IsChecked = false;

			   });
		}

		/// <summary>
		/// The beep plays once per revert; only a taken frame clears the reverted box again.
		/// </summary>
		void Instance_OnAutoCapturedFrameReverted(object sender, EventArgs e)
		{
			this.Dispatcher.Invoke(() =>
				{
					if (chkFrameReverted.IsChecked == false)
					{
						System.Media.SystemSounds.Beep.Play();
						chkFrameReverted.IsChecked = true;
					}
				});
		}

		/// <summary>
		/// Plays once until a taken frame clears the changed box, and clears the taken box so only
		/// the latest state is checked.
		/// </summary>
		void Instance_OnAutoCaptureFrameChanged(object sender, EventArgs e)
		{
			this.Dispatcher.Invoke(() => 
				{
					if (chkFrameChanged.IsChecked == false)
					{
						chkFrameTaken.IsChecked = false;
						System.Media.SystemSounds.Asterisk.Play();
						chkFrameChanged.IsChecked = true;
					}
				});
		}

		void Instance_OnAutoCaptureThresholdsChanged(object sender, ZuAutoCapture.AutoCaptureThresholdEventArgs e)
		{
			this.Dispatcher.Invoke(() =>
				{
					// Rounded to two decimals, e.g. 12.3456 becomes 12.35.
					lblCapturedDifference.Content = Math.Round(e.DifferenceToCaptured, 2);
					lblCurrentDifference.Content = Math.Round(e.DifferenceToLast, 2);
				});
		}

		/// <summary>
		/// The cast truncates, so a slider at 4.7 stores 4 while the label shows 4.7.
		/// </summary>
		private void slider1_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			if (loaded)
			{
				slide1Disp.Content = slider1.Value;
				ZuAutoCapture.Instance.AutoCaptureFrameSameThreshold = (int)slider1.Value;
			}
		}

		private void slider2_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			if (loaded)
			{
				slide2Disp.Content = slider2.Value;
				ZuAutoCapture.Instance.HandInThreshold = (int)slider2.Value;
			}
		}

		private void slider3_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			if (loaded)
			{
				slide3Disp.Content = slider3.Value;
				ZuAutoCapture.Instance.AutoCapRequiredNumberSteadyShots = (int)slider3.Value;
			}
		}

		private void sliderHandOut_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			if (loaded)
			{
				lblHandOut.Content = sliderHandOut.Value;
				ZuAutoCapture.Instance.HandOutThreshold = (int)sliderHandOut.Value;
			}
		}
	}
}
