using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using ZuGraphics;
using Bitmap = System.Drawing.Bitmap;
using Brush = System.Drawing.Brush;
using Brushes = System.Drawing.Brushes;
using Color = System.Drawing.Color;
using Graphics = System.Drawing.Graphics;
using Pen = System.Drawing.Pen;
using Pens = System.Drawing.Pens;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using SolidBrush = System.Drawing.SolidBrush;

namespace ZuiOSLib
{
    /// <summary>
    /// The timeline as the GUI sees it: it hands in presses, moves and lifts in canvas coordinates
    /// (scroll already added), asks for the picture, and is told through these callbacks when to
    /// redraw, resize, scroll, change the pointer, or refresh its clip buttons. The drawing and
    /// hit tests are 009's own (tracks, clips, fades, titles, sounds), drawn on a bitmap of the
    /// visible area.
    /// </summary>
    public partial class PrideNixProject
    {
        public delegate void UpdateTimelineScrollDelegate(PointF newScroll, double percentFromLeftEdge, bool allowNegative);
        public delegate void UpdateTimelineScrollXDelegate(double newScrollX, double percentFromLeftEdge, bool allowNegative);

        public Action RefreshTimeLine;
        public Action RefreshTimelineFunctionBtns;
        public Action TimelineScrollChanged;
        public Func<SizeF> GetTimeLineWindowSize;
        public Func<PointF> GetTimeLineWindowScroll;
        public Action<SizeF> UpdateTimeLineSize;
        public UpdateTimelineScrollDelegate UpdateTimelineScroll;
        public UpdateTimelineScrollXDelegate UpdateTimelineXScroll;
        public Action<ZuCursor> ChangeCursor;
        /// <summary>The film view's size; the clip transform panel scales offsets by it.</summary>
        public Func<SizeF> GetFilmViewWindowSize;

        /// <summary>One entry of the timeline's right-click menu.</summary>
        public class TimelineContentMenuItem
        {
            public string Name;
            public Action ActionOnClick;
            public ZuImage IconImage;
            public bool IsChecked;
            public bool IsSeperator;
            internal bool Enabled = true;
        }

        public class TimelinePopupMenuItemList
        {
            internal readonly List<TimelineContentMenuItem> Items = new List<TimelineContentMenuItem>();

            public TimelineContentMenuItem[] EnabledItems
            {
                get { return Items.Where(i => i.Enabled).ToArray(); }
            }

            internal void Add(string key, bool enabled, Action action, bool isChecked = false)
            {
                Items.Add(new TimelineContentMenuItem { Name = LocalizeTools.GetString(key), Enabled = enabled, ActionOnClick = action, IsChecked = isChecked });
            }

            internal void AddSeparator()
            {
                if (Items.Count > 0 && !Items[Items.Count - 1].IsSeperator)
                    Items.Add(new TimelineContentMenuItem { IsSeperator = true });
            }
        }

        // Frame width at the slider's zoomed-in end; each step of 1 halves it.
        const float MaxTimelineFrameWidth = 100;
        float linearTimelineScale = -1;
        TimelineMouseMoveAction timelineMouseAction = TimelineMouseMoveAction.None;
        bool scrubbingTimeline;
        int resizingAudioTrack = -1;
        Point timelineMousePos;
        double? fakeClipSpeed;

        #region Scale, size and scroll

        /// <summary>
        /// The zoom as the slider shows it: 0 is 100 px a frame, each 1 more halves the width.
        /// Until first set it follows the frame width in use.
        /// </summary>
        public float LinearGUITimelineScale
        {
            get
            {
                if (linearTimelineScale < 0)
                    linearTimelineScale = (float)Math.Max(0, Math.Log(MaxTimelineFrameWidth * (1 + 2 / 25f) / AnimationFrame.FrameWidth, 2));
                return linearTimelineScale;
            }
        }

        /// <summary>The zoom at which the whole film fits the given width (at least 1).</summary>
        public double GetTimelineSliderMaxValue(int width)
        {
            double frames = Math.Max(1, LastAnimationFrameIndx + 1);
            return Math.Max(1, Math.Log(MaxTimelineFrameWidth * (1 + 2 / 25f) * frames / Math.Max(1, width), 2));
        }

