using System;
using System.Collections.Generic;

namespace ZuiOSLib
{
    /// <summary>
    /// Camera and capture choices: how each camera was last set up, which one was used last,
    /// how captured images are turned, where captures go and whether a capture beeps.
    /// </summary>
    public partial class InterfaceSettings
    {
        /// <summary>One camera's set-up, kept under its moniker so it reopens the same way.</summary>
        [Serializable]
        public class CameraSettings
        {
            public string MonikerString { get; set; }
            public Guid ColorSpaceID { get; set; }
            public System.Drawing.Size FrameSize { get; set; }
            public int RefreshRate { get; set; }
        }

        public enum CaptureImageTrackMode { Active, Specified }
        public enum CaptureImageInsertMode { AtEnd, AtPosition }

        /// <summary>Every camera set up so far, one entry a moniker.</summary>
        public List<CameraSettings> CamerasSettings { get; set; } = new List<CameraSettings>();
        public string LastUsedCameraMonikerString { get; set; }
        public ZuGraphics.RotateFlipType RotateFlipCaptureImage { get; set; }
        public bool BeepOnFrameTake { get; set; }

        /// <summary>Replaces what was kept for that camera; it becomes the last used one.</summary>
        public void StoreCameraSettings(CameraSettings settings)
        {
            CamerasSettings.RemoveAll(s => s.MonikerString == settings.MonikerString);
            CamerasSettings.Add(settings);
            LastUsedCameraMonikerString = settings.MonikerString;
        }

        /// <summary>Null for a camera never set up.</summary>
        public CameraSettings GetSettingsForCamera(string monikerString)
        {
            return CamerasSettings.Find(s => s.MonikerString == monikerString);
        }

        public CameraSettings LastUsedCameraSettings()
        {
            return GetSettingsForCamera(LastUsedCameraMonikerString);
        }

        CaptureImageTrackMode captureTrackMode;
        CaptureImageInsertMode captureInsertMode;

        /// <summary>The track captures go to: the active one or the one CaptureTrackIndx names.</summary>
        public CaptureImageTrackMode CaptureTrackMode
        {
            get { return captureTrackMode; }
            set { captureTrackMode = value; SetCaptureMode(); }
        }

        /// <summary>Captures go after the track's last frame, or after the frame at the play cursor.</summary>
        public CaptureImageInsertMode CaptureInsertMode
        {
            get { return captureInsertMode; }
            set { captureInsertMode = value; SetCaptureMode(); }
        }

        /// <summary>The two choices in the form the project's capture reads.</summary>
        void SetCaptureMode()
        {
            CaptureMode = captureInsertMode == CaptureImageInsertMode.AtPosition ? CaptureImageMode.PositionOfPlayCursor
                : captureTrackMode == CaptureImageTrackMode.Specified ? CaptureImageMode.EndOfSpecifiedVideoTrack
                : CaptureImageMode.EndOfSelectedVideoTrack;
        }
    }
}
