using System;
using System.Diagnostics;

namespace ZuiOSLib
{
    /// <summary>What a film view refresh redraws.</summary>
    public enum RefreshFilmViewMode { FullRefresh, LiveView, GridChanged, Zoom }

    /// <summary>
    /// Playback at the frame rate, the transport buttons and the film view's refresh requests.
    /// The GUI's display timer calls TimerLoopTick; GetMillisecondTimeStamp is its clock.
    /// </summary>
    public partial class PrideNixProject
    {
        /// <summary>Which button started playback: the main play button, full screen's, or the camera tab's.</summary>
        public enum PlayButton { Play, Forwards, Cam }
        public enum PlayBackMode { Free, Playing }

        public Action PlayBackStarted;
        public Action PlayBackStopped;
        public Action RefreshFrameRateDisplay;
        /// <summary>Asks the GUI to redraw the film view.</summary>
        public Action<RefreshFilmViewMode> RefreshPartialFilmView;
        /// <summary>Milliseconds on the GUI's clock; without one, the project's own.</summary>
        public Func<long> GetMillisecondTimeStamp;

        PlayBackMode playBackMode = PlayBackMode.Free;
        readonly Stopwatch playClock = Stopwatch.StartNew();
        int playFrom, playTo, timeBaseIndex, returnIndex;
        long timeBase;
        long? loopPauseEnd;

        public PlayBackMode CurrentPlayBackMode { get { return playBackMode; } }
        public bool IsPlaying { get { return playBackMode != PlayBackMode.Free; } }

        public double FrameRate { get { return mFrameRate; } }

        /// <summary>Playback keeps its place and goes on at the new rate.</summary>
        public void SetFrameRate(double frameRate, bool refreshDisplay)
        {
            if (IsPlaying)
                SetTimeBase(CurrentFrameIndex);
            mFrameRate = (float)frameRate;
            if (refreshDisplay)
                if (RefreshFrameRateDisplay != null)
                    RefreshFrameRateDisplay();
        }

        /// <summary>The play cursor's time in the film, minutes:seconds.hundredths.</summary>
        public string CurrentAnimationTime()
        {
            return TimeSpan.FromSeconds(CurrentFrameIndex / FrameRate).ToString(@"mm\:ss\.ff");
        }

        /// <summary>
        /// Stops a playback; otherwise starts one. The main play button plays the whole film or,
        /// as the settings say, the last frames before the end; the others play on from the play
        /// cursor, from the start when it is past the end.
        /// </summary>
        public void UserTogglePlay(PlayButton button)
        {
            if (IsPlaying)
            {
                StopPlayback();
                return;
            }
            int last = (int)LastAnimationFrameIndx;
            AnimationFrameCollection first = GetFramesAtIndex(0);
            if (last == 0 && (first == null || first.IsEmpty))
                return;
            int from = CurrentFrameIndex > last ? 0 : CurrentFrameIndex;
            if (button == PlayButton.Play)
            {
                PlayButtonAction action = theInterfaceSettings.GreenPlackBackButtonAction;
                from = action.PlackbackAction == PlayAction.PlayPreview && action.PreviewFrames > 0 ? Math.Max(0, last + 1 - action.PreviewFrames) : 0;
            }
            returnIndex = CurrentFrameIndex > last ? CurrentFrameIndex : -1;
            playFrom = from;
            playTo = last;
            loopPauseEnd = null;
            playBackMode = PlayBackMode.Playing;
            if (PlayBackStarted != null)
                PlayBackStarted();
            SetTimeBase(from);
            ShowPlaybackFrame(from);
        }

        /// <summary>Shows the frame due now; at the end it loops, pausing first as set, or stops.</summary>
        public void TimerLoopTick()
        {
            if (!IsPlaying)
                return;
            long now = Now();
            if (loopPauseEnd.HasValue)
            {
                if (now < loopPauseEnd.Value)
                    return;
                loopPauseEnd = null;
                SetTimeBase(playFrom);
                ShowPlaybackFrame(playFrom);
                return;
            }
            int index = timeBaseIndex + (int)((now - timeBase) * FrameRate / 1000.0);
            if (index > playTo)
            {
                if (!theInterfaceSettings.LoopPlayback)
                {
                    StopPlayback();
                    if (returnIndex >= 0)
                        UserGotoFrameIndex(returnIndex);
                }
                else if (theInterfaceSettings.PauseBeforeLoopSeconds > 0)
                {
                    loopPauseEnd = now + theInterfaceSettings.PauseBeforeLoopSeconds * 1000L;
                }
                else
                {
                    SetTimeBase(playFrom);
                    ShowPlaybackFrame(playFrom);
                }
                return;
            }
            if (index != CurrentFrameIndex)
                ShowPlaybackFrame(index);
        }

        public void StopPlayback()
        {
            if (!IsPlaying)
                return;
            playBackMode = PlayBackMode.Free;
            ActiveSounds.StopAllSounds();
            if (PlayBackStopped != null)
                PlayBackStopped();
        }

        public void UserStopAtFirstFrame()
        {
            StopPlayback();
            UserGotoFrameIndex(0);
        }

        public void UserStopAtLastFrame()
        {
            StopPlayback();
            UserGotoFrameIndex((int)LastAnimationFrameIndx);
        }

        public void UserStepForward()
        {
            StopPlayback();
            TimelineStepForward(false);
            RefreshFilmView();
        }

        public void UserStepBackwards()
        {
            StopPlayback();
            TimelineStepBackwards(false);
            RefreshFilmView();
        }

        public void UserGotoFrameIndex(int index)
        {
            GotoFrameAtIndx(index);
            RefreshFilmView();
        }

        public void RefreshFilmView()
        {
            if (RefreshPartialFilmView != null)
                RefreshPartialFilmView(RefreshFilmViewMode.FullRefresh);
        }

        /// <summary>The view's layers are laid out again at the new size.</summary>
        public void FilmViewSizeChanged(ZuGraphics.SizeF previousSize, ZuGraphics.SizeF newSize)
        {
            RefreshFilmView();
        }

        long Now()
        {
            return GetMillisecondTimeStamp != null ? GetMillisecondTimeStamp() : playClock.ElapsedMilliseconds;
        }

        void SetTimeBase(int index)
        {
            timeBaseIndex = index;
            timeBase = Now();
        }

        void ShowPlaybackFrame(int index)
        {
            GotoFrameAtIndx(index);
            if (theInterfaceSettings == null || !theInterfaceSettings.bMute)    // muted while narration is recorded
                ActiveSounds.PlayFromFrame(index);
            ScrollTimelineToPlayCursor();
            RefreshFilmView();
        }

        /// <summary>As the settings say, a play cursor leaving the timeline's window brings its frame to the window's left edge.</summary>
        void ScrollTimelineToPlayCursor()
        {
            if (theInterfaceSettings == null || !theInterfaceSettings.ScrollTimelineWhilePlaying || UpdateTimelineScroll == null ||
                GetTimeLineWindowScroll == null || GetTimeLineWindowSize == null)
                return;
            ZuGraphics.PointF scroll = GetTimeLineWindowScroll();
            float x = AnimationFrame.FrameLeftEdge(CurrentFrameIndex);
            if (x < scroll.X || x + AnimationFrame.FrameWidth > scroll.X + GetTimeLineWindowSize().Width)
                UpdateTimelineScroll(new ZuGraphics.PointF(x, scroll.Y), 0, true);
        }
    }
}
