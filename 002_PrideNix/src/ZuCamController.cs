/*
 * Owns the single camera controller for the application and feeds frames from a local DirectX
 * capture device into the shared live image. Init replaces the static instance and then raises
 * SetupDelegates so listeners can attach to the new controller. Camera choice goes through the
 * SetupLocalCamera overloads, which prefer stored per-camera settings and otherwise fall back to
 * the project's capture frame size. Each path ends in initLocalCam, which subscribes loc to
 * incoming frames. loc runs on the dispatcher under Capture.closeLocker, copies the capture buffer
 * into a reusable WriteableBitmap and hands it to ZuLiveImage. Most operations check localCamera
 * first and then remoteCamera, so the local camera takes priority when both are set.
 */
using DirectX.Capture;
using System;
using System.Collections.Generic;
using Dolphins.Salaam;

using System.Windows;
using System.Windows.Media.Imaging;
using ZuiOSLib;

using System.Windows.Media;
using ZuGraphics;
using System.Windows.Threading;

namespace PrideNix
{
    /// <summary>
    /// Manages the local and remote cameras
    /// </summary>
    class ZuCamController : ZuCamControllerBase
    {
       

        #region Init

        /// <summary>
        /// The current controller, replaced on every Init call; CamControl is null until Init has
        /// run.
        /// </summary>
        private static ZuCamController theCamController;
        public static ZuCamController CamControl { get { return theCamController; } }

        /// <summary>
        /// Runs the action synchronously on the dispatcher given to Init, blocking the caller until
        /// it finishes.
        /// </summary>
        public override void InvokeOnMainThread(Action action)
        {
            dispatcher.Invoke(action);
        }

        public static event EventHandler SetupDelegates;


        /// <summary>
        /// The UI dispatcher. Frame handlers queue their bitmap work here, because WriteableBitmap
        /// and ZuLiveImage are touched on this thread.
        /// </summary>
        private Dispatcher dispatcher;        

        private DirectX.Capture.Capture localCamera = null;
        private DirectX.Capture.Filters f;
        /// <summary>
        /// SettingImage stops LocalCamera_ImageDataArrived from starting a new frame while one is
        /// still being built. shuttingdown is raised by CloseLocalCamera and cleared by
        /// initLocalCam.
        /// </summary>
        private volatile bool SettingImage = false;
        private volatile bool shuttingdown = false;
        /// <summary>
        /// Bitmap reused by loc from frame to frame; it is replaced only when the frame dimensions
        /// change.
        /// </summary>
        public WriteableBitmap b;

        /// <summary>
        /// Panel created on first use and passed as the owner control when a capture property page
        /// is shown.
        /// </summary>
        private System.Windows.Forms.Control dummyCntrl = null;

        /// <summary>
        /// Closes both cameras of any existing controller before creating the new one.
        /// SetupDelegates is then raised with a null sender and null arguments.
        /// </summary>
        public static void Init(Dispatcher d)
        {
            if (theCamController != null)
            {
                theCamController.CloseLocalCamera();
                theCamController.CloseRemoteCamera();
                theCamController = null;
                
                
            }
            theCamController = new ZuCamController(d);

            if (SetupDelegates != null)
            {
                SetupDelegates(null, null);
            }
        }

        private ZuCamController(Dispatcher d)
        {
            dispatcher = d;

            f = new Filters();
        }

        // the local cam can be refreshed when the interface is coming up.
        public void RefreshLocalCamList()
        {
            // Building a new Filters object enumerates the devices again, so cameras plugged in or
            // removed since the last call are reflected. If the open camera is no longer in the
            // list, it is closed.
            f = new Filters();

            if (localCamera != null)
            {
                if (this.CameraExists(localCamera.VideoDevice) == false)
                {
                    CloseLocalCamera();
                }
            }
        }

        public DirectX.Capture.Filters Filters { get { return f; } }

