using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Linq;
using ZuGraphics;
using Graphics = System.Drawing.Graphics;
using Rectangle = System.Drawing.Rectangle;

namespace ZuiOSLib
{
    /// <summary>
    /// Edits of the selected clips or of the clip under the current frame: split, delete, join,
    /// reverse, speed, transparency, transforms with key frames, crop, trim and hold frame.
    /// Each saves its undo state first through 009's undo mechanism. The
    /// Open…Dialog callbacks ask the GUI for the dialog that makes such an edit.
    /// </summary>
    public partial class PrideNixProject
    {
        public Action<double> OpenChangeClipSpeedDialog;
        public Action OpenChangeClipTransformsDialog;
        public Action OpenChangeClipTransparencyDialog;
        public Action<Guid> OpenChangeVideoTrackTransDialog;
        public Action OpenTrimClip;
        public Action<PointF> OpenHoldFrameDialog;

        string lastContinuousEdit;

        List<ZuVideoClip> SelectedClips()
        {
            return GetSelectedClips().Cast<ZuVideoClip>().ToList();
        }

        ZuVideoClip FindClip(Guid clipID)
        {
            foreach (ZuVideoTrack vt in VideoTracks)
            {
                ZuVideoClip clip = vt.ClipFromID(clipID);
                if (clip != null)
                    return clip;
            }
            return null;
        }

        /// <summary>The clip of the current frame on the active track, if it has pictures.</summary>
        ZuVideoClip ActiveClip()
        {
            AnimationFrame frame = ActivePlaybackFrame;
            if (frame == null || frame.IsEmpty || frame.IsVirtual)
                return null;
            return ClipFromFrame(frame);
        }

        /// <summary>
        /// A slider sends every value it passes: only its first change to the same clips makes an
        /// undo step, while nothing else has been done in between.
        /// </summary>
        void SaveContinuousEditForUndo(string key, IEnumerable<ZuVideoClip> clips)
        {
            string text = LocalizeTools.GetString(key);
            string edit = key + string.Join(",", clips.Select(c => c.ClipID));
            if (edit == lastContinuousEdit && UndoActions.Count > 0 && UndoActions[0].description == text && RedoActions.Count == 0)
                return;
            SaveStateForUndo(UndoActionType.EditClips, text, null);
            lastContinuousEdit = edit;
        }

        #region Split, delete, join, reverse

        /// <summary>
        /// Splits every selected clip, title and sound under the current frame there, as one
        /// undo step.
        /// </summary>
        public void UserSplitTimelineObject()
        {
            AnimationFrameCollection frames = CurrentPlaybackFrames;
            if (frames == null)
                return;
            int indx = CurrentFrameIndex;
            List<AnimationFrame> clipFrames = ClipsFromFrameCollection(frames)
                .Where(c => c.Selected && !c.IsEmpty)
                .Select(c => frames[VideoTrackIndxFromID(c.VideoTrackID)])
                .Where(f => VideoTracks.GetTrack(f.VideoTrackID).CheckClipSplittingAllowed(f)).ToList();
            List<TimeLineObject> others = SelectedTitlesAndSoundsToSplit();
            if (clipFrames.Count == 0 && others.Count == 0)
                return;

            string text = LocalizeTools.GetString("_Split");
            SuspendUndoStateSaving();
            if (clipFrames.Count > 0)
                SaveStateForUndo(UndoActionType.EditFrames | UndoActionType.EditClips, text, null);
            if (others.OfType<ZuTitle>().Any())
                SaveStateForUndo(UndoActionType.EditTitles, text, null);
            if (others.OfType<ZuSound>().Any())
                SaveStateForUndo(UndoActionType.EditSounds, text, null);
            foreach (AnimationFrame frame in clipFrames)
                VideoTracks.GetTrack(frame.VideoTrackID).SplitClip(frame);
            foreach (TimeLineObject o in others)
            {
                if (o is ZuTitle)
                    SplitTitle((ZuTitle)o, indx);
                else
                    SplitSound((ZuSound)o, indx);
            }
            ResumeUndoStateSaving(text);
            UpdateAnimationLength();
            TimelineChanged();
        }

