using System;

namespace ZuiOSLib
{
    /// <summary>
    /// Frame capture from the live camera image, deleting the current frame, the capture track
    /// and what the film view shows of the live image and the onion skin.
    /// </summary>
    public partial class PrideNixProject
    {
        /// <summary>Raised with the new frame after each capture.</summary>
        public Action<AnimationFrame> FrameCaptured;
        /// <summary>The GUI starts the camera's live view again.</summary>
        public Action StartLiveView;
        /// <summary>The GUI pauses the camera's live view.</summary>
        public Action StopLiveView;

        /// <summary>The user asks for a capture; the camera controller answers through CaptureNewImageFromLiveImage.</summary>
        public void UserCaptureNewImage(int frameHold)
        {
            if (RequestFrameCaptured != null)
                RequestFrameCaptured(frameHold);
        }

        /// <summary>
        /// The live image becomes a frame, held frameHold frames, where the capture settings say.
        /// Captured at the end of the track, the play cursor then moves past it to the live
        /// position; captured at the play cursor, it moves onto the new frame so the next capture
        /// follows it. Null while there is no live image.
        /// </summary>
        public AnimationFrame CaptureNewImageFromLiveImage(int frameHold)
        {
            if (!ZuLiveImage.Instance.Valid)
                return null;
            if (IsPlaying)
                StopPlayback();
            bool atCursor = theInterfaceSettings.CaptureMode == InterfaceSettings.CaptureImageMode.PositionOfPlayCursor;
            AnimationFrame frame = CaptureNewImage(frameHold, false, !atCursor);
            if (atCursor)
                GotoFrame(frame);
            else
                GotoFrameAtIndx(frame.Index + 1, frame.VideoTrackID);
            if (FrameCaptured != null)
                FrameCaptured(frame);
            RefreshFilmView();
            return frame;
        }

        public void UserDeleteCurrentFrame()
        {
            AnimationFrame frame = ActivePlaybackFrame;
            if (frame == null || frame.IsVirtual)
                return;
            if (IsPlaying)
                StopPlayback();
            DeleteCurrentFrame();
            RefreshFilmView();
        }

        /// <summary>The index of the track captures go to.</summary>
        public int CaptureTrackIndex
        {
            get { return CurrentCaptureTrackIndx; }
        }

        /// <summary>The track a capture goes to when the settings name one. No track (-1) leaves it as it is.</summary>
        public void SetCaptureTrack(int trackIndex)
        {
            if (trackIndex >= 0 && trackIndex < VideoTrackCount)
                theInterfaceSettings.CaptureTrackIndx = trackIndex;
        }

        /// <summary>-1 while the capture track has no frame.</summary>
        public int LastFrameOfCaptureTrackIndx
        {
            get
            {
                AnimationFrame last = LastFrameOfCaptureTrack;
                return last == null ? -1 : last.Index;
            }
        }

        /// <summary>
        /// The live image shows when not playing, after the capture track's last frame, or over
        /// the track's frames too when the settings say OverTrack.
        /// </summary>
        public bool DrawLiveImage
        {
            get
            {
                return theInterfaceSettings.LiveVideoEnabled && !IsPlaying &&
                    (CurrentFrameIndex > LastFrameOfCaptureTrackIndx || theInterfaceSettings.LiveVideoMode == InterfaceSettings.DisplayLiveVideoMode.OverTrack);
            }
        }

        /// <summary>
        /// The onion skin: at the live position the capture track's last frame shows over the live
        /// image, at the live image's alpha.
        /// </summary>
        public bool DisplayOSImage
        {
            get { return DrawLiveImage && CurrentFrameIndex > LastFrameOfCaptureTrackIndx && LastFrameOfCaptureTrack != null; }
        }
    }
}
