/*
 * Records audio from a capture device into a WAV file in step with project playback, then plays it
 * back against the same frames. Pressing record starts a 3-2-1 countdown driven by a 0.2-second
 * timer. When it ends, the project is muted, started from the current frame if idle, and a WASAPI
 * capture begins. Each captured buffer is appended to a file under the project's sounds folder and
 * updates the level meter. Stopping the capture raises its stopped event, which closes the file
 * and restores the buttons. Playback rewinds the project to the frame where recording began, and
 * so does closing the window.
 */
using NAudio.CoreAudioApi;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ZuiOSLib;

namespace PrideNix.Controls
{
	/// <summary>
	/// Interaction logic for ZuRecordAudio.xaml
	/// </summary>
	public partial class ZuRecordAudio : UserControl
	{
		/// <summary>
		/// Setting SelectedDevice reads the device's own capture format into the sample type, rate,
		/// depth and channel fields.
		/// </summary>
		private MMDevice selectedDevice;
		public IEnumerable<MMDevice> CaptureDevices { get; private set; }
		private int sampleRate;
		private int bitDepth;
		private int channelCount;

		WasapiCapture capture;
		WaveFileWriter writer;
		string currentFileName;
        private string message;
        private float peak;
		/// <summary>
		/// Taken in the constructor so meter updates from the capture callback are posted to the
		/// thread that built the control, which owns the meter elements.
		/// </summary>
		readonly SynchronizationContext synchronizationContext;
		

		/// <summary>
		/// Peak is a 0 to 1 level. Moving the clip's top to height minus height times peak reveals
		/// a bar from the bottom; height 100 at peak 0.3 puts the top at 70, showing 30.
		/// </summary>
		public float Peak
		{
			get { return peak; }
			set
			{
				if (peak != value)
				{
					peak = value;
					var ee = rectMeterClipper.Rect.X;
					rectMeterClipper.Rect = new Rect(ee, meterDisplay.Height - meterDisplay.Height*peak, rectMeterClipper.Rect.Width, rectMeterClipper.Rect.Height);
				}
			}
		}

		public MMDevice SelectedDevice
		{
			get { return selectedDevice; }
			set
			{
				if (selectedDevice != value)
				{
					selectedDevice = value;
					GetDefaultRecordingFormat(value);
				}
			}
		}

		private void GetDefaultRecordingFormat(MMDevice value)
		{
			// A temporary capture is opened only to read the device's WaveFormat and is disposed
			// right away.
			using (var c = new WasapiCapture(value))
			{
				// Float maps to index 0 and anything else to 1. The SampleTypeIndex setter forces
				// BitDepth to 32 or 16, and the next assignments overwrite it with the device's
				// real values, so this must come first.
				SampleTypeIndex = c.WaveFormat.Encoding == NAudio.Wave.WaveFormatEncoding.IeeeFloat ? 0 : 1;
				SampleRate = c.WaveFormat.SampleRate;
				BitDepth = c.WaveFormat.BitsPerSample;
				ChannelCount = c.WaveFormat.Channels;
				Message = "";
			}
		}

		public int SampleRate
		{
			get { return sampleRate; }
			set
			{
				if (sampleRate != value)
				{
					sampleRate = value;
				}
			}
		}
		public int BitDepth
		{
			get { return bitDepth; }
			set
			{
				if (bitDepth != value)
				{
					bitDepth = value;
				}
			}
		}
		public int ChannelCount
		{
			get { return channelCount; }
			set
			{
				if (channelCount != value)
				{
					channelCount = value;
				}
			}
		}

		public bool IsBitDepthConfigurable
		{
			get { return SampleTypeIndex == 1; } // only PCM is configurable
		}
		

		private int sampleTypeIndex = 1; // default to PCM

		public int SampleTypeIndex
		{
			get { return sampleTypeIndex; }
			set
			{
				if (sampleTypeIndex != value)
				{
					sampleTypeIndex = value;
					// Changing the sample type resets the depth to a standard value: 16 for PCM,
					// 32 for float.
					BitDepth = sampleTypeIndex == 1 ? 16 : 32;
				}
			}
		}

		public string Message
		{
			get { return message; }
			set
			{
				if (message != value)
				{
					message = value;
				}
			}
		}