        /// <summary>
        /// Deletes the selected clips (later ones move up), titles and sounds; with nothing
        /// selected, the current frame.
        /// </summary>
        public void UserDeleteSelectedTimelineObject()
        {
            bool any = AreAnyTimelineObjectsSelected();
            if (AreAnyClipsSelected())
                DeleteSelectedClips(true, false, true);

            List<ZuTitle> titles = Titles.OfType<ZuTitle>().Where(t => t.Selected).ToList();
            List<ZuSound> sounds = ActiveSounds.OfType<ZuSound>().Where(s => s.Selected).ToList();
            if (titles.Count > 0 || sounds.Count > 0)
            {
                string text = LocalizeTools.GetString("_Delete");
                SuspendUndoStateSaving();
                if (titles.Count > 0)
                    SaveStateForUndo(UndoActionType.EditTitles, text, null);
                if (sounds.Count > 0)
                    SaveStateForUndo(UndoActionType.EditSounds, text, null);
                foreach (ZuTitle title in titles)
                    Titles.RemoveAndDispose(title, false);
                foreach (ZuSound snd in sounds)
                    RemoveActiveSound(snd);
                ResumeUndoStateSaving(text);
            }
            if (!any && ActivePlaybackFrame != null && !ActivePlaybackFrame.IsEmpty && !ActivePlaybackFrame.IsVirtual)
                DeleteCurrentFrame();
            UpdateAnimationLength();
            TimelineChanged();
        }

        /// <summary>Joins consecutive selected clips into the first, keeping the clips' settings for undo.</summary>
        public void UserJoinSelectedClips()
        {
            if (!CanSelectedClipsBeJoined())
                return;
            string text = LocalizeTools.GetString("_Join_Clips");
            SuspendUndoStateSaving();
            SaveStateForUndo(UndoActionType.EditClips, text, null);
            JoinSelectedClips(text);
            ResumeUndoStateSaving(text);
            TimelineChanged();
        }

        public void UserReverseSelectedClips()
        {
            if (!AreAnyClipsSelected())
                return;
            ReverseSelectedClips();
            RebuildAllFrameIndexesAndClips();
            TimelineChanged();
        }

        #endregion

        #region Speed and transparency

        public void UserOpenChangeClipSpeedDialog()
        {
            List<ZuVideoClip> clips = SelectedClips();
            if (clips.Count > 0 && OpenChangeClipSpeedDialog != null)
                OpenChangeClipSpeedDialog(clips[0].SpeedAdjust);
        }

        /// <summary>While the speed slider is dragged: the timeline shows the length it would give.</summary>
        public void UserFakeChangeSpeedOfSelectedClips(double speed)
        {
            fakeClipSpeed = speed;
            if (RefreshTimeLine != null)
                RefreshTimeLine();
        }

        /// <summary>
        /// Plays the selected clips at this speed (2 is twice as fast), by hiding or repeating
        /// frames of the clip as it was first made.
        /// </summary>
        public void UserChangeSpeedOfSelectedClips(float speed)
        {
            fakeClipSpeed = null;
            List<ZuVideoClip> clips = SelectedClips();
            if (clips.Count > 0)
            {
                SaveStateForUndo(UndoActionType.EditFrames | UndoActionType.EditClips, LocalizeTools.GetString("_Change_Clip_Speed"), null);
                SuspendUpdateAnimationLength();
                foreach (ZuVideoClip clip in clips)
                    VideoTracks.GetTrack(clip.VideoTrackID).ChangeSpeedOfClip(clip, speed);
                ResumeUpdateAnimationLength(true);
            }
            TimelineChanged();
        }

        public double GetTransparencyOfSelectedClips()
        {
            List<ZuVideoClip> clips = SelectedClips();
            return clips.Count > 0 ? clips[0].Transparency : 1.0;
        }

        /// <summary>1 is opaque, 0 invisible; it multiplies the clip's fades and its track's transparency.</summary>
        public void SetTransparencyOfSelectedClips(double transparency)
        {
            List<ZuVideoClip> clips = SelectedClips();
            if (clips.Count == 0)
                return;
            SaveContinuousEditForUndo("_Change_Clip_Transparency", clips);
            foreach (ZuVideoClip clip in clips)
                clip.Transparency = (float)transparency;
            TimelineChanged();
        }

        public void SetVideoTrackTransparency(Guid VideoTrackID, double trans)
        {
            SetVideoTrackTransparency(VideoTrackID, (float)trans);
        }

        #endregion

        #region Transforms, key frames, crops

