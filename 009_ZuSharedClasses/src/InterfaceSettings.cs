/*
 * Holds the frame sizes, image fitting, chroma choices and capture target that the project model
 * reads. CaptureMode is normally written by SetCaptureMode when CaptureTrackMode or
 * CaptureInsertMode changes.
 */
using System.Drawing;

namespace ZuiOSLib
{
    /// <summary>
    /// The user's interface choices that the project model follows: frame sizes, where captures
    /// go, chroma and hidden-frame display.
    /// </summary>
    public partial class InterfaceSettings
    {
        public enum CaptureImageMode
        {
            EndOfFirstVideoTrack,
            EndOfSelectedVideoTrack,
            EndOfSpecifiedVideoTrack,
            PositionOfPlayCursor
        }

        public Size PreviewFrameSize { get; set; } = new Size(320, 240);
        public ZuGraphics.SizeF CaptureFrameSize { get; set; } = new ZuGraphics.SizeF(640, 480);
        public IxbeRix.ZuGraphics.ResizeImageMode NonConformingImagesMode { get; set; } = IxbeRix.ZuGraphics.ResizeImageMode.Zoom;
        public bool ApplyChromaToLiveImage { get; set; }
        public bool ApplyChromaToCapturedImage { get; set; }
        public bool bShowHiddenFrames { get; set; }
        /// <summary>
        /// Set directly, it stays until either capture choice next changes. SetCaptureMode then
        /// picks PositionOfPlayCursor for AtPosition, otherwise EndOfSpecifiedVideoTrack for
        /// Specified, otherwise EndOfSelectedVideoTrack.
        /// </summary>
        public CaptureImageMode CaptureMode { get; set; }
        /// <summary>
        /// The track a capture goes to when CaptureTrackMode is Specified.
        /// </summary>
        public int CaptureTrackIndx { get; set; }
        public bool EditMultipleFrames { get; set; }
    }
}
