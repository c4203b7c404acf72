/*
 * Previews a video file and lets the user pick a time range to import. A three-thumb slider
 * carries the range, with lower and upper thumbs for the trim and a middle thumb for the playhead.
 * The handlers keep the playhead inside that range. While playing, a 200 ms timer moves the
 * playhead from the player position on the UI thread. The settingProg flag tells those moves apart
 * from user scrubbing, which seeks the player. Setup loads a file. StartImport then passes the
 * chosen range to the project's background import once and shows its progress.
 */
using System;
using System.Windows.Controls;
using System.Timers;
using System.Windows;
using ZuiOSLib;
using System.IO;
using ZuVCWrapper;
using Xceed.Wpf.Toolkit;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace PrideNix.Dialogs
{
	/// <summary>
	/// Interaction logic for ZuVideoImportCtrl.xaml
	/// </summary>
	public partial class ZuVideoImportCtrl : UserControl
	{
		public ZuVideoImportCtrl()
		{
			InitializeComponent();
			// The upper thumb starts at the maximum so the whole span is selected before any media
			// is opened.
			this.sliderMedia.UpperValue = this.sliderMedia.Maximum;
			meVideoPlayer.ScrubbingEnabled = true;
			meVideoPlayer.MediaOpened += media_MediaOpened;
			meVideoPlayer.MediaEnded += MeVideoPlayer_MediaEnded;
			sliderMedia.LowerValueChanged += MediaSlider_LowerValueChanged;
			sliderMedia.UpperValueChanged += MediaSlider_UpperValueChanged;
			sliderMedia.MiddleValueChanged += MediaSlider_MiddleValueChanged;
		}

		public string MediaPath { get { return vidPath; } }

		string vidPath;

		/// <summary>
		/// Requested start and end times are kept because the slider maximum is only known once
		/// MediaOpened fires, where they are applied again.
		/// </summary>
		double? initLower;
		double? initUpper;

		volatile bool playing = false;
		Timer playingtimer;

		public void Setup(string mediaPath, double? srtTime = null, double? endTime = null)
		{
			ZuVCWrapper.ZuVCWrapper w = new ZuVCWrapper.ZuVCWrapper();
			w.LoadInfo(mediaPath);
			meVideoPlayer.LoadedBehavior = MediaState.Manual;
			vidPath = mediaPath;
			Stop();
			if (meVideoPlayer.IsLoaded)
			{
				meVideoPlayer.Close();
			}
			meVideoPlayer.Source = new Uri(mediaPath);

			string clpName = System.IO.Path.GetFileNameWithoutExtension(mediaPath);
			// The shown name is cut to at most 10 characters, so "holiday_video" shows as
			// "holiday_vi".
			tbClipName.Text = clpName.Substring(0, Math.Min(clpName.Length, 10));
			meVideoPlayer.Play();
			meVideoPlayer.Stop();
			playing = false;
			this.initLower = srtTime;
			this.initUpper = endTime;
			if (srtTime != null) this.sliderMedia.LowerValue = srtTime.Value;
			if (endTime != null) this.sliderMedia.UpperValue = endTime.Value;
		}

		public Action<string> ImportComplete = null;

		private void MediaSlider_MiddleValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			// Moves made by the timer skip the seek so playback does not jump. The flag is cleared
			// after every change, so the next user move seeks again.
			if (!settingProg)
			{
				meVideoPlayer.Position = TimeSpan.FromSeconds(sliderMedia.MiddleValue);
			}
			settingProg = false;
		}

		private void MediaSlider_UpperValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			// Keeps the playhead at or below the upper trim.
			if (sliderMedia.MiddleValue > sliderMedia.UpperValue)
				sliderMedia.MiddleValue = sliderMedia.UpperValue;
		}

		private void MediaSlider_LowerValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			// Keeps the playhead at or above the lower trim.
			if (sliderMedia.MiddleValue < sliderMedia.LowerValue)
				sliderMedia.MiddleValue = sliderMedia.LowerValue;
		}

		private void MeVideoPlayer_MediaEnded(object sender, RoutedEventArgs e)
		{
			Stop();
			// At the end of the media, the playhead rewinds to the start of the selection.
			meVideoPlayer.Position = TimeSpan.FromSeconds(sliderMedia.LowerValue);
		}
		void media_MediaOpened(object sender, RoutedEventArgs e)
		{
			try
			{
				// Reading NaturalDuration.TimeSpan throws when the media has no duration. The
				// empty catch then leaves the slider as it was.
				sliderMedia.Maximum = meVideoPlayer.NaturalDuration.TimeSpan.TotalSeconds;
				sliderMedia.LowerValue = 0;
				if (initLower != null)
				{
					// Requested times apply only when strictly inside the media length; with a 30
					// s file, an end of 45 keeps the upper thumb at 30.
					if (initLower.Value > sliderMedia.Minimum)
						sliderMedia.LowerValue = initLower.Value;
				}
				sliderMedia.UpperValue = sliderMedia.Maximum;
				if (initUpper != null)
				{
					if (initUpper < sliderMedia.Maximum)
						sliderMedia.UpperValue = initUpper.Value;
				}
				sliderMedia.MiddleValue = 0;
			}
			catch { }
		}

		private void btnPlay_Click(object sender, RoutedEventArgs e)
		{
			TogglePlay();
		}

		void TogglePlay()
		{
			if (!playing)
			{
				btnPlayIcon.Source = LocalizeTools.PauseBtnIcon.Img;
				// Pressing play with the playhead at or past the upper trim restarts from the
				// lower trim.
				if (sliderMedia.MiddleValue >= sliderMedia.UpperValue) sliderMedia.MiddleValue = sliderMedia.LowerValue;
				meVideoPlayer.Play();
				playing = true;
				if (playingtimer == null)
				{
					// The timer is created once and reused. Its Elapsed event runs off the UI
					// thread.
					playingtimer = new Timer(200);
					playingtimer.Elapsed += Playingtimer_Elapsed;
				}
				playingtimer.Start();
			}
			else
			{
				Stop();
			}
		}

		private void Stop()
		{
			meVideoPlayer.Pause();
			btnPlayIcon.Source = LocalizeTools.PlayBtnIcon.Img;
			playing = false;
			if (playingtimer != null) playingtimer.Stop();
		}

		bool settingProg = false;

		private void Playingtimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			// Reading the player position and moving the slider must happen on the UI thread, so
			// the work is posted to the dispatcher.
			this.Dispatcher.InvokeAsync(() =>
			{
				settingProg = true;
				sliderMedia.MiddleValue = meVideoPlayer.Position.TotalSeconds;
				// Playback stops once the playhead passes the upper trim, and the playhead is
				// clamped to it.
				if (sliderMedia.MiddleValue > sliderMedia.UpperValue)
				{
					Stop();
					sliderMedia.MiddleValue = sliderMedia.UpperValue;
				}
			});
		}

		public void CancelImport()
		{
			if (rp != null) rp.CancelTask();
		}

		public double? Upper
		{
			get
			{
				double? a = null;
				// Null means "to the end": with a 30 s clip selected from 5 to 30, Upper is null
				// and Lower is 5.
				if (sliderMedia.UpperValue != sliderMedia.Maximum)
					a = sliderMedia.UpperValue;
				return a;
			}
		}
		public double? Lower
		{
			get
			{
				double? a = null;
				if (sliderMedia.LowerValue != 0)
					a = sliderMedia.LowerValue;
				return a;
			}
		}

		ZuiOSLib.ZuBackgroundTaskReporter.ReportingTask rp;
		public void StartImport()
		{
			// Once a task exists, later calls do nothing, so each control instance imports once.
			if (rp != null) return;

			bool put_at_pos = false;

			rp = PrideNixProject.theProject.ImportVideoIntoVideoSourcesFolderAsync(this.MediaPath, this.Lower, this.Upper, put_at_pos, ImportComplete);

			rp.OnTaskProgressChanged += (sender, e) =>
			{
				// Progress is marshalled synchronously to the UI thread before the bar is updated.
				this.Dispatcher.Invoke(() =>
				{
					pbProgress.Value = e.ProgressPercentage;
				});
			};
		}

		private void btnClose_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// Closing cancels the running import; before StartImport it does nothing.
			this.CancelImport();
		}

		public class LBSize
		{
			Size size;
			public LBSize(Size s)
			{
				size = s;
			}
			public LBSize(double w, double h)
			{
				size = new Size(w, h);
			}
			public override string ToString()
			{
				// Formats the size for display as width and height, such as "1920 x 1080".
				return size.Width.ToString() + " x " + size.Height.ToString();
			}
			public Size Size { get { return size; } }
		}

		private void tbClipName_TextChanged(object sender, TextChangedEventArgs e)
		{

		}
	}
}