        int ActiveClipOffset(ZuVideoClip clip)
        {
            return CurrentFrameIndex - clip.StartFrame;
        }

        /// <summary>The active clip's placement at the current frame; null with no active clip.</summary>
        public ZuMatrixData GetActiveClipTransforms()
        {
            ZuVideoClip clip = ActiveClip();
            return clip == null ? null : clip.TransformAt(ActiveClipOffset(clip));
        }

        /// <summary>
        /// Sets the active clip's placement: its one transform, or once it has key frames, the key
        /// frame at the current frame.
        /// </summary>
        public void SetActiveClipTransforms(ZuMatrixData transform)
        {
            ZuVideoClip clip = ActiveClip();
            if (clip == null)
                return;
            SaveContinuousEditForUndo("_Change_Clip_Transforms", new[] { clip });
            if (clip.KeyFrames.Count > 0)
                clip.KeyFrames[ActiveClipOffset(clip)] = transform;
            else
                clip.Transform = transform;
            TimelineChanged();
        }

        public void SetKeyFrame(ZuMatrixData transform)
        {
            ZuVideoClip clip = ActiveClip();
            if (clip == null)
                return;
            SaveStateForUndo(UndoActionType.EditClips, LocalizeTools.GetString("_Add_Key_Frame"), null);
            clip.KeyFrames[ActiveClipOffset(clip)] = transform;
            TimelineChanged();
        }

        public void RemoveKeyFrame()
        {
            ZuVideoClip clip = ActiveClip();
            if (clip == null || !clip.KeyFrames.ContainsKey(ActiveClipOffset(clip)))
                return;
            SaveStateForUndo(UndoActionType.EditClips, LocalizeTools.GetString("_Delete_Key_Frame"), null);
            clip.KeyFrames.Remove(ActiveClipOffset(clip));
            TimelineChanged();
        }

        public void GoToNextKeyFrame()
        {
            GoToKeyFrame(true);
        }

        public void GoToPreviousKeyFrame()
        {
            GoToKeyFrame(false);
        }

        void GoToKeyFrame(bool next)
        {
            ZuVideoClip clip = ActiveClip();
            if (clip == null)
                return;
            int offset = ActiveClipOffset(clip);
            IEnumerable<int> keys = next ? clip.KeyFrames.Keys.Where(k => k > offset) : clip.KeyFrames.Keys.Where(k => k < offset).Reverse();
            if (keys.Any())
            {
                GotoFrameAtIndx(clip.StartFrame + keys.First(), clip.VideoTrackID);
                TimelineChanged();
            }
        }

        /// <summary>The part of the active clip's picture shown, as fractions of the frame.</summary>
        public RectangleF GetActiveClipCrops()
        {
            ZuVideoClip clip = ActiveClip();
            return clip == null ? new RectangleF(0, 0, 1, 1) : (RectangleF)clip.Crops;
        }

        public void SetActiveClipCrops(RectangleF crops)
        {
            ZuVideoClip clip = ActiveClip();
            if (clip == null)
                return;
            SaveContinuousEditForUndo("_Change_Clip_Crops", new[] { clip });
            clip.Crops = crops;
            TimelineChanged();
        }

        /// <summary>
        /// Draws a frame as its clip places it: cropped, then moved, scaled (a negative scale
        /// flips), and turned about the frame's centre. Offsets are in a 1280x720 frame.
        /// </summary>
        internal void DrawClipFrame(AnimationFrame frame, Graphics g, Rectangle destRect, Rectangle sourceRect, AnimationFrame.FrameImageType imageType, float trans)
        {
            ZuVideoClip clip = VideoTracks.GetTrack(frame.VideoTrackID).ClipFromFrame(frame);
            ZuMatrixData m = clip == null ? null : clip.TransformAt(frame.Index - clip.StartFrame);
            if (m == null || (m.X == 0 && m.Y == 0 && m.XScale == 1 && m.YScale == 1 && m.Rotate == 0 && clip.Crops == new System.Drawing.RectangleF(0, 0, 1, 1)))
            {
                frame.DrawFrameBitmap(g, destRect, sourceRect, imageType, trans);
                return;
            }
            GraphicsState state = g.Save();
            float cx = destRect.X + destRect.Width / 2f, cy = destRect.Y + destRect.Height / 2f;
            g.TranslateTransform(cx, cy);
            g.MultiplyTransform(m.ToMatrix(destRect.Width / 1280d, destRect.Height / 720d, ZuMatrixData.ComboOrder.TransRotZoom));
            g.TranslateTransform(-cx, -cy);
            System.Drawing.RectangleF c = clip.Crops;
            g.SetClip(new System.Drawing.RectangleF(destRect.X + c.X * destRect.Width, destRect.Y + c.Y * destRect.Height, c.Width * destRect.Width, c.Height * destRect.Height), CombineMode.Intersect);
            frame.DrawFrameBitmap(g, destRect, sourceRect, imageType, trans);
            g.Restore(state);
        }