        /// <summary>
        /// Sets the zoom from the slider and keeps the current frame where it was in the window.
        /// </summary>
        public void SetScaleFromTimeLineSliderValue(float value, SizeF timelineSize, PointF scroll)
        {
            double oldX = AnimationFrame.FrameLeftEdge(CurrentFrameIndex) - scroll.X;
            linearTimelineScale = Math.Max(0, value);
            float w = MaxTimelineFrameWidth / (float)Math.Pow(2, linearTimelineScale);
            // Rounded down, so a film zoomed to fit does fit.
            TimeLineScale = (int)Math.Floor(w > AnimationFrame.TLSSwitch ? w : AnimationFrame.MaximumZoomFromMinFrameSize(w));
            if (UpdateTimeLineSize != null)
                UpdateTimeLineSize(CalcTimelineSize(timelineSize));
            if (UpdateTimelineXScroll != null && timelineSize.Width > 0)
                UpdateTimelineXScroll(AnimationFrame.FrameLeftEdge(CurrentFrameIndex), oldX / timelineSize.Width, true);
            if (TimelineScrollChanged != null)
                TimelineScrollChanged();
            TimelineChanged();
        }

        /// <summary>
        /// The canvas the tracks need: the film plus half a window to drop onto, and every track;
        /// never smaller than the window.
        /// </summary>
        public SizeF CalcTimelineSize(SizeF windowSize)
        {
            double width = AnimationFrame.FrameLeftEdge((int)LastAnimationFrameIndx + 1) + windowSize.Width / 2;
            double height = BottomOfSoundTrack(Math.Max(SoundTracks.Count - 1, 0)) + SoundTrackSpacing;
            return new SizeF(Math.Max(width, windowSize.Width), Math.Max(height, windowSize.Height));
        }

        #endregion

        #region Drawing