        /// <summary>
        /// Saves the open device's moniker, color space, frame size and frame rate, truncating the
        /// rate to an integer. Nothing is saved when no device is open.
        /// </summary>
        public void StoreLocalCameraSettings()
        {
            if (LocalCamera != null && LocalCamera.VideoDevice != null)
            {
                PrideNixProject.theProject.TheInterfaceSettings.StoreCameraSettings(new InterfaceSettings.CameraSettings()
                    {

                        MonikerString = LocalCamera.VideoDevice.MonikerString,
                        ColorSpaceID = LocalCamera.ColorSpace.SubTypeID,
                        FrameSize = LocalCamera.FrameSize,
                        RefreshRate = (Int32)LocalCamera.FrameRate

                    });
            }
        }

        /// <summary>
        /// Shutdown order matters. Live view is stopped, settings are saved while the capture
        /// object still exists, the loc handler is detached, and there is a 300 ms pause before
        /// Dispose. The live image is cleared even when no local camera was open.
        /// </summary>
        public void CloseLocalCamera()
        {
            if (localCamera != null)
            {
                localCamera.StopLiveView();
                StoreLocalCameraSettings();
                shuttingdown = true;
                localCamera.ImageDataArrived -= loc;
                System.Threading.Thread.Sleep(300);
                localCamera.Dispose();
                localCamera = null;

            }
            ZuLiveImage.Instance.ClearImage();
            
        }

        public void CloseCamera()
        {
            if (localCamera != null)
            {
                CloseLocalCamera();
            }
            if (remoteCamera != null)
            {
                CloseRemoteCamera();
            }
        }

        /// <summary>
        /// Pauses both kinds of camera. StopLiveView, by contrast, acts only on the local one.
        /// </summary>
        public void Pause()
        {
            if (localCamera != null)
            {
                localCamera.Pause();
            }

            if (remoteCamera != null)
            {
                remoteCamera.PauseLiveStream();

            }

        }

        /// <summary>
        /// Resumes the local camera by unpausing it, or starts the remote stream when only a remote
        /// camera is set.
        /// </summary>
        public override void StartLiveView()
        {
            if (localCamera != null)
            {
                localCamera.UnPause();
            }
            else if (remoteCamera != null)
            {
                remoteCamera.StartLiveStream();
            }
        }

        public void StopLiveView()
        {
            if (localCamera != null)
            {
                localCamera.StopLiveView();
            }

        }

        public void StartLocalLiveView()
        {
            if (localCamera != null && !localCamera.LiveViewActive)
            {
                localCamera.StartLiveView();
            }
        }


        /// <summary>
        /// Switches to the device whose moniker matches. The current camera is closed only after a
        /// match is found, so an unknown moniker leaves it running.
        /// </summary>
        public void SelectLocalCamera(string monikerString)
        {
            for (int i = 0; i < f.VideoInputDevices.Count; i++)
            {
                if (f.VideoInputDevices[i].MonikerString == monikerString)
                {
                    CloseLocalCamera();
                    SetupLocalCamera(i);
                    break;
                }
            }
            
        }

        /// <summary>
        /// Tries sources in order and returns true at the first that opens. First come the last
        /// used saved settings, then the last used moniker at the project's capture size, then a
        /// device whose name is exactly "USB2.0 Camera". With exactly one device, it opens that one
        /// and returns true. With several devices, it opens the first but returns false to signal
        /// that no preferred camera was found. With none, it returns false.
        /// </summary>
        public Boolean SetupForBestCamera()
        {
            InterfaceSettings.CameraSettings camSettings = PrideNixProject.theProject.TheInterfaceSettings.LastUsedCameraSettings();

            if (camSettings != null && SetupLocalCamera(camSettings))
            {
                return true;
            }

            String lastUsed = PrideNixProject.theProject.TheInterfaceSettings.LastUsedCameraMonikerString;
            
            if (lastUsed != null)
            {
                foreach (DirectX.Capture.Filter f1 in f.VideoInputDevices)
                {
                    if (f1.MonikerString == lastUsed)
                    {
                        SetupLocalCamera(f1, (System.Windows.Size)PrideNixProject.theProject.CaptureFrameSize);
                        return true;
                    }
                }
            }
            foreach (DirectX.Capture.Filter f1 in f.VideoInputDevices)
                {
                    if (f1.Name == "USB2.0 Camera")
                    {
                        SetupLocalCamera(f1, (System.Windows.Size)PrideNixProject.theProject.CaptureFrameSize);
                        return true;
                    }

                }
            if (f.VideoInputDevices.Count == 1)
            {
                SetupLocalCamera(0);
                return true;
            }
            else if (f.VideoInputDevices.Count > 1)
            {
                SetupLocalCamera(0);
                  return false;
            }

            return false;

        }