		private int shareModeIndex = 0; // default to shared

		public int ShareModeIndex
		{
			get { return shareModeIndex; }
			set
			{
				if (shareModeIndex != value)
				{
					shareModeIndex = value;
				}
			}
		}
		/// <summary>
		/// Stopping the capture lets its stopped event close the file and release the device.
		/// </summary>
		public void Dispose()
		{
			StopRecording();
		}

		float recordLevel;

		public float RecordLevel
		{
			get { return recordLevel; }
			set
			{
				if (recordLevel != value)
				{
					recordLevel = value;
					// While capturing, the level is pushed to the device's endpoint master volume
					// (a 0 to 1 scalar); otherwise it is only stored.
					if (capture != null)
					{
						SelectedDevice.AudioEndpointVolume.MasterVolumeLevelScalar = value;
					}
				}
			}
		}

		/// <summary>
		/// recordPending is true while the countdown runs; the timestamp marks its start.
		/// </summary>
		bool recordPending;
		DateTime recordPendingTimeStamp;
		/// <summary>
		/// Frame where recording began, used to rewind the project for playback and on window
		/// close.
		/// </summary>
		int startRecordFilmIndx = 0;

		/// <summary>
		/// While no capture exists, including during a countdown, a press (re)starts the countdown
		/// and disables playback. Otherwise it pauses the project if playing and stops the capture.
		/// </summary>
		private void ZuButton_Click(object sender, RoutedEventArgs e)
		{

			if (capture == null)
			{
                btnPlay.Selected = false;
                btnPlay.IsEnabled = false;

				recordPendingTimeStamp = DateTime.Now;
				recordPending = true;
				StartTimer();
				btnRecord.Selected = true;
			}
			else
			{
				if (PrideNixProject.theProject.IsPlaying)
				{
					PrideNixProject.theProject.UserTogglePlay(PrideNixProject.PlayButton.Play);
				}
				StopRecording();
			}
		}

		DispatcherTimer timer;
		private void StartTimer()
		{
			if (timer == null)
			{
				timer = new DispatcherTimer();
				// Ticks every 0.2 seconds, fine enough for the countdown's 500 ms steps.
				timer.Interval = TimeSpan.FromSeconds(.2);
				timer.Tick += timer_Tick;
			}
			timer.Start();
		}

		void timer_Tick(object sender, EventArgs e)
		{
			if (recordPending)
			{
				TimeSpan ts = DateTime.Now - recordPendingTimeStamp;
				string s = null;
				// Elapsed 300 ms shows "3", 700 shows "2" and 1200 shows "1". From 1500 on the
				// label reads "GO" and recording starts.
				if (ts.TotalMilliseconds < 500) s = "3";
				else if (ts.TotalMilliseconds < 1000) s = "2";
				else if (ts.TotalMilliseconds < 1500) s = "1";
                if (s != null)
                    lblMeterText.Content = s;
                else
                {
                    lblMeterText.Content = "GO";
				    recordPending = false;
                    // The project stays muted while recording; StopRecording and the failure path
                    // in Record unmute it.
                    PrideNixProject.theProject.TheInterfaceSettings.bMute = true;
				    if (!PrideNixProject.theProject.IsPlaying)
				    {
					    // The start frame is recorded only when the project was idle; if it was
					    // already playing, the earlier value is kept.
					    startRecordFilmIndx = PrideNixProject.theProject.CurrentFrameIndex;
					    PrideNixProject.theProject.UserTogglePlay(PrideNixProject.PlayButton.Play);
				    }
				    Record();
				    timer.Stop();
                }
			}
		}