        /// <summary>
        /// Draws the visible part of the timeline. The context is already moved by the scroll, so
        /// the picture goes at visibleArea in canvas coordinates.
        /// </summary>
        public void DrawTheTimeline(ZuGraphicsContext context, RectangleF visibleArea, RectangleF bounds, double scrollX, double scrollY, bool snapshot)
        {
            int w = (int)Math.Ceiling(visibleArea.Width), h = (int)Math.Ceiling(visibleArea.Height);
            if (w <= 0 || h <= 0 || VideoTrackCount == 0)
                return;
            Rectangle vis = new Rectangle((int)visibleArea.X, (int)visibleArea.Y, w, h);
            using (Bitmap bmp = new Bitmap(w, h))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.TranslateTransform(-vis.X, -vis.Y);
                    g.Clear(Color.FromArgb(60, 60, 60));
                    DrawTimelineBackground(g, vis);
                    int first = Math.Max(0, FrameIndxFromPixelX(vis.Left)), last = FrameIndxFromPixelX(vis.Right);
                    DrawVideoTracks(first, last, null, null, g);
                    DrawClipFades(g, vis, timelineMousePos, timelineMouseAction, draggingFade);
                    if (draggingFade != null)
                    {
                        foreach (TimeLineObject o in new[] { draggingFade.FadeInObject, draggingFade.FadeOutObject })
                            if (o != null)
                                o.DrawFades(g, vis, timelineMousePos, timelineMouseAction, draggingFade);
                    }
                    if (fakeClipSpeed != null)
                        DrawClipSpeedPreview(g, fakeClipSpeed.Value);
                    foreach (ZuTitle title in Titles)
                        title.DrawTitleOnTimeline(g, vis, timelineMousePos, timelineMouseAction, draggingFade);
                    DrawSounds(g, vis);
                    DrawDraggedProjectSound(g, 0, 0);
                    float x = AnimationFrame.FrameLeftEdge(CurrentFrameIndex) + AnimationFrame.FrameWidth / 2;
                    if (!IsPlaying || theInterfaceSettings.DrawPlayCursorWhilstPlaying)
                        using (Pen p = new Pen(Color.Red, 2))
                            g.DrawLine(p, x, vis.Top, x, vis.Bottom);
                }
                context.DrawImage(bmp, visibleArea);
            }
        }

        /// <summary>Track rows (the active one lighter) and the frame ruler along the top.</summary>
        void DrawTimelineBackground(Graphics g, Rectangle vis)
        {
            for (int i = 0; i < VideoTrackCount; i++)
                using (Brush b = new SolidBrush(i == ActiveVideoTrackIndex ? Color.FromArgb(95, 95, 105) : Color.FromArgb(80, 80, 85)))
                    g.FillRectangle(b, vis.Left, TopOfVideoTrack(i), vis.Width, HeightOfVideoTrack(i) - 1);
            for (int i = 0; i < SoundTracks.Count; i++)
                using (Brush b = new SolidBrush(Color.FromArgb(70, 80, 70)))
                    g.FillRectangle(b, vis.Left, TopOfSoundTrack(i), vis.Width, HeightOfSoundTrack(i));

            g.FillRectangle(Brushes.Black, vis.Left, 0, vis.Width, TopBarHeight);
            // A labelled tick at least every 60 px, on a step of 1, 2 or 5 times a power of ten.
            int step = 1;
            while (step * AnimationFrame.FrameWidth < 60)
                step = step.ToString()[0] == '2' ? step / 2 * 5 : step * 2;
            using (System.Drawing.Font f = new System.Drawing.Font("Arial", 7f))
            {
                for (int i = Math.Max(0, FrameIndxFromPixelX(vis.Left)) / step * step; AnimationFrame.FrameLeftEdge(i) <= vis.Right; i += step)
                {
                    float x = AnimationFrame.FrameLeftEdge(i);
                    g.DrawLine(Pens.Gray, x, TopBarHeight - 8, x, TopBarHeight);
                    g.DrawString(i.ToString(), f, Brushes.White, x + 2, 2);
                }
            }
        }

        /// <summary>A dashed outline of the length each selected clip would take at this speed.</summary>
        void DrawClipSpeedPreview(Graphics g, double speed)
        {
            using (Pen p = new Pen(Color.Red, 2) { DashStyle = DashStyle.Dash })
            {
                foreach (ZuVideoClip clip in SelectedClips())
                {
                    int frames = (int)Math.Ceiling(clip.LengthInFrames * clip.SpeedAdjust / speed) + 1;
                    System.Drawing.RectangleF r = clip.AllFramesRect;
                    g.DrawRectangle(p, r.X, r.Y, AnimationFrame.FrameWidth * frames - 2, r.Height);
                }
            }
        }

        #endregion

        #region Pointer input

        static Point ToPoint(PointF p)
        {
            return new Point((int)p.X, (int)p.Y);
        }

        /// <summary>The video track row under a canvas point, or -1.</summary>
        int VideoTrackIndxAtPoint(Point p)
        {
            if (VideoTrackCount == 0 || p.Y < TopOfVideoTrack(0) || p.Y >= BottomOfVideoTrack(VideoTrackCount - 1))
                return -1;
            return VideoTrackIndxFromMouseY(p.Y);
        }

        /// <summary>The frame under a canvas point on a video track, or null.</summary>
        AnimationFrame FrameAtTimelinePoint(Point p)
        {
            int track = VideoTrackIndxAtPoint(p);
            if (track < 0 || p.X < 0)
                return null;
            return VideoTracks[track].GetFrameAtIndx(FrameIndxFromPixelX(p.X));
        }

        T TimelineObjectAt<T>(System.Collections.IEnumerable objects, Point p) where T : TimeLineObject
        {
            return objects.OfType<T>().LastOrDefault(o => o.DisplayRect.Contains(p));
        }

        /// <summary>
        /// Selects what is under the point: a title, a sound, or the clip of the frame pressed
        /// (going to that frame, with its frames marked). Anywhere else clears the selection.
        /// </summary>
        void SelectTimelineObjectAt(Point p, bool onRightClick, Keys modifiers)
        {
            AnimationFrame frame = FrameAtTimelinePoint(p);
            if (frame != null && !frame.IsVirtual)
            {
                DeSelectSounds();
                DeSelectTitles();
                SelectClip(frame, onRightClick, modifiers);
                ReselectFramesInSelectedClips();
                return;
            }
            TimeLineObject item = TimelineObjectAt<ZuTitle>(Titles, p);
            if (item == null)
                item = TimelineObjectAt<ZuSound>(ActiveSounds, p);
            if (item == null || modifiers == Keys.None)
                DeselectAll();
            if (item != null)
                item.Selected = true;
        }

        public void UserSinglePressOnTimeLine(PointF location, bool controlKey, bool shiftKey)
        {
            Point p = ToPoint(location);
            timelineMousePos = p;
            if (p.Y < TopBarHeight)
            {
                scrubbingTimeline = true;
                GotoFrameAtIndx(Math.Max(0, FrameIndxFromPixelX(p.X)));
            }
            else if ((resizingAudioTrack = MouseOverResizeAudioTrackRect(p.Y, (int)CalcTimelineSize(new SizeF(0, 0)).Height)) < 0)
            {
                timelineMouseAction = CheckForClipFadeChangeStarting(p);
                if (timelineMouseAction == TimelineMouseMoveAction.None)
                    SelectTimelineObjectAt(p, false, controlKey ? Keys.Control : shiftKey ? Keys.Shift : Keys.None);
            }
            TimelineChanged();
        }

        public void UserMoveOverTimeLine(PointF location)
        {
            Point p = ToPoint(location);
            timelineMousePos = p;
            bool overGrab = false;
            if (scrubbingTimeline)
                GotoFrameAtIndx(Math.Max(0, FrameIndxFromPixelX(p.X)));
            else if (resizingAudioTrack >= 0)
                SetAudioTrackHeight(resizingAudioTrack, p.Y - (int)TopOfSoundTrack(resizingAudioTrack));
            else if (timelineMouseAction == TimelineMouseMoveAction.VideoFadeInChanging)
                UpdateClipFadeIn(p.X);
            else if (timelineMouseAction == TimelineMouseMoveAction.VideoFadeOutChanging)
                UpdateClipsFadeOut(p.X);
            else
            {
                ResetFadeHoverEffects();
                CheckCursorOverClipFade(out overGrab, p);
            }
            if (ChangeCursor != null)
                ChangeCursor(overGrab || timelineMouseAction != TimelineMouseMoveAction.None ? ZuCursor.SizeWE : ZuCursor.Arrow);
            if (RefreshTimeLine != null)
                RefreshTimeLine();
        }

        public void UserLiftOffTimeline(PointF location)
        {
            timelineMousePos = ToPoint(location);
            if (timelineMouseAction == TimelineMouseMoveAction.VideoFadeInChanging)
                StopChangingClipFadeIn();
            else if (timelineMouseAction == TimelineMouseMoveAction.VideoFadeOutChanging)
                StopChangingClipFadeOut();
            timelineMouseAction = TimelineMouseMoveAction.None;
            scrubbingTimeline = false;
            resizingAudioTrack = -1;
            TimelineChanged();
        }

        /// <summary>
        /// Selects what was pressed and lists what can be done to it: clip edits and dialogs, its
        /// fades, and the transparency of the track under the pointer.
        /// </summary>
        public TimelinePopupMenuItemList UserContextPressOnTimeLine(PointF location)
        {
            Point p = ToPoint(location);
            SelectTimelineObjectAt(p, true, Keys.None);
            TimelineChanged();
            TimelinePopupMenuItemList menu = new TimelinePopupMenuItemList();
            bool clips = AreAnyClipsSelected();
            if (AreAnyTimelineObjectsSelected())
            {
                menu.Add("_Split", EnableSplitTimelineObjectButton(), UserSplitTimelineObject);
                menu.Add("_Delete", true, UserDeleteSelectedTimelineObject);
            }
            if (clips)
            {
                ZuVideoClip clip = SelectedClips()[0];
                menu.Add("_Join_Clips", CanSelectedClipsBeJoined(), UserJoinSelectedClips);
                menu.Add("_Reverse_Clip", true, UserReverseSelectedClips);
                menu.AddSeparator();
                menu.Add("_Change_Clip_Speed", true, UserOpenChangeClipSpeedDialog);
                menu.Add("_Change_Clip_Transparency", OpenChangeClipTransparencyDialog != null, () => OpenChangeClipTransparencyDialog());
                menu.Add("_Change_Clip_Transforms", OpenChangeClipTransformsDialog != null, () => OpenChangeClipTransformsDialog());
                menu.Add("_Trim_Clip", OpenTrimClip != null && GetActiveClipVideoSourceFile() != null, () => OpenTrimClip());
                menu.Add("_Hold_Frame", OpenHoldFrameDialog != null, () => OpenHoldFrameDialog(location));
                menu.Add("_Fade_In", true, () => ToggleClipFade(clip.ClipID, true), clip.FadeIn);
                menu.Add("_Fade_Out", true, () => ToggleClipFade(clip.ClipID, false), clip.FadeOut);
            }
            int track = VideoTrackIndxAtPoint(p);
            if (track >= 0)
            {
                Guid trackID = VideoTrackIDFromIndx(track);
                menu.AddSeparator();
                menu.Add("_Change_Track_Transparency", OpenChangeVideoTrackTransDialog != null, () => OpenChangeVideoTrackTransDialog(trackID));
            }
            AddSoundTrackMenuItems(menu, p);
            return menu;
        }

        #endregion

        #region Selection state

        public bool AreAnyClipsSelected()
        {
            return ClipsSelected > 0;
        }

        public bool AreAnyTimelineObjectsSelected()
        {
            return AreAnyClipsSelected() || Titles.OfType<ZuTitle>().Any(t => t.Selected) || ActiveSounds.OfType<ZuSound>().Any(s => s.Selected);
        }

        public bool CanSelectedClipsBeJoined()
        {
            return MultipleClipsSelectedConsecutively;
        }

        /// <summary>
        /// A split needs the current frame inside a selected clip (not on its first frame), or
        /// inside a selected title or sound.
        /// </summary>
        public bool EnableSplitTimelineObjectButton()
        {
            AnimationFrameCollection frames = CurrentPlaybackFrames;
            if (frames == null)
                return false;
            foreach (ZuVideoClip clip in ClipsFromFrameCollection(frames))
                if (clip.Selected && !clip.IsEmpty && VideoTracks.GetTrack(clip.VideoTrackID).CheckClipSplittingAllowed(frames[VideoTrackIndxFromID(clip.VideoTrackID)]))
                    return true;
            return SelectedTitlesAndSoundsToSplit().Count > 0;
        }

        List<TimeLineObject> SelectedTitlesAndSoundsToSplit()
        {
            int indx = CurrentFrameIndex;
            return Titles.OfType<TimeLineObject>().Concat(ActiveSounds.OfType<TimeLineObject>())
                .Where(o => o.Selected && indx > o.StartFrame && AnimationFrame.FrameLeftEdge(indx) < o.DisplayRect.Right).ToList();
        }

        /// <summary>Tells the GUI that the timeline, what its buttons allow, and the frame shown have changed.</summary>
        void TimelineChanged()
        {
            RefreshFilmView();
            if (RefreshTimelineFunctionBtns != null)
                RefreshTimelineFunctionBtns();
            if (RefreshTimeLine != null)
                RefreshTimeLine();
        }

        #endregion

        #region Fades dragged from the fade button

        /// <summary>
        /// Shows where a fade dropped here would go: between the clip under the pointer and its
        /// neighbour on the side nearer the pointer.
        /// </summary>
        public void UserDragFadeOverTimeline(PointF location)
        {
            Point p = ToPoint(location);
            timelineMousePos = p;
            int track = VideoTrackIndxAtPoint(p);
            if (track < 0 || p.X < 0 || !DragFadeObjectOverClips(FrameIndxFromPixelX(p.X), VideoTrackIDFromIndx(track)))
                draggingFade = null;
            if (RefreshTimeLine != null)
                RefreshTimeLine();
        }

        public void UserDropFadeOntoTimeline(PointF location)
        {
            UserDragFadeOverTimeline(location);
            if (draggingFade != null)
            {
                SaveStateForUndo(UndoActionType.EditClips, LocalizeTools.GetString("_Add_Fade"), null);
                DropFadeOnClips(draggingFade);
                draggingFade = null;
            }
            TimelineChanged();
        }

        void ToggleClipFade(Guid clipID, bool fadeIn)
        {
            SaveStateForUndo(UndoActionType.EditClips, LocalizeTools.GetString(fadeIn ? "urChangeClipFadeIn" : "urChangeClipFadeOut"), null);
            ZuVideoClip clip = FindClip(clipID);
            if (fadeIn)
                clip.FadeIn = !clip.FadeIn;
            else
                clip.FadeOut = !clip.FadeOut;
            TimelineChanged();
        }

        #endregion
    }
}