        /// <summary>
        /// Opens the device at vidIndex in the current list. Its stored settings are used when
        /// present, otherwise the project's capture frame size.
        /// </summary>
        private void SetupLocalCamera(int vidIndex)
        {
            Filter f1 = f.VideoInputDevices[vidIndex];
            InterfaceSettings.CameraSettings camSettings = InterfaceSettings.TheInterfaceSettings.GetSettingsForCamera(f1.MonikerString);


            if (camSettings != null)
            {
                SetupLocalCamera(camSettings);
            }
            else
            {
                SetupLocalCamera(f1, (System.Windows.Size)PrideNixProject.theProject.CaptureFrameSize);
            }

        }

        public void SetupLocalCamera(Filter cam)
        {
            if (cam != null)
            {
                SetupLocalCamera(cam.MonikerString);
            }
        }

        /// <summary>
        /// Same choice as the index overload, but keyed by moniker. If the moniker is not in the
        /// device list and has no stored settings, nothing is opened.
        /// </summary>
        public void SetupLocalCamera(string camMoniker)
        {
            InterfaceSettings.CameraSettings camSettings = InterfaceSettings.TheInterfaceSettings.GetSettingsForCamera(camMoniker);

            if (camSettings != null)
            {
                SetupLocalCamera(camSettings);
            }
            else
            {
                foreach (Filter f1 in f.VideoInputDevices)
                {
                    if (f1.MonikerString == camMoniker)
                    {
                        SetupLocalCamera(f1, (System.Windows.Size)PrideNixProject.theProject.CaptureFrameSize);
                        break;
                    }
                }
            }
        }