		private void Record()
		{
			try
			{
                capture = new WasapiCapture(SelectedDevice);
                // Share mode index 0 selects shared mode, anything else exclusive.
                capture.ShareMode = ShareModeIndex == 0 ? AudioClientShareMode.Shared : AudioClientShareMode.Exclusive;
                // The requested format is built from the current rate, depth and channel fields
                // and must be set before StartRecording.
                capture.WaveFormat = new WaveFormat(sampleRate, bitDepth, channelCount);
                // Named by local time to the second in yyyyMMddHHmmss form.
                string strFilename = string.Format("Myfile{0}.wav", DateTime.Now.ToString("yyyyMMddHHmmss"));
                string directoryPath = System.IO.Path.Combine( PrideNixProject.theProject.SoundsPath, "recorded");
                if (!System.IO.Directory.Exists(directoryPath))
                {
                    System.IO.Directory.CreateDirectory(directoryPath);
                }
                currentFileName = System.IO.Path.Combine(directoryPath, strFilename);
                // capture is non-null at this point, so the setter writes the read volume back to
                // the device only if it differs from the stored level.
                RecordLevel = SelectedDevice.AudioEndpointVolume.MasterVolumeLevelScalar;
                
                capture.StartRecording();
                capture.RecordingStopped += OnRecordingStopped;
                capture.DataAvailable += CaptureOnDataAvailable;

                Message = "Recording...";
			}
			catch (Exception exc)
			{
				// Undoes the state set by the countdown: releases the capture, unmutes, clears the
				// label, restores the buttons and shows the error.
				if (capture != null)
				{
					capture.Dispose();
					capture = null;
				}
				PrideNixProject.theProject.TheInterfaceSettings.bMute = false;
				lblMeterText.Content = "";
				btnRecord.Selected = false;
				btnPlay.IsEnabled = true;
				System.Windows.MessageBox.Show(exc.Message);
			}
		}

		private void CaptureOnDataAvailable(object sender, WaveInEventArgs waveInEventArgs)
		{
			// The WAV writer is created lazily with the first buffer, using the capture's actual
			// WaveFormat, so no file exists until data arrives.
			if (writer == null)
				writer = new WaveFileWriter(currentFileName, capture.WaveFormat);
			writer.Write(waveInEventArgs.Buffer, 0, waveInEventArgs.BytesRecorded);
			UpdatePeakMeter();
		}

		private void UpdatePeakMeter()
		{
			synchronizationContext.Post(s =>
			{
				// Reads the device's own peak meter rather than computing a level from the buffer.
				Peak = SelectedDevice.AudioMeterInformation.MasterPeakValue;
			}, null);
		}

		/// <summary>
		/// Disposing the writer finishes the WAV file. The capture is then released and the buttons
		/// restored, and SoundRecorded becomes true even when stopping reported an error.
		/// </summary>
		private void OnRecordingStopped(object sender, StoppedEventArgs e)
		{
			if (writer != null)
			{
				writer.Dispose();
				writer = null;
			}

			if (e.Exception == null)
				Message = "Recording Stopped";
			else
				Message = "Recording Error: " + e.Exception.Message;

			capture.Dispose();
			capture = null;
			lblMeterText.Content = "";
            btnRecord.Selected = false;
            btnPlay.IsEnabled = true;
            soundRecorded = true;
		}

		public ZuRecordAudio()
		{
			InitializeComponent();

			// Holds the context of the constructing thread, which is the UI context when the
			// control is built on the UI thread.
			synchronizationContext = SynchronizationContext.Current;
			MMDeviceEnumerator enumarator = new MMDeviceEnumerator();
			CaptureDevices = enumarator.EnumerateAudioEndPoints(DataFlow.Capture, DeviceState.Active).ToArray();
			
			

			MMDevice defaultDevice = null;
			try
			{
				// Any failure to get a default capture endpoint leaves defaultDevice null, so no
				// device is preselected.
				defaultDevice = enumarator.GetDefaultAudioEndpoint(DataFlow.Capture, Role.Console);
			}
			catch (Exception)
			{
			}
			// Matches by ID so the selection is one of the listed instances, which the combo box
			// can then select.
			SelectedDevice = defaultDevice == null ? null : CaptureDevices.FirstOrDefault(c => c.ID == defaultDevice.ID);

            cbDevices.ItemsSource = CaptureDevices;
            cbDevices.SelectedItem = SelectedDevice;

            this.Loaded += ZuRecordAudio_Loaded;
		}

        

        void ZuRecordAudio_Loaded(object sender, RoutedEventArgs e)
        {
            // Hooked at Loaded because Window.GetWindow needs the control to be inside a window.
            System.Windows.Window.GetWindow(this).Closing += W_Closing;
        }

