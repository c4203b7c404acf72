/*
 * Runs the chroma-key tab's jobs. When there is an active frame they work on that frame's chroma
 * engine; when there is no frame and the live image is drawn, they work on the live image's keys.
 * It also repeats the last edit over the active frame's clip. Frame edits go through EditChroma,
 * which saves undo, keys the image again, rebuilds the preview and thumbnail, and records the edit
 * as the last whole-clip action. ChromaEdited then raises the callbacks and refreshes the film
 * view. ApplyLastWholeClipActionToCurrentClip works only while the active frame is still the one
 * last recorded. It copies the edit to the clip's other frames on a BackgroundWorker, and those
 * frames stay in lockedFrames until it completes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading.Tasks;
using IxbeRix;

namespace ZuiOSLib
{
    /// <summary>
    /// The chroma-key tab's jobs on the active frame's chroma engine, or on the live image's keys
    /// when there is no frame and the live image shows; and repeating the last edit over the
    /// active frame's clip.
    /// </summary>
    public partial class PrideNixProject
    {
        /// <summary>
        /// What the chroma tab shows. Convert is for clips that play from their video file, which
        /// this core never makes (imported video becomes frames).
        /// </summary>
        public enum ChromaKeyDisplayMode { Controls, Busy, Convert, WaitingForNewColour }

        public Action ChromaKeysChanged;
        public Action<int> ChromaKeysChangedForFrameWithID;
        public Action SomeFramesHaveBeenLockedForAccess;

        bool waitingForChromaKeyColour, autoChromaBusy;

        public ChromaKeyDisplayMode CurrentChromaKeyDisplayMode
        {
            // Busy wins over WaitingForNewColour, so the tab shows Busy while auto chroma runs
            // even if a colour pick is also pending.
            get { return autoChromaBusy ? ChromaKeyDisplayMode.Busy : waitingForChromaKeyColour ? ChromaKeyDisplayMode.WaitingForNewColour : ChromaKeyDisplayMode.Controls; }
        }

        public bool EnableAutoChromaButton
        {
            get
            {
                AnimationFrame frame = ActivePlaybackFrame;
                // With no active frame, auto chroma is offered only while the live image is drawn.
                // With a frame, that frame needs a captured image and must not be locked for image
                // access.
                return !IsPlaying && !autoChromaBusy && (frame == null ? DrawLiveImage : frame.HasCapturedImage && !frame.LockedImageAccess);
            }
        }

        /// <summary>Null when there is neither a frame nor a live image to key.</summary>
        public global::ZuGraphics.ChromaKey[] GetActiveChromaKeys()
        {
            AnimationFrame frame = ActivePlaybackFrame;
            // The frame's keys win: the live image's keys are returned only when there is no
            // active frame.
            if (frame != null)
                return frame.ChromaKeys.ConvertAll(k => (global::ZuGraphics.ChromaKey)k).ToArray();
            if (DrawLiveImage)
                return Array.ConvertAll(ZuLiveImage.Instance.ChromaKeysList, k => (global::ZuGraphics.ChromaKey)k);
            return null;
        }

        /// <summary>The frame's edge colour becomes its one key, worked out off the GUI's thread.</summary>
        public Task UserAutoChromaCurrentFrameAsync(bool smooth)
        {
            AnimationFrame frame = ActivePlaybackFrame;
            // With no frame there is nothing to undo. The live image is set up for chroma if it is
            // shown, and the tab is told either way; the returned task is already complete.
            if (frame == null)
            {
                if (DrawLiveImage)
                    ZuLiveImage.Instance.SetupChroma();
                ChromaEdited(null);
                return Task.FromResult(0);
            }
            // A second call while the first is still running returns at once, raising nothing.
            if (!frame.HasCapturedImage || autoChromaBusy)
                return Task.FromResult(0);
            // The undo state is saved before the busy flag is set, so it holds the keys from
            // before the auto key.
            SaveStateForUndo(UndoActionType.CapturedImage, LocalizeTools.GetString("Chroma_Key"), null);
            autoChromaBusy = true;
            if (ChromaKeysChanged != null)
                ChromaKeysChanged();
            // The continuation runs whether AutoChroma finished or threw, so the busy flag is
            // always cleared and the tab always refreshes.
            return Task.Run(() => frame.AutoChroma(smooth)).ContinueWith(t =>
            {
                autoChromaBusy = false;
                // t.Exception is an AggregateException; only its InnerException is logged.
                if (t.Exception != null)
                    ErrorLogging.ErrorLog.LogError(t.Exception.InnerException);
                ChromaEdited(frame);
            });
        }

        /// <summary>The next tap on the film view gives the colour of a new key.</summary>
        public void UserStartWaitingForChromaKeyColourSelection()
        {
            // The flag switches the tab to WaitingForNewColour until PickChromaKeyColour clears
            // it.
            waitingForChromaKeyColour = true;
            if (ChromaKeysChanged != null)
                ChromaKeysChanged();
        }

        /// <summary>The colour under the tap in the unkeyed image is keyed out.</summary>
        void PickChromaKeyColour(Point p)
        {
            // The flag is cleared first, so a tap outside the image, or with no image at all,
            // still ends the wait.
            waitingForChromaKeyColour = false;
            AnimationFrame frame = ActivePlaybackFrame;
            // A frame is sampled from its unkeyed original image and the live image from a fresh
            // capture. A frame without a captured image gives null, so only the tab refresh
            // happens.
            Image img = frame != null && frame.HasCapturedImage ? GetChromaLayer(frame, true).GetOrginalImage() : frame == null && DrawLiveImage ? ZuLiveImage.Instance.CaptureImage() : null;
            // p is in image pixels: in a 640x480 image, (640, 10) is outside and adds no key.
            if (img != null && p.X >= 0 && p.Y >= 0 && p.X < img.Width && p.Y < img.Height)
            {
                // Alpha is forced to 255, so the key colour is opaque whatever the sampled pixel's
                // alpha is.
                Color col = Color.FromArgb(255, ((Bitmap)img).GetPixel(p.X, p.Y));
                if (frame != null)
                    EditChroma(frame, e => e.AddKey(col));
                else
                    ZuLiveImage.Instance.AddKey(col);
            }
            // The sampled image is disposed once its one pixel has been read.
            if (img != null)
                img.Dispose();
            ChromaEdited(frame);
        }

        /// <summary>
        /// For a frame the change goes through EditChroma, with undo and re-keying. For the live
        /// image every key with that ID simply gets the new colour and preserve flag.
        /// </summary>
        public void UserUpdateActiveFrameChromaKey(Guid keyID, global::ZuGraphics.ZuColor colour, bool preserve)
        {
            AnimationFrame frame = ActivePlaybackFrame;
            if (frame != null)
                EditChroma(frame, e => e.UpdateKey(keyID, colour, preserve));
            else
                foreach (ChromaKey key in ZuLiveImage.Instance.ChromaKeysList)
                    if (key.ID == keyID)
                    {
                        key.KeyColour = colour;
                        key.Preserve = preserve;
                    }
            ChromaEdited(frame);
        }

        /// <summary>While the tolerance slider is dragged: the frame's small fast preview is keyed again.</summary>
        public void UserUpdateActiveFrameChromaKey(Guid keyID, int tolerance)
        {
            AnimationFrame frame = ActivePlaybackFrame;
            // This overload saves no undo state; InitActiveFrameFastChromaMode saved one when the
            // drag began.
            ChromaKey[] keys = frame != null ? frame.ChromaKeys.ToArray() : ZuLiveImage.Instance.ChromaKeysList;
            foreach (ChromaKey key in keys)
                if (key.ID == keyID)
                    key.Tolerance = tolerance;
            // Outside fast mode the new tolerance is only stored on the key and the image is not
            // keyed again here.
            if (frame != null && frame.InFastChromaMode)
                GetChromaLayer(frame, true).ApplyChroma();
            // Only the partial-refresh callback is used here; ChromaKeysChanged is not raised
            // while dragging.
            if (RefreshPartialFilmView != null)
                RefreshPartialFilmView(RefreshFilmViewMode.FullRefresh);
        }

        public void InitActiveFrameFastChromaMode()
        {
            AnimationFrame frame = ActivePlaybackFrame;
            if (frame == null || !frame.HasCapturedImage)
                return;
            // One undo state covers the whole drag, taken before the fast preview starts.
            SaveStateForUndo(UndoActionType.CapturedImage, LocalizeTools.GetString("Chroma_Key"), null);
            GetChromaLayer(frame, true).InitFastPreviewMode();
        }

        /// <summary>The whole image is keyed at the tolerance the drag ended on.</summary>
        public void EndActiveFrameFastChromaMode()
        {
            AnimationFrame frame = ActivePlaybackFrame;
            // Disposing the fast preview inside EditChroma makes ApplyChroma key the full image.
            // EditChroma also saves an undo state and records the whole-clip action.
            if (frame != null && frame.InFastChromaMode)
                EditChroma(frame, e => e.DisposeFastPreview());
            ChromaEdited(frame);
        }

        public void UserRemoveActiveFrameChromaKey(Guid keyID)
        {
            AnimationFrame frame = ActivePlaybackFrame;
            // Every key with that ID is removed from the frame; the live image's matching keys are
            // removed one by one.
            if (frame != null)
                EditChroma(frame, e => e.ChromaKeys.RemoveAll(k => k.ID == keyID));
            else
                foreach (ChromaKey key in ZuLiveImage.Instance.ChromaKeysList)
                    if (key.ID == keyID)
                        ZuLiveImage.Instance.RemoveKey(key);
            ChromaEdited(frame);
        }

        /// <summary>Every clip of this core is frames already, so the tab is only shown again.</summary>
        public void UserConvertCurrentDervivedClipToFrames()
        {
            ChromaEdited(ActivePlaybackFrame);
        }

        /// <summary>
        /// The order matters: undo is saved before the edit, and the image is keyed before the
        /// engine stops. The preview and thumbnail are rebuilt from the result. The frame then
        /// becomes lastWholeClipFrame, which ApplyLastWholeClipActionToCurrentClip requires.
        /// </summary>
        void EditChroma(AnimationFrame frame, Action<ChromaEngine> edit)
        {
            SaveStateForUndo(UndoActionType.CapturedImage, LocalizeTools.GetString("Chroma_Key"), null);
            ChromaEngine engine = GetChromaLayer(frame, true);
            edit(engine);
            engine.ApplyChroma();
            frame.StopChromaEngine();
            frame.RecreateCapturePreviewImage(PreviewFrameSize);
            frame.LoadThumbnailImage(true);
            SetLastWholeClipAction(WholeClipActionDisplayMode.Effects, frame);
        }

        /// <summary>
        /// The general callback always fires. The per-frame callback needs a frame, and the film
        /// view is then refreshed.
        /// </summary>
        void ChromaEdited(AnimationFrame frame)
        {
            if (ChromaKeysChanged != null)
                ChromaKeysChanged();
            if (frame != null && ChromaKeysChangedForFrameWithID != null)
                ChromaKeysChangedForFrameWithID(frame.FrameID);
            RefreshFilmView();
        }

        /// <summary>
        /// Background images go on the track below the active frame; foreground images on the track
        /// above.
        /// </summary>
        public void UserAutoAddBackground(string filename) { AddImageToClip(filename, true); }
        public void UserAutoAddForeground(string filename) { AddImageToClip(filename, false); }

        /// <summary>
        /// The image goes on the track below (background) or above (foreground) the active frame,
        /// on every free place beside its clip, as a clip of its own. An unkeyed frame is keyed
        /// first, so the background shows through.
        /// </summary>
        void AddImageToClip(string filename, bool below)
        {
            AnimationFrame frame = ActivePlaybackFrame;
            // With no active frame nothing happens and no undo state is saved.
            if (frame == null)
                return;
            // One undo state covers the frame, track and clip changes together.
            SaveStateForUndo(UndoActionType.EditFrames | UndoActionType.VideoTracks | UndoActionType.EditClips, LocalizeTools.GetString("Chroma_Key"), null);
            // Only for a background, and only when the frame has an image but no keys, is it
            // auto-keyed (smoothed) so the added image shows through.
            if (below && frame.HasCapturedImage && frame.ChromaKeys.Count == 0)
                frame.AutoChroma(true);
            ZuVideoClip clip = ClipFromFrame(frame);
            // A frame outside any clip is treated as a one-frame clip.
            List<AnimationFrame> clipFrames = clip == null ? new List<AnimationFrame> { frame } : GetFramesFromClip(clip);
            AnimationFrame dest = below ? GetDestinationFrameBelowCurrentFirstClip() : GetDestinationFrameAboveCurrentFirstClip();
            int destTrack = VideoTrackIndxFromID(dest.VideoTrackID);
            // The new clip is made before any frame is filled, so every filled frame shares its
            // ID.
            Guid clipID = CreateNewClip(destTrack).ClipID;
            // The file is loaded once, and the same bitmap is copied into each destination frame.
            using (Bitmap img = new Bitmap(IxbeRix.ZuGraphics.LoadImage(filename)))
                foreach (AnimationFrame f in clipFrames)
                {
                    // The frame at the same index on the destination track is used, extended first
                    // if it is virtual.
                    AnimationFrame d = CheckForVirtualFrameAndExtendTrack(GetFramesAtIndex(f.Index)[destTrack]);
                    // Frames that already hold something are skipped, not overwritten. For
                    // example, a five-frame clip whose second and third destination frames are
                    // taken fills three frames.
                    if (d == null || !d.IsEmpty)
                        continue;
                    d.AddCapturedImageToFrame(img, clipID, null, true, false);
                    d.SetClipID(clipID);
                    d.LoadThumbnailImage(true);
                }
            // Indexes and clips are rebuilt once, after all frames have been filled.
            RebuildAllFrameIndexesAndClips();
            UpdateAnimationLength();
            RefreshFilmView();
        }

        #region Apply to whole clip
        /// <summary>Effects: chroma keys. Paint: retouch of the captured image. WholeClip: the drawing.</summary>
        public enum WholeClipActionDisplayMode { Effects, Paint, WholeClip }

        public event EventHandler WholeClipProcessingActionFinished;
        public event EventHandler PendingWholeClipActionExists;
        public event EventHandler NoWholeClipActionExists;

        /// <summary>
        /// Null means there is nothing to repeat.
        /// </summary>
        WholeClipActionDisplayMode? lastWholeClipAction;
        AnimationFrame lastWholeClipFrame, paintEditsFrame;
        /// <summary>
        /// The paint edits made on paintEditsFrame, in order, ready to replay on the clip's other
        /// frames.
        /// </summary>
        readonly List<Action<ImageEditorBase>> paintEdits = new List<Action<ImageEditorBase>>();
        /// <summary>
        /// Locked with itself, since the GUI reads it while the worker runs.
        /// </summary>
        readonly HashSet<AnimationFrame> lockedFrames = new HashSet<AnimationFrame>();
        /// <summary>
        /// Non-null only while a whole-clip job runs; cleared when the worker completes.
        /// </summary>
        BackgroundWorker wholeClipWorker;

        /// <summary>No tab's button shows while nothing can be repeated; then this is a value no tab has.</summary>
        public WholeClipActionDisplayMode LastWholeClipActionDisplayMode
        {
            // With nothing recorded this is -1, a value no tab matches.
            get { return lastWholeClipAction.GetValueOrDefault((WholeClipActionDisplayMode)(-1)); }
        }

        public bool WholeClipProcessingActionIsUnderway { get { return wholeClipWorker != null; } }

        public bool DisplayCapturedImageApplyToWholeClipButton
        {
            get
            {
                AnimationFrame frame = ActivePlaybackFrame;
                ZuVideoClip clip = frame == null ? null : ClipFromFrame(frame);
                // The button needs a clip of at least two frames, so there is another frame to
                // copy to.
                return frame != null && frame.HasCapturedImage && clip != null && GetFramesFromClip(clip).Count > 1;
            }
        }

        internal bool IsFrameLocked(AnimationFrame frame)
        {
            lock (lockedFrames)
                return lockedFrames.Contains(frame);
        }

        void RecordPaintEdit(AnimationFrame frame, Action<ImageEditorBase> edit)
        {
            // Edits on a different frame start a new list, so the list only ever holds one frame's
            // edits.
            if (frame != paintEditsFrame)
                paintEdits.Clear();
            paintEditsFrame = frame;
            paintEdits.Add(edit);
        }

        void SetLastWholeClipAction(WholeClipActionDisplayMode mode, AnimationFrame frame)
        {
            lastWholeClipAction = mode;
            lastWholeClipFrame = frame;
            if (PendingWholeClipActionExists != null)
                PendingWholeClipActionExists(this, EventArgs.Empty);
        }

        /// <summary>
        /// The last edit of the active frame is done on every frame of its clip, off the GUI's
        /// thread, those frames locked meanwhile. False when there is none to repeat.
        /// </summary>
        public bool ApplyLastWholeClipActionToCurrentClip()
        {
            AnimationFrame frame = ActivePlaybackFrame;
            ZuVideoClip clip = frame == null ? null : ClipFromFrame(frame);
            // The job is refused while another runs, when nothing is recorded, when the active
            // frame has changed since the edit, or when the frame is in no clip.
            if (WholeClipProcessingActionIsUnderway || lastWholeClipAction == null || frame != lastWholeClipFrame || clip == null)
                return false;
            WholeClipActionDisplayMode mode = lastWholeClipAction.Value;
            // A copy is taken, so edits recorded while the worker runs do not change this job.
            List<Action<ImageEditorBase>> edits = new List<Action<ImageEditorBase>>(paintEdits);
            List<AnimationFrame> frames = GetFramesFromClip(clip);
            // A floating selection is committed before the undo snapshot, so undo restores it
            // placed.
            CommitFloatingSelection();
            SaveStateForUndo(mode == WholeClipActionDisplayMode.WholeClip ? UndoActionType.DrawingMultiEdit : UndoActionType.CapturedImageMultiEdit, LocalizeTools.GetString("Apply_to_whole_clip"), null);
            // Frames are locked before the worker starts, and the GUI is told so it can react.
            lock (lockedFrames)
                lockedFrames.UnionWith(frames);
            if (SomeFramesHaveBeenLockedForAccess != null)
                SomeFramesHaveBeenLockedForAccess();
            // From here WholeClipProcessingActionIsUnderway is true and cancellation can reach
            // this worker.
            BackgroundWorker bw = wholeClipWorker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            bw.DoWork += (s, e) =>
            {
                if (mode == WholeClipActionDisplayMode.Effects)
                    CopyChromaLayerToClip(bw);
                else if (mode == WholeClipActionDisplayMode.WholeClip)
                    CopyDrawingLayerToClip(bw);
                else
                    foreach (AnimationFrame f in frames)
                    {
                        // A cancelled paint job stops between frames; frames already edited keep
                        // their edits.
                        if (bw.CancellationPending)
                            break;
                        // The source frame already has the edits, and frames without a captured
                        // image have nothing to edit.
                        if (f == frame || !f.HasCapturedImage)
                            continue;
                        ChromaEngine engine = f.GetChromaEngine(true);
                        foreach (Action<ImageEditorBase> edit in edits)
                            edit(engine);
                        f.StopChromaEngine();
                        f.LoadThumbnailImage(true);
                    }
            };
            // This runs after success, failure or cancellation. It unlocks the frames and clears
            // the recorded action, so the same edit cannot be repeated until a new one is
            // recorded.
            bw.RunWorkerCompleted += (s, e) =>
            {
                if (e.Error != null)
                    ErrorLogging.ErrorLog.LogError(e.Error);
                lock (lockedFrames)
                    lockedFrames.ExceptWith(frames);
                lastWholeClipAction = null;
                wholeClipWorker = null;
                if (WholeClipProcessingActionFinished != null)
                    WholeClipProcessingActionFinished(this, EventArgs.Empty);
                if (NoWholeClipActionExists != null)
                    NoWholeClipActionExists(this, EventArgs.Empty);
                RefreshFilmView();
            };
            bw.RunWorkerAsync();
            return true;
        }

        public void CancelWholeClipProcessingAsync()
        {
            // The field is read once, so clearing it on completion between the check and the call
            // does no harm; CancelAsync only sets CancellationPending.
            BackgroundWorker bw = wholeClipWorker;
            if (bw != null)
                bw.CancelAsync();
        }
        #endregion
    }
}