        /// <summary>
        /// Builds the capture with the saved frame size, refresh rate and color space, and returns
        /// false if the saved device is not currently listed. localCamera is assigned directly;
        /// SelectLocalCamera closes the previous camera before calling in.
        /// </summary>
        public Boolean SetupLocalCamera(InterfaceSettings.CameraSettings camSettings)
        {
            foreach (Filter f1 in f.VideoInputDevices)
            {
                if (f1.MonikerString == camSettings.MonikerString)
                {
                    localCamera = new Capture(f1, camSettings.FrameSize, camSettings.RefreshRate, camSettings.ColorSpaceID);
              
                    initLocalCam();
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Checks that the device is still in the current list and returns silently if not.
        /// Otherwise it opens the device and requests captureSize, with the width and height
        /// truncated to integers.
        /// </summary>
        public void SetupLocalCamera(Filter cam, System.Windows.Size captureSize)
        {
            bool foundCam = false;
            foreach (Filter f1 in f.VideoInputDevices)
            {
                if (f1.MonikerString == cam.MonikerString)
                {
                    foundCam = true;
                }
            }

            if (foundCam == false)
            {
                return;
            }

            localCamera = new Capture(cam, null);
            localCamera.SetFrameSize(new System.Drawing.Size((Int32)captureSize.Width, (Int32)captureSize.Height));

            initLocalCam();
        }

        /// <summary>
        /// shuttingdown is cleared for the new device, and the settings are stored so this camera
        /// becomes the last used one. loc is attached before live view starts, so the first frames
        /// are delivered.
        /// </summary>
        private void initLocalCam()
        {
            shuttingdown = false;

            StoreLocalCameraSettings();
            localCamera.ImageDataArrived += new EventHandler(loc);
            localCamera.StartLiveView();
        }

        /// <summary>
        /// Called for each captured frame. It queues the work on the dispatcher without waiting,
        /// and drops the frame once the dispatcher is shutting down.
        /// </summary>
        private void loc(object sender, EventArgs e)
        {
            if (dispatcher == null || dispatcher.HasShutdownStarted == true)
            {
                return;
            }

            dispatcher.InvokeAsync(new Action(
            () =>
            {
                // Waits at most 20 ms for the lock shared with the capture's close path; if it
                // cannot get the lock, this frame is skipped. The finally block releases the lock
                // only when it was taken.
                if (System.Threading.Monitor.TryEnter(Capture.closeLocker, 20))
                {
                    try
                    {
                        if (localCamera != null)
                        {
                            if (localCamera.LiveViewActive == false)
                            {
                                return;
                            }
                            System.Drawing.Size frameSize = localCamera.FrameSize;

                            Int32 width = frameSize.Width;
                            Int32 height = frameSize.Height;
                            if (localCamera.rgbValues == null)
                            {
                                return;
                            }
                            // Despite its name, stride holds the length of the whole pixel buffer.
                            // It is compared with the expected size of a 3-byte-per-pixel frame
                            // below.
                            Int32 stride = localCamera.rgbValues.Length;
                            // In automatic aspect mode, a frame whose size differs from the stored
                            // capture size updates that size. When the sizes already agree, the
                            // aspect ratio is set from the frame's width and height instead.
                            if (PrideNixProject.theProject.TheInterfaceSettings.AspectRatioMode == InterfaceSettings.AspectRatioModes.Automatic)
                            {
                                if ((Int32)PrideNixProject.theProject.TheInterfaceSettings.CaptureFrameSize.Width != LocalCamera.FrameSize.Width ||
                                    (Int32)PrideNixProject.theProject.TheInterfaceSettings.CaptureFrameSize.Height != LocalCamera.FrameSize.Height)
                                {
                                    PrideNixProject.theProject.TheInterfaceSettings.CaptureFrameSize = new SizeF(localCamera.FrameSize.Width, localCamera.FrameSize.Height);
                                }
                                else
                                {
                                    PrideNixProject.theProject.TheInterfaceSettings.SetAspectRatio(width, height);
                                }

                            }

                            if (b == null)
                            {
                                b = new WriteableBitmap(width, height, 96.0, 96.0, PixelFormats.Bgr24, null);
                            }

                            // The bitmap is rebuilt whenever the camera's frame size no longer
                            // matches it, for example after a format change.
                            if (b.Width != width || b.Height != height)
                            {
                                b = new WriteableBitmap(width, height, 96.0, 96.0, PixelFormats.Bgr24, null);
                            }

                            // The buffer must hold exactly width × height × 3 bytes of Bgr24 data;
                            // otherwise the frame is dropped. A 640 × 480 frame needs 921,600
                            // bytes.
                            if (width * height * 3 != stride)
                            {
                                return;
                            }

                            // The back buffer is written between Lock and Unlock, and the whole
                            // area is marked dirty so WPF redraws the full image.
                            b.Lock();
                            System.Runtime.InteropServices.Marshal.Copy(localCamera.rgbValues, 0, b.BackBuffer, stride);
                            b.AddDirtyRect(new Int32Rect(0, 0, (Int32)b.Width, (Int32)b.Height));
                            b.Unlock();
                            if (ZuLiveImage.Instance != null)
                            {
                                ZuLiveImage.Instance.SetImage(new ZuGraphics.ZuImage(b, true), true);
                            }
                        }
                    }
                    finally
                    {
                        System.Threading.Monitor.Exit(Capture.closeLocker);
                    }
                }
            }));
        }
        

        /// <summary>
        /// Alternative frame handler that builds a new bitmap for every frame instead of reusing
        /// one. It skips frames while shutting down, while no camera is open, or while a previous
        /// frame is still being set.
        /// </summary>
        private void LocalCamera_ImageDataArrived(object sender, EventArgs e)
        {
            if (dispatcher != null && dispatcher.HasShutdownStarted == false)
            {
                dispatcher.InvokeAsync(
                     new Action(
                         () =>
                         {
                             if (shuttingdown)
                             {
                                 return;
                             }
                             if (localCamera == null)
                             {
                                 return;
                             }

                             if (SettingImage == true)
                             {
                                 return;
                             }

                             if (dispatcher == null)
                             {
                                 return;
                             }
                   
                             WriteableBitmap im = null;
                             try
                             {

                                 System.Drawing.Size fs = localCamera.FrameSize;

                                 Int32 width = fs.Width;
                                 Int32 height = fs.Height;
                                 // Records the current frame size as the project's capture size on
                                 // every frame, before taking the lock.
                                 PrideNixProject.theProject.TheInterfaceSettings.CaptureFrameSize = new SizeF(localCamera.FrameSize.Width, localCamera.FrameSize.Height);
                                 SettingImage = true;
                                 // The pixel buffer is copied only while the close lock is held,
                                 // so the capture cannot be disposed mid-copy. If the lock is not
                                 // taken within 20 ms, im stays null and the frame is dropped
                                 // below.
                                 if (System.Threading.Monitor.TryEnter(Capture.closeLocker, 20))
                                 {
                                 
                                 try
                                 {
                                     if (localCamera != null)
                                     {
                                         if (localCamera.LiveViewActive == false)
                                         {
                                             return;
                                         }
                                         Int32 stride = localCamera.rgbValues.Length;

                                         if (width * height * 3 != stride)
                                         {
                                             return;
                                         }

                                         im = new WriteableBitmap(width, height, 96.0, 96.0, PixelFormats.Bgr24, null);
                                         System.Runtime.InteropServices.Marshal.Copy(localCamera.rgbValues, 0, im.BackBuffer, stride);
                                     }
                                 }
                                 finally
                                 {
                                     System.Threading.Monitor.Exit(Capture.closeLocker);
                                 }
                                 }

                                 if (im == null)
                                 {
                                     return;
                                 }
                                 im.Lock();
                                 im.AddDirtyRect(new Int32Rect(0, 0, im.PixelWidth, im.PixelHeight));
                                 im.Unlock();

                                 // The bitmap is flipped vertically with a ScaleTransform of (1,
                                 // -1) before it is shown.
                                 TransformedBitmap tBitmapToUse = new TransformedBitmap(im, new ScaleTransform(1, -1));

                                     if (ZuLiveImage.Instance !=null)
                                     {

                                         ZuLiveImage.Instance.SetImage(new ZuGraphics.ZuImage(tBitmapToUse, true), true);
                                     }
                                 im = null;
                             }
                             catch (Exception e1)
                             {
                                 ErrorLog.LogError(e1, "image data arrived");
                             }
                             finally
                             {
                                 // SettingImage is always reset here, so an error or early return
                                 // does not block later frames. A generation-0 collection in
                                 // optimized mode follows each frame.
                                 SettingImage = false;
                                 im = null;
                                 GC.Collect(0, GCCollectionMode.Optimized);
                             }
                         }));
            }
        }



        /* -------------------------------
         * Info Methods
         ---------------------------------*/

        public bool IsThisCamera(Object remoteSalaamClientOrDirectXFilter)
        {
            // For a SalaamClient, matches when its address string equals the remote camera's
            // ServerIP. For a Filter, matches the open local device's moniker. For anything else,
            // true only when the argument is null and no camera of either kind is open.
            Boolean result = false;

            if (remoteSalaamClientOrDirectXFilter is Dolphins.Salaam.SalaamClient)
            {

                if (remoteCamera == null)
                {
                    result = false;
                }
                else
                {
                    result = (remoteSalaamClientOrDirectXFilter as Dolphins.Salaam.SalaamClient).Address.ToString() == remoteCamera.ServerIP;
                }

            }
            else if (remoteSalaamClientOrDirectXFilter is DirectX.Capture.Filter)
            {
                if (localCamera == null || localCamera.VideoDevice == null)
                {
                    result = false;
                }
                else
                {
                    result = (localCamera.VideoDevice.MonikerString == (remoteSalaamClientOrDirectXFilter as DirectX.Capture.Filter).MonikerString);
                }
            }
            else
            {
                result = remoteSalaamClientOrDirectXFilter == null && localCamera == null && remoteCamera == null;
            }

            return result;


        }

        /// <summary>
        /// The frame size for the current camera
        /// </summary>
        public override ZuGraphics.Size FrameSize
        {
            get
            {
                // Local frame size first, then the remote capture size, otherwise Size.Empty.
                return localCamera != null ? new ZuGraphics.Size(localCamera.FrameSize.Width, localCamera.FrameSize.Height) :
                    (remoteCamera != null ? remoteCamCaptureSize : ZuGraphics.Size.Empty);
            }
        }

        public DirectX.Capture.Capture LocalCamera { get { return localCamera; } }

        /// <summary>
        /// Set the hardware capture frame size for this camera
        /// </summary>
        /// <param name="size"></param>
        public void SetFrameSize(System.Windows.Size size)
        {
            if (localCamera != null)
            {
                localCamera.SetFrameSize(new System.Drawing.Size((int)size.Width, (int)size.Height));
            }
        }

        /// <summary>
        /// The frame sizes that this camera reports support for for the current color space
        /// </summary>
        public List<ZuGraphics.Size> ReportedFrameSizesForCurrentColorSpace
        {
            // Local sizes come from the capture's valid sizes for its current color space and are
            // sorted by ascending width. A remote camera reports its single capture size, and with
            // no camera the list is empty.
            get
            {
                List<ZuGraphics.Size> result = new List<ZuGraphics.Size>();

                if (localCamera != null)
                {
                    foreach (DirectX.Capture.VideoCapabilities.FrameSizeInfo fs in localCamera.ValidFrameSizesForCurrentColorspace())
                    {
                        result.Add(new ZuGraphics.Size(fs.FrameSize.Width, fs.FrameSize.Height));
                    }

                    result.Sort(delegate(ZuGraphics.Size x, ZuGraphics.Size y) { return x.Width.CompareTo(y.Width); });
                }
               else if (remoteCamera != null)
                {
                    result.Add(remoteCamCaptureSize);
                }

                return result;
            }
        }

        /// <summary>
        /// The maximum frame size reported by this camera
        /// </summary>
        public System.Windows.Size MaxFrameSize
        {
            // A local camera reports the maximum from its video capabilities, a remote camera its
            // single capture size, and no camera Size.Empty. MinFrameSize follows the same order.
            get
            {
                if (localCamera != null)
                {
                    System.Drawing.Size size = localCamera.VideoCaps.MaxFrameSize;
                    return new System.Windows.Size(size.Width, size.Height);
                }
                if (remoteCamera != null)
                {
                    return (System.Windows.Size)remoteCamCaptureSize;
                }
                return System.Windows.Size.Empty;
            }
        }

        /// <summary>
        /// The minimum frame size reported by this camera
        /// </summary>
        public System.Windows.Size MinFrameSize
        {
            get
            {

                if (localCamera != null)
                {
                    System.Drawing.Size size = localCamera.VideoCaps.MinFrameSize;
                    return new System.Windows.Size(size.Width, size.Height);
                }
                if (remoteCamera != null)
                {
                    return (System.Windows.Size)remoteCamCaptureSize;
                }
                return System.Windows.Size.Empty;
            }
        }

        /// <summary>
        /// Determines if a camera is currently in the camera collection
        /// </summary>
        /// <param name="localCamera">The camera to check for</param>
        /// <returns>True if the camera is there</returns>
        public Boolean CameraExists(Filter localCamera)
        {
            // The parameter hides the field of the same name. Matching is done by moniker against
            // the device list from the last enumeration.
            foreach (Filter f1 in f.VideoInputDevices)
            {
                if (f1.MonikerString == localCamera.MonikerString)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Shows the camera format dialog on the local camera - Local camera only
        /// </summary>
        public void ShowLocalCameraFormatDialog()
        {
            // Live view is stopped while the format page (index 1) is open. Afterwards the cached
            // frame rates and sizes are cleared so any format change is read again, and live view
            // is restarted.
            if (localCamera == null)
            {
                return;
            }
            this.StopLiveView();
            ShowLocalCameraPropertyPage(1);
            this.localCamera.ClearFrameRateCache();
            this.localCamera.ClearFrameSizeCache();
            this.StartLiveView();
           
        }

        /// <summary>
        /// Can the format dialog be shown?
        /// </summary>
        public Boolean CanDisplayFormatDialog
        {
            get
            {
                if (localCamera == null)
                {
                    return false;
                }
                return localCamera.PropertyPages.Count >= 1;
            }


        }

        /// <summary>
        /// Can the properties dialog be shown?
        /// </summary>
        public Boolean CanDisplayPropertiesDialog
        {
            get
            {
                if (localCamera == null)
                {
                    return false;
                }
                return localCamera.PropertyPages.Count >= 0;
            }
        }

        /// <summary>
        /// Can the cross-bar dialog be shown?
        /// </summary>
        public Boolean CanDisplayCrossbarDialog
        {
            get
            {
                if (localCamera == null)
                {
                    return false;
                }
                return localCamera.PropertyPages.Count >= 3;
            }
        }
        /// <summary>
        /// Gets a list of all available properties pages for the local device
        /// </summary>
        /// <returns>The list of names</returns>
        public List<String> GetAvailablePropertyPages()
        {
            // Page names in the same order as the indices used by ShowLocalCameraPropertyPage; an
            // empty list when no local camera is open.
            List<String> res = new List<string>();

            if (localCamera == null)
            {
                return res;
            }

            foreach (PropertyPage pp in localCamera.PropertyPages)
            {
                res.Add(pp.Name);
            }

            return res;
        }

        /// <summary>
        /// Displays the camera properties page
        /// </summary>
        public void ShowLocalCameraPropertiesDialog()
        {
            ShowLocalCameraPropertyPage(0);
        }

        /// <summary>
        /// Displays the crossbar properties page
        /// </summary>
        public void ShowLocalCameraCrossBarDialog()
        {
            ShowLocalCameraPropertyPage(3);
        }
      
        /// <summary>
        /// Shows another local camera property page
        /// </summary>
        public void ShowLocalCameraOtherDialog()
        {
            ShowLocalCameraPropertyPage(2);
        }

        /// <summary>
        /// Shows a local camera property page specified by index
        /// </summary>
        /// <param name="indx">The index of the page to show</param>
        public void ShowLocalCameraPropertyPage(int indx)
        {
            // Does nothing with no local camera or with an index outside the page list. Callers
            // here use 0 for properties, 1 for format, 2 for other and 3 for crossbar.
            if (localCamera == null)
            {
                return;
            }
            if (dummyCntrl == null)
            {
                dummyCntrl = new System.Windows.Forms.Panel();
            }

            if (indx >= 0 && localCamera.PropertyPages.Count > indx)
            {
                localCamera.PropertyPages[indx].Show(dummyCntrl);

            }
        }

        /// <summary>
        /// Captures a new image off of the camera currently set up
        /// </summary>
        /// <param name="frameHold">The number of frames to wait until the image is grabbed (allows the camera to normalize)</param>
        public void CaptureNewImage(Int32 frameHold)
        {
            // A local camera captures through the project's live image, passing frameHold along;
            // otherwise a remote camera captures directly. With neither camera open, nothing
            // happens.
            if (localCamera != null)
            {
                PrideNixProject.theProject.CaptureNewImageFromLiveImage(frameHold);
            }
            else if (remoteCamera != null)
            {
                CaptureRemoteImage(frameHold);
            }
            
        }

        #endregion


    }
}
