/*
 * Records a clip from the webcam that the application normally holds open. On load the control
 * copies the local camera's moniker, name, frame size and frame rate, then stops and closes that
 * camera so the recording can use the device. On unload it stops any recording and reopens the
 * camera by that moniker. Starting a recording writes to a temporary .mp4 path and docks the
 * preview beside the host window. The completion callback resets the UI and allows import once the
 * file exists, and import copies the file into the project's imported-videos folder and closes the
 * window.
 */
using DirectX.Capture;
using System;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using static PrideNix.ZuCamController;
using ZuiOSLib;
using System.Threading;
using ZuVCWrapper;

namespace PrideNix.Controls
{
	/// <summary>
	/// Interaction logic for ZuRecordLiveVideo.xaml
	/// </summary>
	public partial class ZuRecordLiveVideo : UserControl
	{
        /// <summary>
        /// Set only by Loaded when a local camera exists; while it is null, Unloaded has no camera
        /// to reopen.
        /// </summary>
        private string camMoniker;
        private string videoDeviceName;

        private ZuVCWrapper.ZuVCWrapper w;

        public ZuRecordLiveVideo()
		{
			this.InitializeComponent();

            this.Loaded += this.ZuRecordLiveVideo_Loaded;
            this.Unloaded += this.ZuRecordLiveVideo_Unloaded;
		}

        private void ZuRecordLiveVideo_Unloaded(object sender, RoutedEventArgs e)
        {
            this.StopVideoRecording();

            if (camMoniker != null)
            {
                CamControl.SetupLocalCamera(camMoniker);
            }
        }

		private void ZuRecordLiveVideo_Loaded(object sender, RoutedEventArgs e)
		{
            this.iconRecording.Visibility = System.Windows.Visibility.Hidden;

			// With no local camera the method returns before closing anything, leaving the record
			// size and frame rate at their defaults.
			if (CamControl.LocalCamera != null)
			{
				var cam = CamControl.LocalCamera;

				this.camMoniker = cam.VideoDevice.MonikerString;
				this.videoDeviceName = cam.VideoDevice.Name;
				this.recordSize = cam.FrameSize;
				this.recordFrameRate = cam.FrameRate;

				// The settings are read before the camera is stopped so the recording uses the
				// same device, size and rate.
				cam.Stop();
			}
			else
			{
				return;
			}

			CamControl.CloseLocalCamera();
		}

		private void button_Click(object sender, RoutedEventArgs e)
		{
			StartVideoRecording();
		}

        System.Drawing.Size recordSize;
        double recordFrameRate;
        string destinationFilename;
        /// <summary>
        /// Set true on start and cleared only in W_OnCompleted, so calling StopVideoRecording does
        /// not by itself switch the capture button back to start.
        /// </summary>
        bool recording = false;

        private void StartVideoRecording()
        {
            this.iconRecording.Visibility = System.Windows.Visibility.Visible;
            this.btnImport.IsEnabled = false;

            this.captureBtnrecordIcon.Source = LocalizeTools.Square.Img;

            var deviceList = new Filters();
            string vidDevice = videoDeviceName;
            // Audio comes from the first listed input device; when there is none, null is passed.
            string audDevice = null;
            if (deviceList.AudioInputDevices.Count > 0)
            {
                audDevice = deviceList.AudioInputDevices[0].Name;
            }

            // A new instance is made on every start, and the completion handler is attached before
            // the recording is started.
            w = new ZuVCWrapper.ZuVCWrapper(null);
            recording = true;
            w.OnCompleted += this.W_OnCompleted;

            // GetTempFileName creates an empty .tmp file and ChangeExtension only alters the
            // string, so the recording goes to a separate .mp4 path beside it.
            destinationFilename = Path.ChangeExtension(Path.GetTempFileName(), ".mp4");
            // The preview is 640 wide with its height scaled by the frame's aspect ratio: a
            // 1280x720 frame gives 640 * 720 / 1280 = 360.
            w.StartLiveVideoRecording(vidDevice, audDevice,
                new System.Windows.Size(recordSize.Width, recordSize.Height),
                recordFrameRate, destinationFilename,new System.Windows.Size(640, 640 * (double)recordSize.Height / (double)recordSize.Width),
                LC.gs("_Live_Video_Stream"));

            // Up to ten tries, 200 ms apart, block the UI thread for at most two seconds while the
            // preview window is placed again and again; an exception shows a failure message and
            // ends the loop.
            for (int i = 0; i < 10; i++)
            {
                Thread.Sleep(200);

                try{

                this.setWindowInPlace();
                    }
                    catch (Exception)
                    {
                        MessageBox.Show(LC.gs("_Sorry_recording_failed__please_try_changing_webcam_capture_settings"), LC.gs("_Recording_Failed"), MessageBoxButton.OK, MessageBoxImage.Stop);
                        break;
                    }
            }

            
        }

        private void W_OnCompleted(object sender, EventArgs e)
        {
            // Invoke runs the reset on the control's UI thread, so the handler works whichever
            // thread raises it.
            this.Dispatcher.Invoke(new Action(() =>
                {
                    this.recording = false;

                    this.iconRecording.Visibility = System.Windows.Visibility.Hidden;
                    this.captureBtnrecordIcon.Source = LocalizeTools.Circle.Img;
                    // Import is offered only if the output file was actually written.
                    if (File.Exists(this.destinationFilename))
                    {
                        this.btnImport.IsEnabled = true;
                    }
                }));
        }

        private void StopVideoRecording()
        {
            // Does nothing before the first start; the recording flag stays set until the
            // completion callback runs.
            if (w != null)
            {
                this.w.CloseProcess();
            }
        }

        private void button_Copy_Click(object sender, RoutedEventArgs e)
        {
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            this.setWindowInPlace();
        }

        private bool setWindowInPlace()
        {
            if (w != null)
            {
                // The preview goes 10 pixels right of the host window's right edge at the same
                // top: a window at Left 100 with Width 800 gives left 910. Returns false when
                // nothing has been started.
                var win = Window.GetWindow(this);

                int left = (int)(win.Left + 10 + win.Width);
                int top = (int)(win.Top);

                return this.w.posWin(left, top);
            }
            else
            {
                return false;
            }
        }

        private void btnCapture_Click(object sender, RoutedEventArgs e)
        {
            // One button both starts and stops, chosen by the recording flag.
            if (!this.recording)
            {
                StartVideoRecording();
            }
            else
            {
                StopVideoRecording();
            }
        }

        public event EventHandler<string> VideoImported;

        private void btnImport_Click(object sender, RoutedEventArgs e)
        {
            if (!Directory.Exists(PrideNixProject.FullPathToImportedVideosFolder))
            {
                Directory.CreateDirectory(PrideNixProject.FullPathToImportedVideosFolder);
            }

            var originFile = this.destinationFilename;
            var destFile = Path.Combine(PrideNixProject.FullPathToImportedVideosFolder, Path.GetFileName(this.destinationFilename));

            // File.Copy without the overwrite flag throws if a file of that name already exists in
            // the folder.
            File.Copy(originFile, destFile);
            // Subscribers receive only the file name, not the folder path.
            if (this.VideoImported != null)
            {
                this.VideoImported(this, Path.GetFileName(destFile));
            }
            Window.GetWindow(this).Close();
        }
	}
}