        void W_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (PrideNixProject.Exists)
                PrideNixProject.theProject.UserGotoFrameIndex(startRecordFilmIndx);
        }

        void StopRecording()
		{
			if (PrideNixProject.Exists)
				PrideNixProject.theProject.TheInterfaceSettings.bMute = false;
			if (capture != null)
				capture.StopRecording();
		}

        public string AudioFilePath { get { return currentFileName; } }

        public string UserSoundName { get { return tbUsersoundName.Text; } }

        private bool soundRecorded = false;
        public bool SoundRecorded { get { return soundRecorded; } }

        public void StopAll()
        {
            if (player != null)
                player.Stop();
            StopRecording();
        }

        private void btnPlay_Click(object sender, RoutedEventArgs e)
        {
            // Play marks the button selected only on success. If it is still unselected, recording
            // is re-enabled and nothing else happens. Otherwise the project is rewound to the
            // recording's start frame and played if idle.
            if (!btnPlay.Selected)
            {
                btnRecord.IsEnabled = false;
                Play();
                if (!btnPlay.Selected)
                {
                    btnRecord.IsEnabled = true;
                    return;
                }
                if (!PrideNixProject.theProject.IsPlaying)
                {

                    PrideNixProject.theProject.UserGotoFrameIndex(startRecordFilmIndx);
                    PrideNixProject.theProject.UserTogglePlay(PrideNixProject.PlayButton.Play);
                }
                
            }
            else
            {
                if (player!=null && player.PlaybackState == PlaybackState.Playing)
                    if (player != null) player.Stop();
                if (PrideNixProject.theProject.IsPlaying)
                    PrideNixProject.theProject.UserTogglePlay(PrideNixProject.PlayButton.Play);
            }

        }

        private void cbDevices_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectedDevice = (MMDevice)cbDevices.SelectedItem;
        }

        private WaveOutEvent player;
        private AudioFileReader file;
        private MeteringSampleProvider meter;


        private void Play()
        {
            // Nothing has been recorded yet, so there is nothing to play.
            if (string.IsNullOrEmpty(currentFileName))
                return; 


            try
            {
                player = new WaveOutEvent();
                file = new AudioFileReader(currentFileName);
                meter = new MeteringSampleProvider(file);
                // If the metered chain fails to initialise, the file is played through
                // MediaFoundationReader. The meter is then outside the chain, and its StreamVolume
                // event does not fire.
                try
                {
                    player.Init(new SampleToWaveProvider(meter));
                }
                catch (Exception)
                {

                    var r = new MediaFoundationReader(currentFileName);
                    player.Init(r);
                }
                meter.StreamVolume += (s, e) =>
                {
                    // StreamVolume is raised during playback reads, so the update is invoked on
                    // the control's dispatcher.
                    this.Dispatcher.Invoke(new Action(() =>
                        {
                            if (e.MaxSampleValues.Length > 1)
                                Peak = (e.MaxSampleValues[0] + e.MaxSampleValues[1]) / 2;
                            if (e.MaxSampleValues.Length > 0)
                                Peak = e.MaxSampleValues[0];
                            else
                                Peak = 0;
                        }));

                };
                player.PlaybackStopped += player_PlaybackStopped;
                player.Play();

            }
            catch (Exception er)
            {
                // On failure the player and file are released and the button stays unselected, so
                // the caller re-enables recording.
                ErrorLog.LogError(er, "meter stream volume");
                if (player != null)
                {
                    player.Dispose();
                    player = null;
                }
                if (file != null)
                {
                    file.Dispose();
                    file = null;
                }
                return;
            }
            btnPlay.Selected = true;


        }

        /// <summary>
        /// Resets the play button, releases the player and file, re-enables recording and pauses
        /// the project if it is still playing.
        /// </summary>
        void player_PlaybackStopped(object sender, StoppedEventArgs e)
        {
            btnPlay.Selected = false;
            if (player != null && player.PlaybackState == PlaybackState.Stopped)
                btnPlay.Selected = false;
            player.Dispose();
            meter = null;
            file.Dispose();
            btnRecord.IsEnabled = true;

            if (PrideNixProject.theProject.IsPlaying)
                PrideNixProject.theProject.UserTogglePlay(PrideNixProject.PlayButton.Play);
        }


	}
}