        #endregion

        #region Trim

        public Guid GetActiveVideoClipID()
        {
            ZuVideoClip clip = ActiveClip();
            return clip == null ? Guid.Empty : clip.ClipID;
        }

        /// <summary>The video file the active clip was made from; null for other clips.</summary>
        public string GetActiveClipVideoSourceFile()
        {
            ZuVideoClip clip = ActiveClip();
            return clip == null ? null : clip.VideoSourceFile;
        }

        public void GetActiveClipTrims(out double? trimStart, out double? trimEnd)
        {
            ZuVideoClip clip = ActiveClip();
            trimStart = clip == null ? null : clip.VideoTrimStart;
            trimEnd = clip == null ? null : clip.VideoTrimEnd;
        }

        /// <summary>
        /// Makes the clip's frames again from its video file, from trimStart to trimEnd seconds
        /// (null: the start or the end of the video), at the project's frame rate.
        /// </summary>
        public void UpdateClipVideoTrims(Guid clipID, double? trimStart, double? trimEnd)
        {
            ZuVideoClip clip = FindClip(clipID);
            if (clip == null || clip.VideoSourceFile == null)
                return;
            string dir = Path.Combine(Path.GetTempPath(), "zutrim-" + Guid.NewGuid());
            Directory.CreateDirectory(dir);
            try
            {
                string args = "-nostdin -i \"" + clip.VideoSourceFile + "\""
                    + (trimStart != null ? " -ss " + trimStart.Value.ToString(CultureInfo.InvariantCulture) : "")
                    + (trimEnd != null ? " -to " + trimEnd.Value.ToString(CultureInfo.InvariantCulture) : "")
                    + " -r " + mFrameRate.ToString(CultureInfo.InvariantCulture) + " \"" + Path.Combine(dir, "%06d.png") + "\"";
                // ffmpeg.exe (or its launcher) ships in the program's folder.
                new ffmpegWrapper { PathToFFMPEG = AppDomain.CurrentDomain.BaseDirectory }.RunOnBWThread(args, null);
                string[] files = Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal).ToArray();
                if (files.Length == 0)
                    return;

                SaveStateForUndo(UndoActionType.EditFrames | UndoActionType.EditClips, LocalizeTools.GetString("_Trim_Clip"), null);
                SuspendUpdateAnimationLength();
                ZuVideoTrack vt = VideoTracks.GetTrack(clip.VideoTrackID);
                List<AnimationFrame> oldFrames = GetFramesFromClip(clip);
                AnimationFrame anchor = GetPreviousFrame(oldFrames[0]);
                foreach (string file in files)
                    anchor = vt.ImportNewFrame(file, clipID, anchor, false);
                foreach (AnimationFrame frame in oldFrames)
                    vt.RemoveFrame(frame, true);
                vt.RebuildFrameIndexesAndClips();
                clip = FindClip(clipID);
                clip.VideoTrimStart = trimStart;
                clip.VideoTrimEnd = trimEnd;
                ResumeUpdateAnimationLength(true);
                TimelineChanged();
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        #endregion

        #region Hold frame

        /// <summary>Shows the frame at this timeline point for numFrames frames in all.</summary>
        public void UserHoldFrame(PointF location, int numFrames)
        {
            AnimationFrame frame = FrameAtTimelinePoint(ToPoint(location));
            if (frame == null || frame.IsEmpty || frame.IsVirtual)
                return;
            SaveStateForUndo(UndoActionType.EditFrames, LocalizeTools.GetString("_Hold_Frame"), null);
            DeselectFrames();
            frame.Selected = true;
            HoldSelectedFrames(numFrames);
            TimelineChanged();
        }

        #endregion
    }
}
