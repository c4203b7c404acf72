/*
 * Camera settings panel hosted in a ZuAlertView dialog. It lists a no-camera entry, the local
 * capture devices and any remote cameras found by network browsing, and lets the user pick one,
 * preview its live image and adjust frame size, colour space, refresh rate, flip, rotation and
 * where captured frames go in the project. Loaded wires up the dialog's OK button, the live-image
 * feed, remote size changes and a WMI device-change watcher, and Unloaded removes each of them
 * again. Picking a camera goes through CamCtrl_Selected, which reopens the camera via
 * ZuCamController.CamControl and then reloads every settings group with LoadCamSettings. Flip,
 * rotation and beep options are written to the project settings as soon as they are clicked,
 * capture-target settings when OK is pressed, and the refresh rate on OK or on its own button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using ZuiOSLib;
using ZuGraphics;
using System.Windows.Threading;
using System.ComponentModel;
using PrideNix.Dialogs;
using System.Management;
using Size = ZuGraphics.Size;
using Point = System.Windows.Point;

namespace PrideNix.Controls.Settings
{
    public partial class ZuCameraSettings : UserControl
    {
        /// <summary>
        /// Network browser for remote cameras. It is null whenever no search is running, because
        /// StopSearchingForRemoteCameras disposes and clears it and StartSearchingForRemoteCameras
        /// only builds a new one when it is null.
        /// </summary>
        private Dolphins.Salaam.SalaamBrowser browser = null;
        /// <summary>
        /// Search control that is appended as the last item of the camera list. It is created once
        /// and reused on every rebuild, so its two request handlers are attached only once.
        /// </summary>
        private ZuSearchForRemote searchForRemote = null;
        /// <summary>
        /// Fallback frame sizes, built on first need and kept for the life of the control, so sizes
        /// that LoadFrameSizes inserts into it stay there for later loads.
        /// </summary>
        private List<DisplaySize> resolutionsForOldCams;
        /// <summary>
        /// True while LoadFrameSizes fills the frame-size combo box; both selection handlers return
        /// early while it is set, so the fill does not reconfigure the camera.
        /// </summary>
        private bool loadingFrameSizes = false;
        private bool addingTracks = false;
        /// <summary>
        /// WMI watcher for device insertion and removal. It is null when not running, which lets
        /// DestroyUSBEventHandler be called more than once.
        /// </summary>
        private ManagementEventWatcher m_ManagementEventWatcher = null;

        public ZuCameraSettings()
        {
            InitializeComponent();

            // Setup that needs the hosting window or the live camera services happens in Loaded
            // rather than here, and Unloaded undoes it.
            this.Loaded += ZuCameraSettings_Loaded;
            this.Unloaded += ZuCameraSettings_Unloaded;
            // A centred origin plus a -1 vertical scale mirrors the preview top to bottom in
            // place; LiveImage_Updated later adds or removes this transform on each frame based on
            // NeedToFlipY.
            camView.RenderTransformOrigin = new Point(0.5, 0.5);
            camView.RenderTransform = new ScaleTransform(1, -1);
            btnSetRemotePort.Content = LC.gs("Apply");
        }

        void ZuCameraSettings_Unloaded(object sender, RoutedEventArgs e)
        {
            // The browser and USB watcher are stopped, and every subscription made in Loaded is
            // removed, so the controller and live-image singletons stop calling into this control
            // once it is gone.
            StopSearchingForRemoteCameras();
            DestroyUSBEventHandler();
            // The window may already be gone when the control unloads, so the parent is
            // null-checked before unsubscribing.
            ZuAlertView parent = (ZuAlertView)Window.GetWindow(this);
            if (parent != null) parent.OKBtnClicked -= ZuCameraSettings_OKBtnClicked;
            ZuLiveImage.Instance.ImageUpdated -= LiveImage_Updated;
            ZuCamController.CamControl.RemoteCamCaptureSizeChanged -= CamControl_RemoteCamCaptureSizeChanged;
        }

        private void StopSearchingForRemoteCameras()
        {
            // Unsubscribing and disposing before the field is cleared leaves a late appear or
            // disappear callback from the old browser with no handler; the null test makes
            // repeated calls harmless.
            if (browser != null)
            {
                browser.Stop();
                browser.ClientAppeared -= RemoteCamera_ClientAppeared;
                browser.ClientDisappeared -= Browser_ClientDisappeared;
                browser.Dispose();
                browser = null;
            }
        }

        void ZuCameraSettings_Loaded(object sender, RoutedEventArgs e)
        {
            // In the designer there is no camera, window or project, so all wiring is skipped
            // there.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // The list is built before LoadCamSettings so the current camera's item is marked
                // selected and, for a local camera, its live view is started.
                RefreshCameraList();
                ZuAlertView parent = (ZuAlertView)Window.GetWindow(this);
                parent.OKBtnClicked += ZuCameraSettings_OKBtnClicked;
                ZuLiveImage.Instance.ImageUpdated += LiveImage_Updated;
                ZuCamController.CamControl.RemoteCamCaptureSizeChanged += CamControl_RemoteCamCaptureSizeChanged;
                LoadCamSettings();
                // Shows the port currently used for remote camera broadcast;
                // btnSetRemotePort_Click writes it back.
                ndRemoteCamPort.Value = Dolphins.Salaam.SalaamService.BroadCastPort;
                CreateUSBEventHandler();
            }
        }

        void ZuCameraSettings_OKBtnClicked(object sender, CancelEventArgs e)
        {
            // OK commits the capture-target and refresh-rate choices first and only then has the
            // controller persist the local camera settings, so the new frame rate is part of what
            // gets stored.
            SaveCaptureTo();
            SaveRefreshRate();
            ZuCamController.CamControl.StoreLocalCameraSettings();
        }

        private void CamControl_RemoteCamCaptureSizeChanged(object sender, EventArgs e)
        {
            // A remote camera's size can change after it connects, so the frame-size list, which
            // for a remote camera holds only the current size, is rebuilt.
            LoadFrameSizes();
        }

        private void LiveImage_Updated(object sender, EventArgs e)
        {
            // The image event can arrive off the UI thread; Invoke runs the update synchronously
            // on the dispatcher, and the IsLoaded test drops frames that arrive after the control
            // has unloaded.
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (this.IsLoaded)
                {
                    if (ZuLiveImage.Instance.NeedToFlipY)
                    {
                        // The transform is created only when missing and cleared only when
                        // present, so a frame whose flip state has not changed leaves the render
                        // transform untouched.
                        if (camView.RenderTransform == null)
                        {
                            camView.RenderTransformOrigin = new Point(0.5, 0.5);
                            camView.RenderTransform = new ScaleTransform(1, -1);
                        }
                    }
                    else
                    {
                        if (camView.RenderTransform != null)
                        {
                            camView.RenderTransform = null;
                        }
                    }

                    // A null raw image blanks the preview instead of leaving the last frame on
                    // screen.
                    if (ZuLiveImage.Instance.LiveImageRaw != null)
                    {
                        camView.Source = ZuLiveImage.Instance.LiveImageRaw.Img;
                    }
                    else
                    {
                        camView.Source = null;
                        return;
                    }
                }
            }));
        }

        private void StartSearchingForRemoteCameras()
        {
            // Stale remote items and unplugged local items are pruned from the current list first,
            // so the panel does not show cameras that are gone while the new browser starts.
            ClearMissingCameras();
            if (browser == null)
            {
                browser = new Dolphins.Salaam.SalaamBrowser();
                browser.ClientAppeared += RemoteCamera_ClientAppeared;
                browser.ClientDisappeared += Browser_ClientDisappeared;
                // Clients advertising this service type are reported through ClientAppeared and
                // ClientDisappeared, and both of those rebuild the list.
                browser.Start("_pridenixRemoteCamera._tcp");
            }
        }

        void Browser_ClientDisappeared(object sender, Dolphins.Salaam.SalaamClientEventArgs e)
        {
            // Browser callbacks can come from another thread, hence the dispatcher; the whole list
            // is rebuilt rather than a single item removed.
            this.Dispatcher.Invoke(new Action(() =>
            {
                RefreshCameraList();
            }));
        }

        void RemoteCamera_ClientAppeared(object sender, Dolphins.Salaam.SalaamClientEventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                RefreshCameraList();
            }));
        }

        /// <summary>
        /// An item is kept when it is the no-camera entry, a local camera whose moniker string
        /// matches a current video input device, or a remote camera whose address matches a client
        /// of the running browser. With no browser every remote item is removed, and so is a local
        /// item that has no camera object.
        /// </summary>
        private void ClearMissingCameras()
        {
            List<UserControl> controlsToRemove = new List<UserControl>();
            foreach (UserControl userControl in sckPanelCameras.Children)
            {
                if (userControl is ZuCameraItem)
                {
                    ZuCameraItem zci = userControl as ZuCameraItem;
                    bool found = false;
                    if (zci.ThisCameraType == ZuCameraItem.CameraType.None) found = true;
                    else if (zci.ThisCameraType == ZuCameraItem.CameraType.Local)
                    {
                        if (zci.LocalCam != null)
                        {
                            foreach (DirectX.Capture.Filter filter in ZuCamController.CamControl.Filters.VideoInputDevices)
                            {
                                if (zci.LocalCam.MonikerString == filter.MonikerString)
                                {
                                    found = true;
                                }
                            }
                        }
                    }
                    else if (zci.RemoteCam != null)
                    {
                        if (browser != null)
                        {
                            foreach (Dolphins.Salaam.SalaamClient client in browser.SalaamClients)
                            {
                                if (zci.RemoteCam.Address == client.Address)
                                {
                                    found = true;
                                }
                            }
                        }
                    }
                    // Removals are collected first because Children cannot be changed while it is
                    // being enumerated.
                    if (!found) controlsToRemove.Add(userControl);
                }
            }
            foreach (UserControl removeThis in controlsToRemove)
            {
                sckPanelCameras.Children.Remove(removeThis);
            }
        }

        /// <summary>
        /// Rebuilds the whole panel in a fixed order: the no-camera entry, one item per local video
        /// input device, one item per remote client if a browser exists, then the search control.
        /// Each item's selected state comes from IsThisCamera, and a matching local camera also has
        /// its live view started.
        /// </summary>
        private void RefreshCameraList()
        {
            // The local device list is refreshed first so that plugged or unplugged devices show
            // up in Filters.
            ZuCamController.CamControl.RefreshLocalCamList();

            sckPanelCameras.Children.Clear();
            ZuCameraItem dummyCam = new ZuCameraItem();
            dummyCam.Selected += CamCtrl_Selected;
            // IsThisCamera(null) is true when no camera is open, which makes the no-camera entry
            // the selected one.
            if (ZuCamController.CamControl.IsThisCamera(null))   // no cam
            {
                dummyCam.IsSelected = true;
            }
            else
            {
                dummyCam.IsSelected = false;
            }
            sckPanelCameras.Children.Add(dummyCam);

            if (ZuCamController.CamControl.Filters != null && ZuCamController.CamControl.Filters.VideoInputDevices != null)
            {
                foreach (DirectX.Capture.Filter filter in ZuCamController.CamControl.Filters.VideoInputDevices)
                {
                    ZuCameraItem camCtrl = new ZuCameraItem(filter);
                    camCtrl.Selected += CamCtrl_Selected;
                    if (ZuCamController.CamControl.IsThisCamera(filter))
                    {
                        camCtrl.IsSelected = true;
                        ZuCamController.CamControl.StartLiveView();
                    }
                    else
                    {
                        camCtrl.IsSelected = false;
                    }
                    sckPanelCameras.Children.Add(camCtrl);
                }
            }

            if (browser != null)
            {
                foreach (Dolphins.Salaam.SalaamClient client in browser.SalaamClients)
                {
                    ZuCameraItem remoteCamCtrl = new ZuCameraItem(client);
                    remoteCamCtrl.Selected += CamCtrl_Selected;
                    if (ZuCamController.CamControl.IsThisCamera(client))
                    {
                        remoteCamCtrl.IsSelected = true;
                    }
                    else
                    {
                        remoteCamCtrl.IsSelected = false;
                    }
                    sckPanelCameras.Children.Add(remoteCamCtrl);
                }
            }
            // On each rebuild the search control is told whether a search is running, so it can
            // show the matching state.
            if (searchForRemote == null)
            {
                searchForRemote = new ZuSearchForRemote(CurrentlySearchingForRemoteCameras);
                searchForRemote.RequestStartSearching += (s, e) => { StartSearchingForRemoteCameras(); };
                searchForRemote.RequestCancelSearching += (s, e) => { StopSearchingForRemoteCameras(); };
            }
            else
            {
                searchForRemote.Init(CurrentlySearchingForRemoteCameras);
            }
            sckPanelCameras.Children.Add(searchForRemote);
        }

        private bool CurrentlySearchingForRemoteCameras 
        {
            get
            {
                // A browser object alone is not enough; it must also report itself as enabled.
                return browser != null && browser.Enabled;                
            }
        }

        void CamCtrl_Selected(object sender, EventArgs e)
        {
            // Every camera item is deselected first; the search control is skipped because only
            // ZuCameraItem entries carry a selection state.
            foreach (UserControl userControl in sckPanelCameras.Children)
            {
                if (userControl is ZuCameraItem)
                {
                    (userControl as ZuCameraItem).IsSelected = false;
                }
            }

            ZuCameraItem camControl = (ZuCameraItem)sender;
            // The loading indicator is hidden here and shown again only in the remote case, where
            // connecting takes time.
            imgLoadingRemote.Visibility = System.Windows.Visibility.Hidden;
            switch (camControl.ThisCameraType)
            {
                // Choosing no camera closes both cameras, empties the preview and the frame-size
                // list, and disables the settings tabs.
                case ZuCameraItem.CameraType.None:
                    ZuCamController.CamControl.CloseLocalCamera();
                    ZuCamController.CamControl.CloseRemoteCamera();
                    camView.Source = null;
                    cbCaptureFrameSize.Items.Clear();
                    tabControl.IsEnabled = false;
                    break;
                case ZuCameraItem.CameraType.Local:
                    // Re-choosing the camera that is already open keeps it open and only restarts
                    // the live view; a different device closes whatever is open, remote and local,
                    // before the new one is set up.
                    if (!ZuCamController.CamControl.IsThisCamera(camControl.LocalCam))
                    {
                        camView.Source = null;
                        ZuCamController.CamControl.CloseRemoteCamera();
                        ZuCamController.CamControl.CloseLocalCamera();
                        ZuCamController.CamControl.SetupLocalCamera(camControl.LocalCam);
                    }
                    ZuCamController.CamControl.StartLiveView();
                    tabControl.IsEnabled = true;
                    // Driver dialogs apply to local devices, so that group is enabled here and
                    // disabled for remote cameras.
                    gbDeviceDriver.IsEnabled = true;
                    break;
                case ZuCameraItem.CameraType.Remote:
                    imgLoadingRemote.Visibility = System.Windows.Visibility.Visible;
                    camView.Source = null;
                    ZuCamController.CamControl.CloseLocalCamera();
                    ZuCamController.CamControl.CloseRemoteCamera();
                    // A remote camera is always reconnected, even when it was already the current
                    // one.
                    ZuCamController.CamControl.SetupRemoteCamera(camControl.RemoteCam);
                    tabControl.IsEnabled = true;
                    gbDeviceDriver.IsEnabled = false;
                    break;
            }
            // All settings groups are reloaded for the newly chosen camera, whatever its type.
            LoadCamSettings();
        }

        /// <summary>
        /// Each loader reads current values from the controller or the project; the colour-space
        /// and refresh-rate loaders do nothing when no local camera is open, so their controls keep
        /// their previous contents.
        /// </summary>
        private void LoadCamSettings()
        {
            LoadFlipRotateSettings();
            LoadCaptureTo();
            LoadFrameSizes();
            UpdateAdvancedControls();
            LoadRefreshRate();
            LoadColorSpace();
        }

        private void LoadColorSpace()
        {
            if (ZuCamController.CamControl.LocalCamera != null)
            {
                // Lists the colour spaces the local camera supports and selects its current one.
                List<DirectX.Capture.VideoCapabilities.ColorSpace> colorspaces = ZuCamController.CamControl.LocalCamera.VideoCaps.SupportedColorSpace;
                cbColorspace.ItemsSource = colorspaces;
                cbColorspace.SelectedItem = ZuCamController.CamControl.LocalCamera.ColorSpace;
            }
        }

        private void LoadRefreshRate()
        {
            if (ZuCamController.CamControl.LocalCamera != null)
            {
                // The rates are truncated to whole numbers, so a rate of 29.97 is shown as 29.
                int maxRate = (int)ZuCamController.CamControl.LocalCamera.CurrentMaxFrameRate;
                int minRate = (int)ZuCamController.CamControl.LocalCamera.CurrentMinFrameRate;
                int curRate = (int)ZuCamController.CamControl.LocalCamera.FrameRate;
                // The current rate is clamped into the camera's range before that range is
                // applied: with a current rate of 60 and a maximum of 30, the box shows 30.
                ndRefreshRate.Value = curRate;
                if (ndRefreshRate.Value > maxRate)
                {
                    ndRefreshRate.Value = maxRate;
                }
                if (ndRefreshRate.Value < minRate)
                {
                    ndRefreshRate.Value = minRate;
                }
                // Maximum and Minimum are set after the value, so the clamping above is done by
                // this code rather than by the control.
                ndRefreshRate.Maximum = maxRate;
                ndRefreshRate.Minimum = minRate;
            }
        }

        private void SaveRefreshRate()
        {
            if (ZuCamController.CamControl.LocalCamera != null)
            {
                if (ndRefreshRate.Value.HasValue)
                {
                    // The camera is touched only when the entered rate differs from its present
                    // one. After the rate is set, the cached rate is cleared and the box is
                    // refreshed with the rate the camera reports back, which can differ from what
                    // was entered.
                    if (ZuCamController.CamControl.LocalCamera.FrameRate != ndRefreshRate.Value.Value)
                    {
                        ZuCamController.CamControl.LocalCamera.FrameRate = ndRefreshRate.Value.Value;
                        ZuCamController.CamControl.LocalCamera.ClearFrameRateCache();
                        ndRefreshRate.Value = (int)ZuCamController.CamControl.LocalCamera.FrameRate;
                    }
                }
            }
        }

        private void LoadFlipRotateSettings()
        {
            // The saved RotateFlipType is decoded from its enum name. "90" is tested before "270",
            // and "Rotate270..." does not contain "90". The checkboxes here are only ever set,
            // never cleared. Value 2 has two names, and ToString may give Rotate180FlipNone, which
            // names no flip; the settings only store it for the X and Y flips, so that name is used.
            RotateFlipType stored = PrideNixProject.theProject.TheInterfaceSettings.RotateFlipCaptureImage;
            string transformation = stored == RotateFlipType.RotateNoneFlipXY ? nameof(RotateFlipType.RotateNoneFlipXY) : stored.ToString();
            if (transformation.Contains("X")) chkFlipHorizontally.IsChecked = true;
            if (transformation.Contains("Y")) chkFlipVertically.IsChecked = true;
            if (transformation.Contains("90")) rbRotate90ClockWise.IsChecked = true;
            else if (transformation.Contains("270")) rbRotate90AntiClockwise.IsChecked = true;
            else rbNoRotate.IsChecked = true;
            chkBeepOnCapture.IsChecked = PrideNixProject.theProject.TheInterfaceSettings.BeepOnFrameTake;
        }

        /// <summary>
        /// Fallback list of common frame sizes in ascending order, used when the camera reports no
        /// sizes for its colour space.
        /// </summary>
        private void SetupResForOldCams()
        {
            resolutionsForOldCams = new List<DisplaySize>();
            resolutionsForOldCams.Add(new DisplaySize(160, 120));
            resolutionsForOldCams.Add(new DisplaySize(176, 144));
            resolutionsForOldCams.Add(new DisplaySize(320, 240));
            resolutionsForOldCams.Add(new DisplaySize(352, 288));
            resolutionsForOldCams.Add(new DisplaySize(640, 480));
            resolutionsForOldCams.Add(new DisplaySize(800, 600));
            resolutionsForOldCams.Add(new DisplaySize(1024, 768));
            resolutionsForOldCams.Add(new DisplaySize(1152, 864));
            resolutionsForOldCams.Add(new DisplaySize(1280, 960));
            resolutionsForOldCams.Add(new DisplaySize(1600, 1200));
        }

        private void LoadFrameSizes()
        {
            // The flag is cleared on every exit path below, including the early return and after a
            // logged exception.
            loadingFrameSizes = true;
            if (ZuCamController.CamControl != null)
            {
                try {
                    Size selectedSize = ZuCamController.CamControl.FrameSize;
                    cbCaptureFrameSize.Items.Clear();
                    // With no local camera open, such as when a remote camera is chosen, the list
                    // holds only the current size, or nothing when that size is Size.Empty.
                    if (ZuCamController.CamControl.LocalCamera == null)
                    {
                        Size frameSize = ZuCamController.CamControl.FrameSize;
                        if (frameSize != Size.Empty) cbCaptureFrameSize.Items.Add(new DisplaySize(frameSize));
                        cbCaptureFrameSize.SelectedIndex = 0;
                        loadingFrameSizes = false;
                        return;
                    }

                    // DV devices take the other branch, where the combo box is disabled and shows
                    // only the current size.
                    if (!ZuCamController.CamControl.LocalCamera.isDV)
                    {
                        List<Size> resolutions = ZuCamController.CamControl.ReportedFrameSizesForCurrentColorSpace;

                        // Devices that report no sizes get the fallback list, filtered to the
                        // camera's minimum and maximum frame size.
                        if (resolutions.Count == 0)
                        {
                            Size maxSize = (Size)ZuCamController.CamControl.MaxFrameSize;
                            Size minSize = (Size)ZuCamController.CamControl.MinFrameSize;
                            if (resolutionsForOldCams == null) SetupResForOldCams();

                            // display list of resolutions

                            bool found = false;
                            // The current size is added to the fallback list when it is not
                            // already there, so that it can be selected.
                            foreach (DisplaySize dispSize in resolutionsForOldCams)
                            {
                                if (selectedSize == dispSize.Value) found = true;
                            }

                            if (found == false)
                            {
                                for (int i = 0; i < resolutionsForOldCams.Count; i++)
                                {
                                    DisplaySize ds = resolutionsForOldCams[i];
                                    // The new size is placed by comparing width plus height, next
                                    // to the first entry whose sum is larger; a size larger than
                                    // every entry is appended after the loop.
                                    if (ds.Width + ds.Height > selectedSize.Width + selectedSize.Height)  // insert where is it bigger
                                    {
                                        int indextoInsert = i - 1;
                                        if (indextoInsert < 0) indextoInsert = 0;
                                        found = true;
                                        resolutionsForOldCams.Insert(indextoInsert, new DisplaySize(selectedSize));
                                        break;
                                    }
                                }
                            }

                            if (found == false) resolutionsForOldCams.Add(new DisplaySize(selectedSize));
                            for (int i = 0; i < resolutionsForOldCams.Count; i++)
                            {
                                DisplaySize ds = resolutionsForOldCams[i];
                                // Only entries that fit within both the minimum and the maximum
                                // width and height are offered; a minimum of 320x240 and a maximum
                                // of 640x480 leaves 320x240, 352x288 and 640x480.
                                if (minSize.Width <= ds.Width && minSize.Height <= ds.Height && maxSize.Width >= ds.Width && maxSize.Height >= ds.Height)
                                {
                                    cbCaptureFrameSize.Items.Add(ds);
                                }
                            }
                            cbCaptureFrameSize.IsEnabled = true;
                            // A new DisplaySize works as the selection because DisplaySize
                            // instances compare equal by their size value.
                            cbCaptureFrameSize.SelectedItem = new DisplaySize(selectedSize);
                        }
                        else
                        {
                            cbCaptureFrameSize.IsEnabled = true;
                            // index stays 0 when the current size is not among the reported ones,
                            // so the first reported size is selected.
                            int index = 0;
                            int current = 0;
                            foreach (Size resolution in resolutions)
                            {
                                DisplaySize dispSize = new DisplaySize(resolution);
                                cbCaptureFrameSize.Items.Add(dispSize);
                                if (resolution == selectedSize) index = current;
                                current++;
                            }
                            if (cbCaptureFrameSize.Items.Count > index)  // if its changed window size etc, then have a massive width, greater then anything in the combo box, impossible to find index
                                cbCaptureFrameSize.SelectedIndex = index;
                        }
                    }
                    else
                    {
                        cbCaptureFrameSize.IsEnabled = false;
                        cbCaptureFrameSize.Items.Add(new DisplaySize(selectedSize));
                        cbCaptureFrameSize.SelectedIndex = 0;
                    }
                }
                catch (Exception e)
                {
                    // Any failure while querying the controller is logged, and the combo box keeps
                    // whatever was added before the failure.
                    ErrorLog.LogError(e, "Load frame size");
                }
                loadingFrameSizes = false;
            }
        }

        /// <summary>
        /// Combo-box item that wraps a frame size. ToString gives the displayed text, such as "640
        /// x 480", and equality and hash code follow the size, so separately created instances
        /// match.
        /// </summary>
        private class DisplaySize
        {
            public Size Value;
            public DisplaySize(int width, int height)
            {
                Value = new Size(width, height);
            }
            public DisplaySize(Size val)
            {
                Value = val;
            }
            public override string ToString()
            {
                return Value.Width + " x " + Value.Height;
            }
            public override bool Equals(object obj)
            {
                if (obj == null) return false;
                if (obj == DBNull.Value) return false;
                return Value == ((DisplaySize)obj).Value;
            }
            public int Width
            {
                get
                {
                    return Value.Width;
                }
            }
            public int Height
            {
                get
                {
                    return Value.Height;
                }
            }
            public override int GetHashCode()
            {
                return Value.GetHashCode();
            }
        }

        private void cbCaptureFrameSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignored while the list is being filled; otherwise the live view is stopped around
            // the change and restarted afterwards.
            if (loadingFrameSizes) return;
            ZuCamController.CamControl.StopLiveView();

            if (cbCaptureFrameSize.SelectedIndex != -1)
            {
                DisplaySize size = (DisplaySize)cbCaptureFrameSize.SelectedItem;
                // The controller is asked to change size only when the chosen size differs from
                // its current one.
                if (ZuCamController.CamControl.FrameSize != size.Value)
                {
                    ZuCamController.CamControl.SetFrameSize((System.Windows.Size)size.Value);
                }
                // The refresh-rate box is reloaded so it reflects the camera's frame-rate limits
                // as read after the size change.
                LoadRefreshRate();
            }
            // The local live view is restarted even when no item is selected.
            ZuCamController.CamControl.StartLocalLiveView();
        }

        /// <summary>
        /// Rotation is returned as its RotateFlipType value so that GetRotationFlipType can add it
        /// to the flip value.
        /// </summary>
        private int GetRotation()
        {
            if (rbRotate90ClockWise.IsChecked == true) return (int)RotateFlipType.Rotate90FlipNone;
            if (rbRotate90AntiClockwise.IsChecked == true) return (int)RotateFlipType.Rotate270FlipNone;
            return (int)RotateFlipType.RotateNoneFlipNone;
        }

        /// <summary>
        /// Each combination of the two checkboxes maps to one flip-only value, and a null IsChecked
        /// counts as unchecked.
        /// </summary>
        private int Getflip()
        {
            if (chkFlipHorizontally.IsChecked == true && !chkFlipVertically.IsChecked == true) return (int)RotateFlipType.RotateNoneFlipX;
            if (!chkFlipHorizontally.IsChecked == true && chkFlipVertically.IsChecked == true) return (int)RotateFlipType.RotateNoneFlipY;
            if (chkFlipHorizontally.IsChecked == true && chkFlipVertically.IsChecked == true) return (int)RotateFlipType.RotateNoneFlipXY;
            return (int)RotateFlipType.RotateNoneFlipNone;
        }

        /// <summary>
        /// Combines flip and rotation by adding their enum values, which lands on the right entry
        /// for most combinations: horizontal flip (4) plus 90-degree rotation (1) gives 5,
        /// Rotate90FlipX. Sums that would run past the enum or land on the wrong entry are handled
        /// first.
        /// </summary>
        private RotateFlipType GetRotationFlipType()
        {
            int flip = Getflip();
            int rotation = GetRotation();
            if (flip == (int)RotateFlipType.RotateNoneFlipY || flip == (int)RotateFlipType.RotateNoneFlipXY)
            {
                // Vertical flip (6) plus 270 (3) would give 9, outside the enum, so Rotate90FlipX
                // (5) is returned, the same value as Rotate270FlipY. Both flips (2) plus 270 (3)
                // would give 5, while Rotate270FlipXY has the value 1, named Rotate90FlipNone.
                if (rotation == (int)RotateFlipType.Rotate180FlipNone || rotation == (int)RotateFlipType.Rotate270FlipNone)
                {
                    if (flip == (int)RotateFlipType.RotateNoneFlipY && rotation == (int)RotateFlipType.Rotate180FlipNone)
                        return RotateFlipType.RotateNoneFlipX;
                    if (flip == (int)RotateFlipType.RotateNoneFlipY && rotation == (int)RotateFlipType.Rotate270FlipNone)
                        return RotateFlipType.Rotate90FlipX;
                    if (flip == (int)RotateFlipType.RotateNoneFlipXY && rotation == (int)RotateFlipType.Rotate180FlipNone)
                        return RotateFlipType.RotateNoneFlipNone;
                    if (flip == (int)RotateFlipType.RotateNoneFlipXY && rotation == (int)RotateFlipType.Rotate270FlipNone)
                        return RotateFlipType.Rotate90FlipNone;
                }
            }
            // For example, both flips (2) plus 90 (1) gives 3, the value shared by
            // Rotate270FlipNone and Rotate90FlipXY.
            return (RotateFlipType)(flip + rotation);
        }

        private void SaveImageTransformations()
        {
            // Stored straight into the project's interface settings on every click;
            // LoadFlipRotateSettings decodes the same value when the panel reloads.
            RotateFlipType rotFlipType = GetRotationFlipType();
            PrideNixProject.theProject.TheInterfaceSettings.RotateFlipCaptureImage = rotFlipType;
            // The beep option is written only when the checkbox has a definite state.
            if (chkBeepOnCapture.IsChecked.HasValue) PrideNixProject.theProject.TheInterfaceSettings.BeepOnFrameTake = chkBeepOnCapture.IsChecked.Value;
        }

        private void transformed_Clicked(object sender, RoutedEventArgs e)
        {
            SaveImageTransformations();
        }

        private void LoadCaptureTo()
        {
            // The track-mode and insert-mode radio buttons are set from the stored modes, and the
            // track list is loaded before the track combo box is enabled or disabled.
            rbActiveVideoTrack.IsChecked = PrideNixProject.theProject.TheInterfaceSettings.CaptureTrackMode == InterfaceSettings.CaptureImageTrackMode.Active;
            rbSpecifiedTrack.IsChecked = PrideNixProject.theProject.TheInterfaceSettings.CaptureTrackMode == InterfaceSettings.CaptureImageTrackMode.Specified;
            LoadVideoTracksList();
            cbSpecifiedTrack.IsEnabled = rbSpecifiedTrack.IsChecked == true; 
            rbAtEndOfTrack.IsChecked = PrideNixProject.theProject.TheInterfaceSettings.CaptureInsertMode == InterfaceSettings.CaptureImageInsertMode.AtEnd;
            rbPositionOfPlayCursor.IsChecked = PrideNixProject.theProject.TheInterfaceSettings.CaptureInsertMode == InterfaceSettings.CaptureImageInsertMode.AtPosition;
        }

        private void LoadVideoTracksList()
        {
            addingTracks = true;
            cbSpecifiedTrack.Items.Clear();
            // Tracks are listed as numbers starting at 1, while the selection uses the zero-based
            // CaptureTrackIndex, so index 0 shows track 1.
            for (int i = 1; i <= PrideNixProject.theProject.VideoTrackCount; i++)
            {
                cbSpecifiedTrack.Items.Add(i);
            }
            addingTracks = false;
            cbSpecifiedTrack.SelectedIndex = PrideNixProject.theProject.CaptureTrackIndex;
        }

        private void SaveCaptureTo()
        {
            // The track-mode value written last comes from rbSpecifiedTrack: Specified when it is
            // checked, otherwise Active.
            if (rbActiveVideoTrack.IsChecked == true)
            {
                PrideNixProject.theProject.TheInterfaceSettings.CaptureTrackMode = InterfaceSettings.CaptureImageTrackMode.Active;
            }
            else
            {
                PrideNixProject.theProject.TheInterfaceSettings.CaptureTrackMode = InterfaceSettings.CaptureImageTrackMode.Specified;
            }
            if (rbSpecifiedTrack.IsChecked == true)
            {
                PrideNixProject.theProject.TheInterfaceSettings.CaptureTrackMode = InterfaceSettings.CaptureImageTrackMode.Specified;
            }
            else
            {
                PrideNixProject.theProject.TheInterfaceSettings.CaptureTrackMode = InterfaceSettings.CaptureImageTrackMode.Active;
            }
            cbSpecifiedTrack.IsEnabled = rbSpecifiedTrack.IsChecked == true;
            // The combo box's zero-based index is passed on, or -1 when nothing is selected.
            PrideNixProject.theProject.SetCaptureTrack(cbSpecifiedTrack.SelectedIndex);

            if (rbAtEndOfTrack.IsChecked == true)
            {
                PrideNixProject.theProject.TheInterfaceSettings.CaptureInsertMode = InterfaceSettings.CaptureImageInsertMode.AtEnd;
            }
            else
            {
                PrideNixProject.theProject.TheInterfaceSettings.CaptureInsertMode = InterfaceSettings.CaptureImageInsertMode.AtPosition;
            }
            // For the insert mode, the value written last comes from rbPositionOfPlayCursor:
            // AtPosition when it is checked, otherwise AtEnd.
            if (rbPositionOfPlayCursor.IsChecked == true)
            {
                PrideNixProject.theProject.TheInterfaceSettings.CaptureInsertMode = InterfaceSettings.CaptureImageInsertMode.AtPosition;
            }
            else
            {
                PrideNixProject.theProject.TheInterfaceSettings.CaptureInsertMode = InterfaceSettings.CaptureImageInsertMode.AtEnd;
            }
        }

        private void btnAddVideoTrack_Click(object sender, RoutedEventArgs e)
        {
            // The track list is rebuilt so the added track appears as a new number.
            PrideNixProject.theProject.AddVideoTrackAtTop();
            LoadVideoTracksList();
        }

        #region Advanced

        private void btnFormat_Click(object sender, RoutedEventArgs e)
        {
            // These three buttons open the local camera's driver dialogs through the controller.
            ZuCamController.CamControl.ShowLocalCameraFormatDialog();
        }

        private void btnProperties_Click(object sender, RoutedEventArgs e)
        {
            ZuCamController.CamControl.ShowLocalCameraPropertiesDialog();
        }

        private void btnCrossBar_Click(object sender, RoutedEventArgs e)
        {
            ZuCamController.CamControl.ShowLocalCameraCrossBarDialog();
        }

        private void UpdateAdvancedControls()
        {
            // Button states follow what the controller reports the open camera can show, and the
            // first property page is preselected.
            btnFormat.IsEnabled = ZuCamController.CamControl.CanDisplayFormatDialog;
            btnProperties.IsEnabled = ZuCamController.CamControl.CanDisplayPropertiesDialog;
            List<string> availablePropertyPages = ZuCamController.CamControl.GetAvailablePropertyPages();
            cbPropertyPages.ItemsSource = availablePropertyPages;
            cbPropertyPages.SelectedIndex = 0;
        }

        private void btnViewPropertyPage_Click(object sender, RoutedEventArgs e)
        {
            // The position in the page list is passed as the page index.
            if (cbPropertyPages.SelectedIndex > -1) ZuCamController.CamControl.ShowLocalCameraPropertyPage(cbPropertyPages.SelectedIndex);
        }

        #endregion

        private void btnSetRemotePort_Click(object sender, RoutedEventArgs e)
        {
            // Stopping first is needed because StartSearchingForRemoteCameras only creates a
            // browser when none exists; the search is started afterwards even if none was running
            // before.
            if (ndRemoteCamPort.Value.HasValue)
            {
                StopSearchingForRemoteCameras();
                Dolphins.Salaam.SalaamService.BroadCastPort = ndRemoteCamPort.Value.Value;
                StartSearchingForRemoteCameras();
            }
        }

        private void rbSpecifiedTrack_Checked(object sender, RoutedEventArgs e)
        {
            // These keep the track combo box enabled only while the specified-track option is on,
            // ahead of the save on OK.
            cbSpecifiedTrack.IsEnabled = true;
        }

        private void rbActiveVideoTrack_Checked(object sender, RoutedEventArgs e)
        {
            cbSpecifiedTrack.IsEnabled = false;
        }

        private void CreateUSBEventHandler()
        {
            ManagementOperationObserver observer = new ManagementOperationObserver();
            ManagementScope msc = new ManagementScope(@"root\CIMV2");
            try
            {
                WqlEventQuery m_eventQuery = new WqlEventQuery("SELECT * FROM Win32_DeviceChangeEvent WHERE EventType = 2 or EventType = 3 ");   // 2 hardware inserted, 3 removed - triggers for any usb hardware, not only cameras
                // The query asks WMI for a 2-second polling interval.
                m_eventQuery.WithinInterval = new TimeSpan(0, 0, 2);
                m_ManagementEventWatcher = new ManagementEventWatcher(msc, m_eventQuery);
                m_ManagementEventWatcher.EventArrived += new EventArrivedEventHandler(m_ManagementEventWatcher_EventArrived);
                // Events are handled by m_ManagementEventWatcher_EventArrived, which moves the
                // work to the UI thread.
                m_ManagementEventWatcher.Start();
            }
            catch (Exception ex)
            {
                // A failed setup is logged and anything partly built is torn down, leaving the
                // panel without automatic device updates.
                ErrorLog.LogError(ex, "create usb event handler");
                DestroyUSBEventHandler();
            }
        }

        private void DestroyUSBEventHandler()
        {
            try
            {
                // If Stop or Dispose throws, the error is logged and the field is still cleared,
                // so the watcher is not used again.
                if (m_ManagementEventWatcher != null)
                {
                    m_ManagementEventWatcher.Stop();
                    m_ManagementEventWatcher.Dispose();
                    m_ManagementEventWatcher = null;
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogError(ex, "DestroyUSBEventHandler");
                m_ManagementEventWatcher = null;
            }
        }

        void m_ManagementEventWatcher_EventArrived(object sender, EventArrivedEventArgs e)
        {
            // WMI raises events on a non-UI thread, so the rebuild is marshalled to the
            // dispatcher; any device arriving or leaving triggers a full refresh.
            this.Dispatcher.Invoke(new Action(() =>
            {
                RefreshCameraList();
            }));
        }

        private void cbColorSpace_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Skipped during frame-size loading, when nothing is selected, or when the choice is
            // the camera's current colour space, compared here as object references.
            if (loadingFrameSizes) return;
            if (cbColorspace.SelectedIndex == -1) return;
            if (cbColorspace.SelectedItem == (object)ZuCamController.CamControl.LocalCamera.ColorSpace) return;
            ZuCamController.CamControl.StopLiveView();
            // The frame-size and refresh-rate lists are reloaded for the new colour space before
            // the live view restarts.
            ZuCamController.CamControl.LocalCamera.ColorSpace = (DirectX.Capture.VideoCapabilities.ColorSpace)cbColorspace.SelectedItem;
            LoadFrameSizes();
            LoadRefreshRate();
            ZuCamController.CamControl.StartLocalLiveView();
        }        

        private void ndRefreshRate_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
        }

        private void cbColorspace_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {
        }

        private void btnSetRefreshRate_Click(object sender, RoutedEventArgs e)
        {
            // Applies the entered rate at once instead of waiting for OK.
            SaveRefreshRate();

        }

        private void chkBeepOnCapture_Checked(object sender, RoutedEventArgs e)
        {
            // Like the flip and rotation controls, the beep option is saved as soon as it is
            // checked.
            SaveImageTransformations();
        }
    }
}
