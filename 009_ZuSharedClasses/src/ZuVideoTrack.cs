/*
 * Keeps one timeline track of animation frames in a linked list, along with the clips built from
 * them, and lets callers navigate, select, edit, draw, import and serialize those frames. Two
 * cursors walk the list: currentNode for playback and currentNode2 for internal walks. Each one
 * skips hidden frames unless a showHidden flag is passed. Editing methods change FrameList and
 * then call RebuildFrameIndexesAndClips. That call renumbers every frame's Position and Index,
 * rebuilds Clips from runs of frames that share a clip ID and emptiness, and refreshes
 * lastNonEmptyFrame and hiddenFrameCount under a project-wide lock. Frame undo and redo swap whole
 * cloned frame lists, while clip undo goes through the clip collection.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using System.Data;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.Serialization;
using System.Drawing.Drawing2D;
using IxbeRix;
using System.ComponentModel;
using AppBaseSettings;
using ErrorLogging;
using System.IO;
using ZuSharedClasses.Localization;

namespace ZuiOSLib
{
    /// <summary>
    /// Serialized through GetObjectData and the private constructor, not field by field. A method
    /// that inserts, removes, hides or re-IDs frames without then calling
    /// RebuildFrameIndexesAndClips leaves Index, Position, Clips, VisibleFrameCount and
    /// lastNonEmptyFrame stale until the next rebuild. The AddFrameFirst, AddFrameLast,
    /// AddFrameAfter, AddFrameBefore, InsertNewEmptyFrame and InsertEmptyFrames helpers leave that
    /// call to their caller.
    /// </summary>
    [Serializable]
    public class ZuVideoTrack : ISerializable, IEnumerator
    {
        #region IEnumerator methods...

        /// <summary>
        /// A foreach over this object binds to this public method by pattern, so it visits every
        /// frame in list order, hidden and empty ones included. A LinkedList enumerator throws if
        /// the list changes mid-loop. For that reason the delete paths gather frames into separate
        /// lists first and remove them only after the loop ends.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return FrameList.GetEnumerator();
        }

        bool IEnumerator.MoveNext()
        {
            return (FrameList.GetEnumerator()).MoveNext();
        }

        void IEnumerator.Reset()
        {
            ((IEnumerator)FrameList.GetEnumerator()).Reset();
        }

        object IEnumerator.Current
        {
            get { return FrameList.GetEnumerator().Current; }
        }

        #endregion

        /// <summary>
        /// Every frame and clip on the track carries this ID, and methods such as GetFramesFromClip
        /// and DeleteSelectedClips compare against it to ignore clips from other tracks. Loading
        /// restores it from the saved key, or makes a new Guid when the key is missing.
        /// </summary>
        internal Guid VideoTrackID = Guid.NewGuid();
        /// <summary>
        /// Each entry is a cloned LinkedList of frames, with the newest at index 0. Undo and redo
        /// move the head entry across, and each caps the list it pushes onto at ten entries.
        /// </summary>
        ArrayList UndoFrameLists = new ArrayList();
        ArrayList RedoFrameLists = new ArrayList();
        bool isDisposed = false;
        /// <summary>
        /// Holds every frame in timeline order, including hidden and empty ones. A frame's Position
        /// is its place in this list, and its Index counts only the frames currently shown.
        /// </summary>
        LinkedList<AnimationFrame> FrameList;
        /// <summary>
        /// Playback cursor. Null means there is no current frame: the list is empty, or a
        /// non-looping move ran past an end.
        /// </summary>
        LinkedListNode<AnimationFrame> currentNode = null;
        /// <summary>
        /// Second cursor, used by RebuildFrameIndexesAndClips, LoadFrameImages and GetFrameAtIndx
        /// so their walks leave the playback cursor alone. Any of those calls moves it, so a caller
        /// can't keep a position in it across them.
        /// </summary>
        LinkedListNode<AnimationFrame> currentNode2 = null;
        /// <summary>
        /// Set only by RebuildFrameIndexesAndClips (and by CaptureNewImage when a capture merges
        /// into a drawn frame). It is the last frame that is both non-empty and not hidden.
        /// AddNewFrame and GetObjectData read it, so it must be current when they run.
        /// </summary>
        AnimationFrame lastNonEmptyFrame = null;
        /// <summary>
        /// Counted during a rebuild, and only while hidden frames are not being shown. When
        /// ShowHiddenFrames is on, every frame gets an Index, this stays 0, and VisibleFrameCount
        /// equals FrameCount.
        /// </summary>
        int hiddenFrameCount = 0;
        bool referenceOnly = false;
        /// <summary>
        /// The Deleted setter clears this flag when a track is marked deleted.
        /// </summary>
        internal bool IsVideoCaptureTrack = false;
        //constants
        const int snapAmount = 4;
        //properties
        public bool ReferenceOnly { get { return referenceOnly; } set { referenceOnly = value; } }
        /// <summary>
        /// Only the zoomed-in height is stored; the zoomed-out height is 60 percent of it. For
        /// example, a stored 80 reads as 48 when zoomed out. Setting 48 while zoomed out stores 48
        /// / 0.6 = 80, so switching zoom keeps the two heights in step.
        /// </summary>
        public int Height
        {
            get
            {
                if (AnimationFrame.TimeLineZoom == AnimationFrame.TimeLineState.ZoomedIn)
                {
                    return zoomedin_height;
                }
                else
                {
                    return (int)(zoomedin_height * 0.6);
                }
            }
            set
            {
                if (AnimationFrame.TimeLineZoom == AnimationFrame.TimeLineState.ZoomedIn)
                {
                    zoomedin_height = value;
                }
                else
                {
                    zoomedin_height = (int)(((double)value / 0.6));
                }
            }
        }

        /// <summary>
        /// Rebuilt from scratch by each RebuildFrameIndexesAndClips. Settings on the clip objects
        /// (fades, selection, speed) carry over only through the CopyClipData call in that rebuild,
        /// for clips that are found again in the old collection.
        /// </summary>
        ZuClipCollection Clips = new ZuClipCollection();
        /// <summary>
        /// Filled by StartTrimmingClips with the Positions of hidden frames inside the trimmed
        /// range; cleared each time trimming starts.
        /// </summary>
        ArrayList TrimClipHidFramePositions = new ArrayList();
        bool hidden = false;
        bool deleted = false;

        /// <summary>
        /// Anchor Index for shift-click range selection of frames. -1 means no anchor, so the next
        /// shift-click becomes the anchor itself. Deselecting or selecting all resets it.
        /// </summary>
        int GroupSelectStartIndx = -1;
        /// <summary>
        /// Anchor for shift-click clip selection. It is a position in the sorted Clips collection,
        /// not a frame index.
        /// </summary>
        int ClipGroupSelectStartIndx = -1;

        /// <summary>
        /// Track-level opacity, 1.0 unless a saved value is loaded. It is written out by
        /// GetObjectData.
        /// </summary>
        internal float transparency = 1.0f;
        int zoomedin_height = 80;

        

        public bool Hidden { get { return hidden; } set { hidden = value; } }
        /// <summary>
        /// Marking a track deleted also clears IsVideoCaptureTrack. A deleted track saves no
        /// frames, and loading one builds an empty frame list.
        /// </summary>
        public bool Deleted 
        { 
            get { return deleted; } 
            set 
            { 
                deleted = value;
                if (deleted)
                    IsVideoCaptureTrack = false;
            } 
        }
        /// <summary>
        /// Frame at the playback cursor, or null when the cursor is off the list.
        /// </summary>
        public AnimationFrame CurrentPlaybackFrame
        {
            get
            {
                if (currentNode != null)
                {
                    return currentNode.Value; 
                }
                else
                    return null;
            }
        }

        public AnimationFrame CurrentPlaybackFrame2
        {
            get
            {
                if (currentNode2 != null)
                {
                    return currentNode2.Value;
                }
                else
                    return null;
            }
        }

        public int FrameCount { get { return FrameList.Count; } }
        /// <summary>
        /// Depends on hiddenFrameCount from the last rebuild, so it is stale between a hide or
        /// unhide and the next RebuildFrameIndexesAndClips.
        /// </summary>
        public int VisibleFrameCount { get { return FrameList.Count - hiddenFrameCount; } }
        public AnimationFrame LastNonEmptyFrame { get { return lastNonEmptyFrame; } }
        /// <summary>
        /// Returns 0 both when there is no non-empty frame and when that frame sits at Index 0.
        /// Callers that must tell these apart should test LastNonEmptyFrame for null.
        /// </summary>
        public int LastNonEmptyFrameIndx { get { return (lastNonEmptyFrame != null) ? lastNonEmptyFrame.Index : 0; } }
        /// <summary>
        /// Same fallback of 0 as the Index version. GetObjectData uses it to decide how many frames
        /// to save.
        /// </summary>
        int LastNonEmptyFramePosition { get { return (lastNonEmptyFrame != null) ? lastNonEmptyFrame.Position : 0; } }

        /// <summary>
        /// Gives Position when hidden frames are shown and Index otherwise, which matches the
        /// numbering RebuildFrameIndexesAndClips gave the frames under that setting.
        /// </summary>
        public int CurrentFrameNumber 
        { 
            get 
            {
                if (CurrentPlaybackFrame != null)
                {
                    if (ShowHiddenFrames)
                        return CurrentPlaybackFrame.Position;
                    else
                        return CurrentPlaybackFrame.Index;
                }
                else
                    return 0;
            } 
        }

        /// <summary>
        /// With no current frame this returns VisibleFrameCount, one past the last visible Index. A
        /// cursor that ran off the end therefore reads as the slot after the last frame.
        /// </summary>
        public int CurrentFrameIndex
        {
            get 
            { 
                if (CurrentPlaybackFrame != null)
                    return CurrentPlaybackFrame.Index; 
                else
                    return VisibleFrameCount;
            }
        }

        /// <summary>
        /// Same end-of-track rule as CurrentFrameIndex, but counted over all frames: it returns
        /// FrameCount when the cursor is null.
        /// </summary>
        public int CurrentFramePosition
        {
            get
            {
                if (CurrentPlaybackFrame != null)
                    return CurrentPlaybackFrame.Position;
                else
                    return FrameCount;
            }
        }

        /// <summary>
        /// Both are read from the single project instance on every access. Toggling
        /// ShowHiddenFrames changes how RebuildFrameIndexesAndClips numbers frames, so indexes are
        /// only consistent again after a rebuild.
        /// </summary>
        ZuTitleCollection Titles { get { return PrideNixProject.theProject.Titles; } }
        bool ShowHiddenFrames { get { return PrideNixProject.theProject.ShowHiddenFrames; } }

        /// <summary>
        /// A new track starts with an empty frame list and an empty clip collection. Until the
        /// first rebuild it has no clips and no last non-empty frame.
        /// </summary>
        public ZuVideoTrack()
        {
            FrameList = new LinkedList<AnimationFrame>();
        }

        /// <summary>
        /// Each key is read in its own try block, so older saves that lack a key still load with
        /// defaults. A frame that fails to deserialize is skipped, leaving the list shorter than
        /// FrameCount with the later frames moved up. Where several keys share one try block, a
        /// missing earlier key leaves the later ones at their defaults.
        /// </summary>
        private ZuVideoTrack(SerializationInfo info, StreamingContext ctxt)
        {
            FrameList = new LinkedList<AnimationFrame>();
            
            try
            {
                deleted = (bool)info.GetValue("deleted", typeof(bool));
            }
            catch
            {
                deleted = false;
            }

            if (deleted == false)
            {
                // FrameCount and the keys "0" to FrameCount-1 are written by GetObjectData. An
                // exception from this read is not caught here, so a non-deleted track saved
                // without FrameCount fails to load.
                int frameCount = (int)info.GetValue("FrameCount", typeof(int));

                for (int i = 0; i < frameCount; i++)
                {
                    try
                    {
                        AnimationFrame theFrame = (AnimationFrame)info.GetValue(i.ToString(), typeof(AnimationFrame));
                        FrameList.AddLast(theFrame);
                    }
                    catch
                    {

                    }
                }
            }

            try
            {
                VideoTrackID = (Guid)info.GetValue("VideoTrackID", typeof(Guid));
            }
            catch
            {
                VideoTrackID = Guid.NewGuid();
            }

            try
            {
                hidden = (bool)info.GetValue("hidden", typeof(bool));
                ReferenceOnly = (bool)info.GetValue("referenceOnly", typeof(bool));
                IsVideoCaptureTrack = (bool)info.GetValue("IsVideoCaptureTrack", typeof(bool));
            }
            catch { }

            try
            {
                // Without saved clips, one default clip starting at frame 0 is bound to this
                // track's ID. A later RebuildFrameIndexesAndClips replaces it with clips built
                // from the frames.
                Clips = (ZuClipCollection)info.GetValue("Clips", typeof(ZuClipCollection));
            }
            catch
            {
                //create a default clip for the video track
                Clips = new ZuClipCollection();
                ZuVideoClip newClip = new ZuVideoClip(VideoTrackID);
                newClip.ClipID = Guid.NewGuid();
                newClip.startFrame = 0;
                Clips.Add(newClip);
            }

            try
            {
                transparency = (float)info.GetValue("transparency", typeof(float));
                zoomedin_height = (int)info.GetValue("zoomedin_height", typeof(int));
            }
            catch { }
        }



        //private structures
        private struct TitleUpdateInfo
        {
            /// <summary>
            /// Pairs a title with its clip's ID. RebuildFrameIndexesAndClips collects these before
            /// clearing Clips, so each title's start and duration can follow its rebuilt clip.
            /// </summary>
            public ZuTitle title;
            public Guid ClipID;
        }

        //serialization callback
        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            // The deleted flag is written first and decides whether any frames follow. That
            // matches the order the loading constructor reads them in.
            info.AddValue("deleted", deleted);
            if (deleted == false)
            {
                int count = 0;
                if (FrameList != null)
                {
                    // FrameCount is based on the Position of the last visible non-empty frame, so
                    // empty frames after it are not reloaded. With no such frame, the property
                    // gives 0 and the count is 1. The local currentNode below hides the field of
                    // the same name, so saving leaves the playback cursor untouched.
                    info.AddValue("FrameCount", LastNonEmptyFramePosition + 1);
                    LinkedListNode<AnimationFrame> currentNode = FrameList.First;
                    do
                    {
                        if (currentNode == null) break;
                        AnimationFrame theFrame = currentNode.Value;
                        info.AddValue(count.ToString(), theFrame);
                        count++;
                        if (count > LastNonEmptyFramePosition + 1) break;
                        currentNode = currentNode.Next;
                    }
                    while (currentNode != null);
                }
            }
            info.AddValue("VideoTrackID", VideoTrackID);
            info.AddValue("hidden", hidden);
            info.AddValue("referenceOnly", ReferenceOnly);
            info.AddValue("IsVideoCaptureTrack", IsVideoCaptureTrack);
            info.AddValue("Clips", Clips);
            info.AddValue("transparency", transparency);
            info.AddValue("zoomedin_height", zoomedin_height);
        }

        /// <summary>
        /// Recomputes the drawing rectangles of every frame, hidden ones included, without
        /// renumbering anything.
        /// </summary>
        internal void UpdateFrameRectangles()
        {
            foreach (AnimationFrame frame in FrameList)
            {
                frame.UpdateRects();
            }
        }
        

        /// <summary>
        /// Zoomed in, each frame is drawn with its thumbnail. Zoomed out, each clip draws itself as
        /// a block and the trim overlay is added.
        /// </summary>
        internal void DrawVideoTrack(int FirstVisibleIndx, int LastVisibleIndx, ZuVideoClip trimmingClip, ZuVideoClip selectedClip, Graphics g, int TrackIndx)
        {
            if (AnimationFrame.TimeLineZoom == AnimationFrame.TimeLineState.ZoomedIn)
                DrawZoomedInVideoTrack(FirstVisibleIndx, LastVisibleIndx, g, TrackIndx);
            else 
                DrawFrameClips(g, trimmingClip, selectedClip, FirstVisibleIndx, LastVisibleIndx, TrackIndx);
        }

        /// <summary>
        /// Draws each visible frame from FirstVisibleIndx, filling the rectangle yellow if it is
        /// selected or blue if it has content, then the thumbnail and its border. A small grey box
        /// on a frame's left edge marks where a non-empty frame's clip differs from that of the
        /// previous non-empty frame drawn. Reference-only tracks get a faint red band under the
        /// frames, and hidden tracks get a red hatch on top.
        /// </summary>
        internal void DrawZoomedInVideoTrack(int FirstVisibleIndx, int LastVisibleIndx, Graphics g, int TrackIndx)
        {
            Guid previousClipID = Guid.Empty;
            //we are zoomed in so draw everything
            //draw background to indicate visible area
            if (referenceOnly)
            {
                SolidBrush lightRedBrush = new SolidBrush(Color.FromArgb(90, Color.Red));
                Rectangle visAreaRect = new Rectangle((int)AnimationFrame.FrameLeftEdge(FirstVisibleIndx), PrideNixProject.theProject.TopOfVideoTrack(TrackIndx), (int)((LastVisibleIndx - FirstVisibleIndx + 2) * AnimationFrame.FrameWidth), Height);
                g.FillRectangle(lightRedBrush, visAreaRect); 
                lightRedBrush.Dispose();
            }
            //iterate over all frames
            LinkedListNode<AnimationFrame> frameNode = FrameList.First;
            // Hidden frames have Index -1 when they aren't shown, so this skip passes them along
            // with the frames to the left of the view.
            while (frameNode != null && frameNode.Value.Index < FirstVisibleIndx)
            {
                frameNode = frameNode.Next;
            }
            AnimationFrame frame = null;
            if (frameNode != null)
                frame = frameNode.Value;
            // Runs once per visible slot plus two extra, so a partly visible frame at the right
            // edge is still drawn. Once the list runs out, frame stays null and the remaining
            // passes draw nothing.
            for (int loopindx = FirstVisibleIndx; loopindx <= LastVisibleIndx + 2; loopindx++)
            {
                //check if they have gone past the end
                if (frame != null)
                {
                    //draw now
                    if (frame.IsHidden == false || ShowHiddenFrames)
                    {
                        if (frame.Selected == true)
                        {
                            g.FillRectangle(Brushes.Yellow, frame.BorderRect.Left + 1, frame.BorderRect.Top + 1, frame.BorderRect.Width, frame.BorderRect.Height);
                        }
                        else if (frame.IsEmpty == false)
                        {
                            g.FillRectangle(Brushes.Blue, frame.BorderRect.Left + 1, frame.BorderRect.Top + 1, frame.BorderRect.Width, frame.BorderRect.Height);
                        }
                        if (frame.FrameImage != null && frame.IsEmpty == false)
                        {
                            try
                            {
                                g.DrawImage(frame.FrameImage, frame.ImageRect);
                            }
                            catch (Exception err)
                            {
                                ErrorLog.LogError(err, "Drawing thumbnail");
                            }
                        }

                        if (frame.IsEmpty == false)
                            //draw the borders around it
                            g.DrawRectangle(Pens.Black, frame.ImageRect.X, frame.ImageRect.Y, frame.ImageRect.Width, frame.ImageRect.Height);

                        //check for clip links to draw
                        if (frame.IsHidden == false || ShowHiddenFrames)
                        {
                            // The box needs a non-empty previous frame from another clip. An empty
                            // frame resets previousClipID to Guid.Empty below, so no link box is
                            // drawn after a gap.
                            if (frame.IsEmpty == false && previousClipID != frame.ClipID && previousClipID != Guid.Empty)
                            {
                                g.FillRectangle(Brushes.LightGray, frame.BorderRect.Left - 10 + 1, frame.ImageRect.Y + (int)(frame.ImageRect.Height / 2) - 10, 20, 20);
                                g.DrawRectangle(Pens.Black, frame.BorderRect.Left - 10 + 1, frame.ImageRect.Y + (int)(frame.ImageRect.Height / 2) - 10, 20, 20);
                            }
                        }
                        //put grey box on top if hidden
                        if (frame.IsHidden == true)
                        {
                            // Hidden frames only reach this point when ShowHiddenFrames is on.
                            // They get a grey wash over the thumbnail so they stand apart from
                            // live frames.
                            using (SolidBrush hiddenGreyBrush = new SolidBrush(Color.FromArgb(170, Color.Gray)))
                            {
                                g.FillRectangle(hiddenGreyBrush, frame.ImageRect);
                            }
                        }
                    }
                    if (frame.IsHidden == false || ShowHiddenFrames)
                    {
                        if (frame.IsEmpty == false)
                        {
                            previousClipID = frame.ClipID;
                        }
                    }
                    if (frame.IsEmpty)
                        previousClipID = Guid.Empty;
                    // With hidden frames shown, the walk takes every node. Otherwise it follows
                    // nextVisibleNode, matching how the frames were indexed.
                    if (ShowHiddenFrames)
                        frameNode = frameNode.Next;
                    else
                        frameNode = PrideNixProject.nextVisibleNode(frameNode);
                    if (frameNode != null)
                        frame = frameNode.Value;
                    else
                        frame = null;
                }
            }

            // Drawn last, so the hatch covers the frames of a track the user has hidden.
            if (Hidden)
            {
                using (HatchBrush hatchBrush = new HatchBrush(HatchStyle.BackwardDiagonal, Color.FromArgb(128, Color.Red), Color.Transparent))
                {
                    Rectangle visAreaRect = new Rectangle((int)AnimationFrame.FrameLeftEdge(FirstVisibleIndx), PrideNixProject.theProject.TopOfVideoTrack(TrackIndx), (int)((LastVisibleIndx - FirstVisibleIndx + 2) * AnimationFrame.FrameWidth), Height);
                    g.FillRectangle(hatchBrush, visAreaRect);
                }
            }
        }
        /// <summary>
        /// Walks all frames, hidden ones included, on the second cursor, loading each non-empty
        /// frame's preview or thumbnail and updating its rectangles. It returns the paths of
        /// captured images missing from disk. A per-frame failure is logged and the walk goes on.
        /// Cancellation returns the paths found so far and sets e.Cancel.
        /// </summary>
        public ArrayList LoadFrameImages(BackgroundWorker bwLoadProject, DoWorkEventArgs e, Size previewImageSize)
        {
            ArrayList filesNotFound = new ArrayList();
            int count = 0;
            int totalcount = FrameCount;
            // The second cursor is used so loading does not move the playback cursor. GetNextFrame
            // below passes the same flags, so the walk covers every node in list order.
            GotoFirstFrame(true, true);
            AnimationFrame frame = GetCurrentFrame(true);
            int trackIndx = PrideNixProject.theProject.VideoTrackIndxFromID(VideoTrackID);
            string loadingFrames;
            if (PrideNixProject.theProject.VideoTrackCount == 1)
                loadingFrames = LocalizeTools.GetString("LoadingFrames");
            else
                loadingFrames = LocalizeTools.GetString("LoadingFramesOnVideoTrack") + " " + (trackIndx + 1).ToString();
            do
            {
                if (bwLoadProject.CancellationPending)
                {
                    e.Cancel = true;
                    return filesNotFound;
                }

                if (frame != null && frame.IsEmpty == false)
                {
                    //first make sure it exists
                    if (frame.HasCapturedImage && File.Exists(frame.FullCapturedImagePath) == false && frame.HasAutoGenCaptureImage == false)
                    {
                        filesNotFound.Add(frame.FullCapturedImagePath);
                    }
                    try
                    {
                        //check for frame size change
                        Size PreviewImageSize = previewImageSize;
                        bool sizeError = false;
                        // A preview whose size differs from previewImageSize, or that can't be
                        // read at all, counts as a size error.
                        try
                        {
                            Bitmap tmpImg = frame.GetPreviewCapturedImage();
                            if (tmpImg.Width == PreviewImageSize.Width && tmpImg.Height == PreviewImageSize.Height)
                            {
                                tmpImg.Dispose();
                                sizeError = false;
                            }
                            else
                            {
                                tmpImg.Dispose();
                                sizeError = true;
                            }
                        }
                        catch
                        {
                            sizeError = true;
                        }
                        // Only frames with a captured image can have their preview rebuilt at the
                        // new size. Every other frame, including one with a size error, just
                        // reloads its thumbnail.
                        if (sizeError && frame.HasCapturedImage)
                            frame.RecreateCapturePreviewImage(PreviewImageSize);
                        else
                            frame.LoadThumbnailImage();
                        
                        
                        frame.UpdateRects();
                    }
                    catch (Exception ex)
                    { ErrorLog.LogError(ex, "loading frame: " + count.ToString()); }
                }
                
                // The percentage counts every frame, empty and hidden ones included. For example,
                // frame 50 of 200 reports 25.
                bwLoadProject.ReportProgress((int)(((float)count / (float)totalcount) * 100), loadingFrames);

                count++;
                frame = GetNextFrame(false, true, true);
            }
            while (frame != null);
            return filesNotFound;
        }

        #region FrameNavigation
        /// <summary>
        /// Both overloads go through ResetIndex: the cursor lands on the first frame, or on the
        /// first visible one when bShowHidden is false.
        /// </summary>
        public void GotoFirstFrame(bool bShowHidden)
        {
            ResetIndex(bShowHidden, false);
        }

        public void GotoFirstFrame(bool bShowHidden, bool bUseSecondPointer)
        {
            ResetIndex(bShowHidden, bUseSecondPointer);
        }

        public void GotoLastFrame(bool bShowHidden)
        {
            GotoLastFrame(bShowHidden, false);
        }

        /// <summary>
        /// The cursor lands on the last node. If hidden frames are not wanted and that node is
        /// hidden, a non-looping MoveBack steps to the nearest visible frame before it, or to null
        /// if there is none.
        /// </summary>
        public void GotoLastFrame(bool bShowHidden, bool useSecondPointer)
        {
            if (!useSecondPointer)
            {
                currentNode = FrameList.Last;
                if (!bShowHidden)
                {
                    if (currentNode != null)
                    {
                        if (currentNode.Value.IsHidden)
                        {
                            MoveBack(false, false, false);
                        }
                    }
                }
            }
            else
            {
                currentNode2 = FrameList.Last;
                if (!bShowHidden)
                {
                    if (currentNode2 != null)
                    {
                        if (currentNode2.Value.IsHidden)
                        {
                            MoveBack(false, false, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves the second cursor, not the playback one, and returns null when no frame has that
        /// Index.
        /// </summary>
        public AnimationFrame GetFrameAtIndx(int index)
        {
            GotoFrameAtIndx(index, true);
            return GetCurrentFrame(true);
        }

        /// <summary>
        /// LinkedList.Find returns the first node whose value equals the frame, or null, so a frame
        /// not in this track clears the cursor.
        /// </summary>
        public void GotoFrame(AnimationFrame frame)
        {
            currentNode = FrameList.Find(frame);
        }

        public void GotoFrame(AnimationFrame frame, bool bUseSecondPointer)
        {
            if (bUseSecondPointer)
                currentNode2 = FrameList.Find(frame);
            else
                currentNode = FrameList.Find(frame);
        }

        /// <summary>
        /// A linear walk from the first node, stepping over all frames with showHidden set. It
        /// stops on the first frame whose Index matches. If none matches, the chosen cursor ends up
        /// null.
        /// </summary>
        public void GotoFrameAtIndx(int index, bool bUseSecondPointer)
        {
            ResetIndex(true, bUseSecondPointer);
            if (bUseSecondPointer)
            {
                while (currentNode2 != null)
                {
                    if (currentNode2.Value.Index == index)
                    {
                        return;
                    }
                    MoveForward(false, true, bUseSecondPointer);
                }
            }
            else
            {
                while (currentNode != null)
                {
                    if (currentNode.Value.Index == index)
                    {
                        return;
                    }
                    MoveForward(false, true, bUseSecondPointer);
                }
            }
        }

        public void GotoFrameAtPosition(int nPosition)
        {
            GotoFrameAtPosition(nPosition, false);
        }

        /// <summary>
        /// Counts nodes from the first one, so nPosition is a raw list offset that includes hidden
        /// frames. For example, position 3 is the fourth node. A position past the end leaves the
        /// cursor null.
        /// </summary>
        public void GotoFrameAtPosition(int nPosition, bool bUseSecondPointer)
        {
            ResetIndex(true, bUseSecondPointer);
            if (!bUseSecondPointer)
            {
                int pos = 0;
                while (currentNode != null)
                {
                    if (pos == nPosition)
                    {
                        return;
                    }
                    pos++;
                    MoveForward(false, true, bUseSecondPointer);
                }
            }
            else
            {
                int pos = 0;
                while (currentNode2 != null)
                {
                    if (pos == nPosition)
                    {
                        return;
                    }
                    pos++;
                    MoveForward(false, true, bUseSecondPointer);
                }
            }
        }

        public void MoveForward(bool loop)
        {
            MoveForward(loop, false, false);
        }

        /// <summary>
        /// Moves the chosen cursor one node forward and returns whether it landed on a frame. At
        /// the end it wraps to the first node when loop is set, and otherwise becomes null. When
        /// hidden frames are not wanted and the new node is hidden, the cursor is stored there and
        /// the method calls itself, so it keeps stepping until it reaches a visible frame or the
        /// end.
        /// </summary>
        internal bool MoveForward(bool loop, bool showHidden, bool bUseSecondPointer)
        {
            LinkedListNode<AnimationFrame> nodeToUse;
            if (bUseSecondPointer)
                nodeToUse = currentNode2;
            else
                nodeToUse = currentNode;
            if (FrameList.First != null)
            {
                // A null cursor only restarts when looping. It is set to the first node and the
                // step below then moves it one further.
                if (nodeToUse == null)
                {
                    if (loop)
                    {
                        nodeToUse = FrameList.First;
                    }
                    else
                    {
                        return false;
                    }
                }
                if (nodeToUse.Next != null)
                {
                    nodeToUse = nodeToUse.Next;
                }
                else
                {
                    if (loop)
                    {
                        nodeToUse = FrameList.First;
                    }
                    else
                    {
                        nodeToUse = null;
                    }
                }
                if (nodeToUse != null)
                {
                    // The cursor must be stored before the recursive call, because the recursion
                    // reads its start point from the field, not from this local.
                    if (nodeToUse.Value.IsHidden && showHidden == false)
                    {
                        if (bUseSecondPointer)
                        {
                            currentNode2 = nodeToUse;
                        }
                        else
                        {
                            currentNode = nodeToUse;
                        }
                        return MoveForward(loop, showHidden, bUseSecondPointer);
                    }
                }
            }
            if (bUseSecondPointer)
            {
                currentNode2 = nodeToUse;
            }
            else
            {
                currentNode = nodeToUse;
            }
            return !(nodeToUse == null);
        }

        public void MoveBack(bool loop)
        {
            MoveBack(loop, false, false);
        }

        /// <summary>
        /// Mirror of MoveForward without a return value. A null cursor stays null, and at the first
        /// node it wraps to the last only when loop is set. Hidden nodes are skipped by recursion
        /// the same way.
        /// </summary>
        internal void MoveBack(bool loop, bool showHidden, bool bUseSecondPointer)
        {
            LinkedListNode<AnimationFrame> nodeToUse;
            if (bUseSecondPointer)
                nodeToUse = currentNode2;
            else
                nodeToUse = currentNode;
            if (nodeToUse != null)
            {
                if (nodeToUse.Previous != null)
                {
                    nodeToUse = nodeToUse.Previous;
                }
                else
                {
                    if (loop)
                    {
                        if (FrameList.Last != null)
                        {
                            nodeToUse = FrameList.Last;
                        }
                        else
                        {
                            nodeToUse = null;
                        }
                    }
                    else
                    {
                        nodeToUse = null;
                    }
                }
                if (nodeToUse != null)
                {
                    if (nodeToUse.Value.IsHidden && showHidden == false)
                    {
                        if (bUseSecondPointer)
                        {
                            currentNode2 = nodeToUse;
                        }
                        else
                        {
                            currentNode = nodeToUse;
                        }
                        MoveBack(loop, showHidden, bUseSecondPointer);
                        return;
                    }
                }
            }
            if (bUseSecondPointer)
            {
                currentNode2 = nodeToUse;
            }
            else
            {
                currentNode = nodeToUse;
            }
        }

        public AnimationFrame GetNextFrame(bool loop, bool showHidden)
        {
            return GetNextFrame(loop, showHidden, false);
        }

        /// <summary>
        /// Moves first and then reads, so the returned frame is the one after the cursor's old
        /// place, or null at the end when not looping.
        /// </summary>
        public AnimationFrame GetNextFrame(bool loop, bool showHidden, bool useSecondPointer)
        {
            MoveForward(loop, showHidden, useSecondPointer);
            return GetCurrentFrame(useSecondPointer);
        }

        public AnimationFrame GetPreviousFrame(bool loop, bool showHidden, bool useSecondPointer)
        {
            MoveBack(loop, showHidden, useSecondPointer);
            return GetCurrentFrame(useSecondPointer);
        }

        /// <summary>
        /// Reads the chosen cursor without moving it; null when that cursor is off the list.
        /// </summary>
        public AnimationFrame GetCurrentFrame(bool bUseSecondPointer)
        {
            if (!bUseSecondPointer)
            {
                if (currentNode != null)
                    return currentNode.Value;
                else
                    return null;
            }
            else
            {
                if (currentNode2 != null)
                    return currentNode2.Value;
                else
                    return null;
            }
        }

        /// <summary>
        /// Puts the chosen cursor on the first node. When hidden frames are not wanted and that
        /// node is hidden, one non-looping forward step, which skips hidden nodes on its own,
        /// brings it to the first visible frame or to null.
        /// </summary>
        private void ResetIndex(bool bShowHidden, bool bUseSecondPointer)
        {
            if (!bUseSecondPointer)
                currentNode = FrameList.First;
            else
                currentNode2 = FrameList.First;
            if (!bShowHidden)
            {
                if (!bUseSecondPointer)
                {
                    if (currentNode != null)
                    {
                        if (currentNode.Value.IsHidden)
                        {
                            MoveForward(false, false, bUseSecondPointer);
                        }
                    }
                }
                else
                {
                    if (currentNode2 != null)
                    {
                        if (currentNode2.Value.IsHidden)
                        {
                            MoveForward(false, false, bUseSecondPointer);
                        }
                    }
                }
            }
        }
        #endregion FrameNavigation

        #region FrameManipulation
        /// <summary>
        /// Reverses the run of nodes between two Positions, both ends included, by moving each node
        /// from the start of the run to just after the node at EndPosition. Both positions must be
        /// present in the list. Positions 3 to 6 holding A B C D end up as D C B A.
        /// </summary>
        void ReverseFrames(int StartPosition, int EndPosition)
        {
            LinkedListNode<AnimationFrame> frmNode = FrameList.First;
            LinkedListNode<AnimationFrame> node1 = null;
            LinkedListNode<AnimationFrame> node2 = null;
            do
            {
                if (frmNode != null)
                {
                    if (frmNode.Value.Position == StartPosition)
                        node1 = frmNode;
                    if (frmNode.Value.Position == EndPosition)
                        node2 = frmNode;
                }
                frmNode = frmNode.Next;
            }
            while (frmNode != null);
            // moveNode is the node before the run, or null when the run starts the list. After
            // each removal, the next node to move is always the one right after it (or the list's
            // first node).
            LinkedListNode<AnimationFrame> node2Next = node2.Next;
            LinkedListNode<AnimationFrame> node1Prev = node1.Previous;
            LinkedListNode<AnimationFrame> moveNode = node1Prev;
            if (moveNode != null)
                frmNode = moveNode.Next;
            else
                frmNode = FrameList.First;
            do
            {
                FrameList.Remove(frmNode);
                // Each value is added straight after node2, so a later move lands before an
                // earlier one; that is what reverses the order. The loop stops once node2 is the
                // next node to move, leaving it at the front of the run.
                FrameList.AddAfter(node2, frmNode.Value);
                if (moveNode != null)
                    frmNode = moveNode.Next;
                else
                    frmNode = FrameList.First;
            }
            while (frmNode != node2);
            RebuildFrameIndexesAndClips();
        }

        /// <summary>
        /// Clears the selection flag on every frame, hidden ones too, and drops the shift-click
        /// anchor.
        /// </summary>
        internal void DeselectFrames()
        {
            foreach (AnimationFrame frame in this)
            {
                frame.Selected = false;
            }
            GroupSelectStartIndx = -1;
        }

        /// <summary>
        /// When hidden frames are not shown, only visible non-empty frames are selected. When they
        /// are shown, every frame is selected, empty ones included.
        /// </summary>
        internal void SelectAllFrames()
        {
            foreach (AnimationFrame frame in this)
            {
                if (ShowHiddenFrames == false)
                {
                    if (frame.IsHidden == false && frame.IsEmpty == false)
                        frame.Selected = true;
                }
                else
                {
                    frame.Selected = true;
                }
            }
            GroupSelectStartIndx = -1;
        }

        internal List<AnimationFrame> GetSelectedFrames()
        {
            List<AnimationFrame> selectedFrames = new List<AnimationFrame>();
            foreach (AnimationFrame frame in this)
            {
                if (frame.Selected)
                    selectedFrames.Add(frame);
            }
            return selectedFrames;
        }

        /// <summary>
        /// Reverses only the first unbroken run of selected frames, found by Position. For example,
        /// with positions 2, 3 and 4 selected and 5 not, frames 2 to 4 are reversed. A run reaching
        /// the end of the list ends at FrameCount - 1, and a run of one frame is left alone.
        /// </summary>
        public void ReverseSelectedFrames()
        {
            //get first frame
            int StartPosition = -1;
            int EndPosition = -1;
            bool foundFirstFrame = false;
            bool foundEndFrame = false;
            foreach (AnimationFrame frame in this)
            {
                if (frame.Selected == true && foundFirstFrame == false)
                {
                    foundFirstFrame = true;
                    StartPosition = frame.Position;
                }
                if (frame.Selected == false)
                {
                    if (foundFirstFrame == true)
                    {
                        EndPosition = frame.Position - 1; //(-1) gets the previous frame which is the last one selected
                        foundEndFrame = true;
                        break;
                    }
                }
            }
            if (foundEndFrame == false)
            {
                EndPosition = this.FrameCount - 1;
            }
            if (StartPosition != -1 && EndPosition != -1)
                if (StartPosition != EndPosition)
                    ReverseFrames(StartPosition, EndPosition);
        }

        /// <summary>
        /// Pushes a clone of the current frame list onto the front of the undo list.
        /// UndoFrameListState later swaps it back in.
        /// </summary>
        internal void SaveFrameListForUndo()
        {
            LinkedList<AnimationFrame> tmpList = CloneFrameList(FrameList);
            UndoFrameLists.Insert(0, tmpList);
        }

        /// <summary>
        /// Puts a clone of the current list onto the redo list, makes the newest undo list the live
        /// FrameList, and rebuilds indexes and clips. It returns false and changes nothing when
        /// there is nothing to undo.
        /// </summary>
        internal bool UndoFrameListState()
        {
            if (UndoFrameLists.Count > 0)
            {
                LinkedList<AnimationFrame> tmpList;
                // Holds the redo list to ten entries: when it already has ten, the entry at index
                // 9 is cleared and dropped before the new one goes in.
                if (RedoFrameLists.Count >= 10)
                {
                    tmpList = (LinkedList<AnimationFrame>)RedoFrameLists[9];
                    tmpList.Clear();
                    RedoFrameLists.RemoveAt(9);
                }
                LinkedList<AnimationFrame> copiedList = CloneFrameList(FrameList);
                RedoFrameLists.Insert(0, copiedList);
                // This has to run before FrameList.Clear, while the live frames still hold the
                // open drawing layers that get handed to the incoming list.
                KeepOpenDrawingLayers((LinkedList<AnimationFrame>)UndoFrameLists[0]);
                FrameList.Clear();
                FrameList = (LinkedList<AnimationFrame>)UndoFrameLists[0];
                UndoFrameLists.RemoveAt(0);
                RebuildFrameIndexesAndClips();
                return true;
            }
            else
                return false;
        }
        #endregion

        /// <summary>
        /// Mirror of UndoFrameListState: the current list is cloned onto the undo list, capped at
        /// ten entries, and the newest redo list becomes live.
        /// </summary>
        internal bool RedoFrameListState()
        {
            if (RedoFrameLists.Count > 0)
            {
                LinkedList<AnimationFrame> tmpList;
                if (UndoFrameLists.Count >= 10)
                {
                    tmpList = (LinkedList<AnimationFrame>)UndoFrameLists[9];
                    tmpList.Clear();
                    UndoFrameLists.RemoveAt(9);
                }
                LinkedList<AnimationFrame> copiedList = CloneFrameList(FrameList);
                UndoFrameLists.Insert(0, copiedList);
                KeepOpenDrawingLayers((LinkedList<AnimationFrame>)RedoFrameLists[0]);
                FrameList.Clear();
                FrameList = (LinkedList<AnimationFrame>)RedoFrameLists[0];
                RedoFrameLists.RemoveAt(0);
                RebuildFrameIndexesAndClips();
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// The frames being drawn on keep their open layer, shapes and all, in the list that
        /// replaces FrameList; the undone or redone drawing then sets its image and shapes.
        /// </summary>
        void KeepOpenDrawingLayers(LinkedList<AnimationFrame> incoming)
        {
            foreach (AnimationFrame frame in FrameList)
                if (frame.InDrawingMode)
                    foreach (AnimationFrame next in incoming)
                        if (next.FrameID == frame.FrameID)
                            next.TakeOpenDrawingLayer(frame);
        }

        internal void AddNewEmptyFrame()
        {
            InsertNewEmptyFrame(null);
        }

        /// <summary>
        /// Adds one empty frame for this track, before the given node, or at the end when addbefore
        /// is null. It does not rebuild.
        /// </summary>
        internal void InsertNewEmptyFrame(LinkedListNode<AnimationFrame> addbefore)
        {
            AnimationFrame newFrame = new AnimationFrame(VideoTrackID);
            LinkedListNode<AnimationFrame> newNode = new LinkedListNode<AnimationFrame>(newFrame);
            if (addbefore == null)
                FrameList.AddLast(newNode);
            else
                FrameList.AddBefore(addbefore, newNode);
        }

        internal AnimationFrame AddNewFrame(Image dataImage, Guid ClipID)
        {
            return AddNewFrame(dataImage, ClipID, null, true, false, true, null);
        }

        internal AnimationFrame AddNewFrame(Image dataImage, Guid ClipID, bool disposeImage)
        {
            return AddNewFrame(dataImage, ClipID, null, true, false, disposeImage, null);
        }

        /// <summary>
        /// Builds the frame from the image with the capture's chroma-key settings, then places it
        /// through the overload below, which rebuilds the track.
        /// </summary>
        internal AnimationFrame AddNewFrame(Image dataImage, Guid ClipID, ChromaKey[] ChromaKeys, bool smoothChroma, bool applyChroma, bool disposeImage, AnimationFrame destFrame)
        {
            AnimationFrame newFrame = new AnimationFrame(dataImage, ClipID, VideoTrackID, ChromaKeys, smoothChroma, applyChroma, disposeImage);
            return AddNewFrame(newFrame, destFrame);
        }

        /// <summary>
        /// With no destination and no last non-empty frame, the frame goes first. With no
        /// destination, it goes after lastNonEmptyFrame, so a capture fills the slot after the last
        /// content rather than the end of any empty padding. Otherwise it goes after destFrame.
        /// Both references must still be in FrameList, since Find is used to locate them.
        /// </summary>
        internal AnimationFrame AddNewFrame(AnimationFrame Newframe, AnimationFrame destFrame)
        {
            LinkedListNode<AnimationFrame> newNode = new LinkedListNode<AnimationFrame>(Newframe);
            if (destFrame == null && lastNonEmptyFrame == null)
            {
                FrameList.AddFirst(newNode);
            }
            else if (destFrame == null)
            {
                LinkedListNode<AnimationFrame> prevNode = FrameList.Find(lastNonEmptyFrame);
                FrameList.AddAfter(prevNode, newNode);
            }
            else
            {
                LinkedListNode<AnimationFrame> prevNode = FrameList.Find(destFrame);
                FrameList.AddAfter(prevNode, newNode);
            }
            RebuildFrameIndexesAndClips();
            return newNode.Value;
        }

        /// <summary>
        /// A null destFrame puts the frame at the very start of the track, not at the end.
        /// ImportVideo2 chains imports by passing each returned frame as the next destination,
        /// which keeps the files in order.
        /// </summary>
        internal AnimationFrame ImportNewFrame(string sourceImagePath, Guid clipID, AnimationFrame destFrame, bool recordSource) 
        {
            AnimationFrame newFrame = new AnimationFrame(sourceImagePath, VideoTrackID, clipID, recordSource);
            LinkedListNode<AnimationFrame> newNode = new LinkedListNode<AnimationFrame>(newFrame);

            if (destFrame == null)
            {
                FrameList.AddFirst(newNode);
            }
            else
            {
                LinkedListNode<AnimationFrame> prevNode = FrameList.Find(destFrame);
                FrameList.AddAfter(prevNode, newNode);
            }
            RebuildFrameIndexesAndClips();
            return newNode.Value;
        }

        /// <summary>
        /// Same placement rules as the path-based overload, for an in-memory bitmap without chroma
        /// keying.
        /// </summary>
        internal AnimationFrame ImportNewFrame(Bitmap image, Guid clipID, AnimationFrame destFrame)
        {
            AnimationFrame newFrame = new AnimationFrame(image, clipID, VideoTrackID, null, false, false, true);
            LinkedListNode<AnimationFrame> newNode = new LinkedListNode<AnimationFrame>(newFrame);

            if (destFrame == null)
            {
                FrameList.AddFirst(newNode);
            }
            else
            {
                LinkedListNode<AnimationFrame> prevNode = FrameList.Find(destFrame);
                FrameList.AddAfter(prevNode, newNode);
            }
            RebuildFrameIndexesAndClips();
            return newNode.Value;
        }

        /// <summary>
        /// Every selected frame is either hidden (not permanent) or removed and disposed
        /// (permanent). With replaceWithEmpy, an empty frame is inserted before each selected frame
        /// that was visible, so the visible length and the frames after it keep their indexes.
        /// Selected frames that were already hidden get no replacement.
        /// </summary>
        internal void DeleteSelectedFrames(bool permanent, bool replaceWithEmpy)
        {
            List<AnimationFrame> framesToDelete = new List<AnimationFrame>();
            List<AnimationFrame> framesToReplace = new List<AnimationFrame>();
            foreach (AnimationFrame frame in this)
            {
                if (frame.Selected)
                {
                    if (!frame.IsHidden)
                        framesToReplace.Add(frame);
                    //only hide it
                    if (permanent == false)
                        frame.Hide();
                    framesToDelete.Add(frame);
                }
                // When hidden frames are not shown, every frame is deselected, so frames that have
                // just been hidden don't stay selected out of sight.
                if (ShowHiddenFrames == false)
                    frame.Selected = false;
            }
            if (replaceWithEmpy)
            {
                foreach (AnimationFrame frame in framesToReplace)
                { 
                    LinkedListNode<AnimationFrame> node = FindFrame(frame);
                    InsertNewEmptyFrame(node);
                }
            }

            if (permanent)
            {
                if (framesToDelete.Count > 0)
                {
                    foreach (AnimationFrame frame in framesToDelete)
                    {
                        RemoveFrame(frame);
                    }
                }
            }

            RebuildFrameIndexesAndClips(); 
        }

        /// <summary>
        /// Hides one frame without rebuilding. The caller must run RebuildFrameIndexesAndClips
        /// afterwards.
        /// </summary>
        internal void DeleteFrame(AnimationFrame frame)
        {
            frame.Hide();
            if (ShowHiddenFrames == false)
                frame.Selected = false;
        }

        /// <summary>
        /// Shows every selected frame and rebuilds the track. It returns true only if no frame
        /// anywhere on the track is still hidden afterwards.
        /// </summary>
        internal bool RecoverSelectedFrames()
        {
            bool allVisible = true;
            foreach (AnimationFrame frm in this)
            {
                if (frm.Selected)
                {
                    frm.Show();
                }
                if (frm.IsHidden)
                    allVisible = false;
            }
            RebuildFrameIndexesAndClips();
            return allVisible;
        }

        /// <summary>
        /// The frame is disposed before it leaves the list. LinkedList.Remove takes out only the
        /// first node equal to it and does nothing if there is none.
        /// </summary>
        internal void RemoveFrame(AnimationFrame frame)
        {
            frame.Dispose(true);
            FrameList.Remove(frame);
        }

        internal void RemoveFrame(AnimationFrame frame, bool disposeDraggedImage)
        {
            frame.Dispose(disposeDraggedImage);
            FrameList.Remove(frame);
        }

        /// <summary>
        /// These helpers re-stamp the frame with this track's ID so frames moved from another track
        /// belong here. None of them rebuild.
        /// </summary>
        internal LinkedListNode<AnimationFrame> AddFrameFirst(AnimationFrame frame)
        {
            frame.SetVideoTrackID(VideoTrackID);
            return FrameList.AddFirst(frame);
        }

        internal LinkedListNode<AnimationFrame> AddFrameLast(AnimationFrame frame)
        {
            frame.SetVideoTrackID(VideoTrackID);
            return FrameList.AddLast(frame);
        }
        
        internal LinkedListNode<AnimationFrame> AddFrameAfter(LinkedListNode<AnimationFrame> beforeNode, AnimationFrame frame)
        {
            frame.SetVideoTrackID(VideoTrackID);
            return FrameList.AddAfter(beforeNode, frame);
        }

        internal LinkedListNode<AnimationFrame> AddFrameBefore(LinkedListNode<AnimationFrame> beforeNode, AnimationFrame frame)
        {
            frame.SetVideoTrackID(VideoTrackID);
            return FrameList.AddBefore(beforeNode, frame);
        }

        internal LinkedListNode<AnimationFrame> FindFrame(AnimationFrame frame)
        {
            return FrameList.Find(frame);
        }

        /// <summary>
        /// Makes a copy of origFrame in the given clip, loads its thumbnail, and places it before
        /// or after destFrame. The playback cursor is moved onto the copy. Inserting after
        /// destFrame removes the next visible frame if it is empty, so the copy takes an empty slot
        /// instead of pushing later frames along. A destFrame not in the list appends the copy at
        /// the end and removes an empty frame just before it.
        /// </summary>
        public AnimationFrame DuplicateFrame(AnimationFrame origFrame, AnimationFrame destFrame, Guid ClipID, bool InsertBefore)
        {
            AnimationFrame newFrame = new AnimationFrame(origFrame, VideoTrackID, ClipID, false);
            newFrame.LoadThumbnailImage();
            LinkedListNode<AnimationFrame> prevNode = FrameList.Find(destFrame);
            if (prevNode != null)
            {
                if (InsertBefore == false)
                {
                    // The neighbour is taken before the insert; afterwards the next node would be
                    // the copy itself.
                    LinkedListNode<AnimationFrame> nextNode = PrideNixProject.nextVisibleNode(prevNode);
                    currentNode = FrameList.AddAfter(prevNode, newFrame);
                    if (nextNode != null)
                    {
                        if (nextNode.Value.IsEmpty)
                        {
                            FrameList.Remove(nextNode);
                        }
                    }
                }
                else
                    currentNode = FrameList.AddBefore(prevNode, newFrame);
            }
            else
            {
                currentNode = FrameList.AddLast(newFrame);
                //just check if we should remove a null image at the end
                if (FrameList.Last.Previous != null && FrameList.Last.Previous.Value.IsEmpty)
                {
                    FrameList.Remove(FrameList.Last.Previous);
                }
            }
            return currentNode.Value;
        }

        /// <summary>
        /// Calls each frame's Clone and adds the results in the same order to a new list. Undo and
        /// redo snapshots are built this way.
        /// </summary>
        private LinkedList<AnimationFrame> CloneFrameList(LinkedList<AnimationFrame> origLst)
        {
            LinkedList<AnimationFrame> clonedLst = new LinkedList<AnimationFrame>();
            foreach (AnimationFrame frame in origLst)
            {
                AnimationFrame clonedframe = frame.Clone();
                clonedLst.AddLast(clonedframe);
            }
            return clonedLst;
        }
        
        /// <summary>
        /// Shift-click selects the inclusive Index range between the anchor and the clicked frame
        /// and deselects everything else; for example, anchor 3 and a click on 7 select 3 to 7. A
        /// plain click on an unselected frame selects only it and asks the caller to clear other
        /// tracks. A plain click on a selected frame keeps the selection, and Control-click toggles
        /// the frame. The return value is the clicked Index, or -1 when Control-click deselects it.
        /// </summary>
        internal int SelectFrame(AnimationFrame frame, MouseButtons btns, Keys ModifierKeys, out bool deSelectOtherTracks)
        {
            bool unSelectOthers = false;
            deSelectOtherTracks = false;
            int movementFrameIndx = -1;

            // The first shift-click with no anchor makes the clicked frame the anchor, which
            // selects just that frame.
            if (ModifierKeys == Keys.Shift)
            {
                int newIndx = -1;
                newIndx = frame.Index;
                if (GroupSelectStartIndx == -1)
                {
                    GroupSelectStartIndx = newIndx;
                }
                int endIndx = Math.Max(newIndx, GroupSelectStartIndx);
                int startIndx = Math.Min(newIndx, GroupSelectStartIndx);
                foreach (AnimationFrame curFrame in this)
                {
                    if (curFrame.Index >= startIndx && curFrame.Index <= endIndx)
                    {
                        curFrame.Selected = true;
                    }
                    else
                        curFrame.Selected = false;
                }
                movementFrameIndx = newIndx;
                return movementFrameIndx;
            }

            // A plain click on a frame that is already selected leaves the other selections alone,
            // so a multi-frame selection survives the click that starts a drag.
            if (ModifierKeys != Keys.Control && ModifierKeys != Keys.Shift)
            {//so we are not holding control, now see if we are holding the shift
                unSelectOthers = true;
                if (frame != null)
                    if (frame.Selected == true)
                        unSelectOthers = false;
            }
            if (unSelectOthers)
            {//then go through the list and doselect other frames
                foreach (AnimationFrame curFrame in this)
                {
                    if (curFrame == frame)
                    {
                        if (frame.Selected == true && ModifierKeys == Keys.Control)
                            frame.Selected = false;
                        else
                        {
                            GroupSelectStartIndx = frame.Index;
                            frame.Selected = true;
                            movementFrameIndx = frame.Index;
                        }
                    }
                    else
                        curFrame.Selected = false;
                }
                deSelectOtherTracks = true;
            }
            else
            {//only deselect it if it is selected and we are holding down control
                // Any click that reaches this branch, Control or plain, makes this frame the new
                // anchor for later shift-clicks.
                GroupSelectStartIndx = frame.Index;
                if (frame.Selected == true && ModifierKeys == Keys.Control)
                    frame.Selected = false;
                else
                    frame.Selected = true;
                deSelectOtherTracks = false;
                movementFrameIndx = frame.Index;
            }
            return movementFrameIndx;

        }

        /// <summary>
        /// Each selected frame gets numFrames - 1 copies placed right after it, so numFrames 3
        /// turns one frame into three. Copies take over following empty slots as DuplicateFrame
        /// allows. A count of 1 or less adds nothing. Frames are gathered first because
        /// DuplicateFrame changes the list.
        /// </summary>
        internal void HoldSelectedFrames(int numFrames)
        {
            ArrayList framesTobeHeld = new ArrayList();
            foreach (AnimationFrame frame in this)
            {
                if (frame.Selected)
                    framesTobeHeld.Add(frame);
            }

            foreach (AnimationFrame frame in framesTobeHeld)
            {
                for (int i = 0; i < numFrames - 1; i++)
                {
                    DuplicateFrame(frame, frame, frame.ClipID, false);
                }
            }
            RebuildFrameIndexesAndClips();
        }

        /// <summary>
        /// Stops counting as soon as a second selected frame turns up.
        /// </summary>
        internal bool MoreThanOneFrameSelected
        {
            get
            {
                int nSelectedFrames = 0;
                foreach (AnimationFrame frame in this)
                {
                    if (frame.Selected)
                        nSelectedFrames++;
                    if (nSelectedFrames > 1)
                        return true;
                }
                return false;
            }
        }

        internal bool FramesSelected
        {
            get
            {
                bool selectedFrames = false;
                foreach (AnimationFrame frame in this)
                {
                    if (frame.Selected)
                    {
                        selectedFrames = true;
                        break;
                    }
                }
                return selectedFrames;
            }
        }

        /// <summary>
        /// Frames of the clip whose capture image was generated automatically and whose ImageID
        /// differs are switched to the new image through the project. Every frame of the clip
        /// reloads its thumbnail, and the first one gets true passed to LoadThumbnailImage.
        /// </summary>
        internal void ChangeImageIDForClip(Guid ClipID, int newImageID)
        {
            bool first = true;
            foreach (AnimationFrame frame in this)
            {
                if (frame.ClipID == ClipID)
                {
                    if (frame.ImageID != newImageID)
                        if (frame.HasAutoGenCaptureImage)
                            PrideNixProject.theProject.ChangeImageID(frame, newImageID, true, true);
                    frame.LoadThumbnailImage(first);
                    first = false;
                }
            }
        }

        /// <summary>
        /// Adds to the selection every frame belonging to a selected clip on this track, without
        /// deselecting anything. It returns those clips.
        /// </summary>
        internal ArrayList ReselectFramesInSelectedClips()
        {
            ArrayList ClipIDs = new ArrayList();
            ArrayList selectedClips = new ArrayList();
            foreach (ZuVideoClip clip in Clips)
            {
                if (clip.Selected && clip.VideoTrackID == VideoTrackID)
                {
                    ClipIDs.Add(clip.ClipID);
                    selectedClips.Add(clip);
                }
            }
            foreach (AnimationFrame frame in this)
            {
                if (ClipIDs.Contains(frame.ClipID))
                {
                    frame.Selected = true;
                }
            }
            return selectedClips;


        }

        /// <summary>
        /// Frames of the clip from frameToSplitAt onward move to a new clip, which copies the
        /// source clip's auto-generation info and speed. This relies on GetFramesFromClip returning
        /// frames in list order. The rebuild then creates the two clips, and the frame selection is
        /// reset to the frames of the selected clips.
        /// </summary>
        internal void SplitClip(AnimationFrame frameToSplitAt)
        {
            ZuVideoClip clip = ClipFromFrame(frameToSplitAt);
            List<AnimationFrame> framesOfClip = GetFramesFromClip(clip);
            ZuVideoClip newClip = Clips.CreateNewClip(VideoTrackID);
            newClip.AutoGenInfo = (AutoGenerateInformation)Utilities.Clone(clip.AutoGenInfo);
            newClip.CapturedImagesAutoGen = clip.CapturedImagesAutoGen;
            newClip.speedAdjust = clip.speedAdjust;
            Guid newClipID = newClip.ClipID;
            bool foundFrame = false;
            foreach (AnimationFrame frame in framesOfClip)
            {
                if (frame == frameToSplitAt)
                    foundFrame = true;
                if (foundFrame)
                    frame.SetClipID(newClipID);
            }

            RebuildFrameIndexesAndClips();
            DeselectFrames();
            ReselectFramesInSelectedClips();

        }

        /// <summary>
        /// Linear search of Clips by the frame's clip ID. A null frame or an ID with no clip gives
        /// null.
        /// </summary>
        internal ZuVideoClip ClipFromFrame(AnimationFrame frame)
        {
            if (frame != null)
            {
                foreach (ZuVideoClip clip in Clips)
                {
                    if (frame.ClipID == clip.ClipID)
                        return clip;
                }
            }
            return null;
        }

        internal ZuVideoClip ClipFromID(Guid ID)
        {
            foreach (ZuVideoClip clip in Clips)
            {
                if (ID == clip.ClipID)
                    return clip;
            }
            return null;
        }

        /// <summary>
        /// Opacity for a frame from its clip's Transparent fades, by Index. Fade-in ramps 0 to 1 over
        /// FadeInFrameCount frames from StartFrame. Example with count 4: StartFrame gives 0, +1
        /// gives 0.25, +4 gives 1. Fade-out mirrors this from EndFrame, and fade-in wins when both
        /// apply. The result is multiplied by the clip's Transparency and clamped to 0..1. A frame
        /// with no clip gives 1.
        /// </summary>
        public float GetFrameTransparencyValue(AnimationFrame frm)
        {
            ZuVideoClip thisClip = ClipFromFrame(frm);
            if (thisClip == null) return 1.0f;
            
            int posForward = frm.Index - thisClip.StartFrame;
            int posBack = thisClip.EndFrame - frm.Index;
            float transparency = 1f;
            if (thisClip.FadeIn && thisClip.FadeInMode == ZuVideoClip.enFadeMode.Transparent && posForward <= thisClip.FadeInFrameCount)
                transparency = 1f - (((float)(thisClip.FadeInFrameCount - posForward)) / thisClip.FadeInFrameCount);
            else if (thisClip.FadeOut && thisClip.FadeOutMode == ZuVideoClip.enFadeMode.Transparent && posBack <= thisClip.FadeOutFrameCount)
                transparency = 1f - (((float)(thisClip.FadeOutFrameCount - posBack)) / thisClip.FadeOutFrameCount);
            transparency = transparency * thisClip.Transparency;
            if (transparency > 1f)
                transparency = 1f;
            else if (transparency < 0f)
                transparency = 0f;
            return transparency;
            
        }

        /// <summary>
        /// Returns a new brush for the clip's colour fade at this frame, or null when the frame has
        /// no clip or the clip has no fades. The caller owns and disposes the brush. Alpha runs
        /// from 255 at the clip's first frame down towards 0 over FadeInFrameCount frames, and from
        /// 0 up to 255 at EndFrame for fade-out. Position or Index is used to match the current
        /// numbering.
        /// </summary>
        public SolidBrush GetFadeBrush(AnimationFrame frame)
        {
            ZuVideoClip thisClip = ClipFromFrame(frame);
            if (thisClip == null) return null;    
            if (thisClip.FadeIn == false && thisClip.FadeOut == false) return null;

            int position;
            if (ShowHiddenFrames)
                position = frame.Position;
            else
                position = frame.Index;

            int inTransparency = 0;
            int outTransparency = 0;
            Color inColor = Color.Transparent;
            Color outColor = Color.Transparent;

            if (thisClip.FadeIn && position - thisClip.StartFrame < thisClip.FadeInFrameCount)
            {
                int posForward = position - thisClip.StartFrame;
                // With a count of 4, the start frame gives (4 - 0) * 63.75 = 255, the next gives
                // 191, and the one after gives 127. Frames from the start plus the count on get no
                // fade-in, because the test above is strict.
                inTransparency = (int)((thisClip.FadeInFrameCount - posForward) * (255 / (double)thisClip.FadeInFrameCount));
                if (inTransparency > 255)
                    inTransparency = 255;
                else if (inTransparency < 0)
                    inTransparency = 0;
                inColor = Color.FromArgb(inTransparency, thisClip.FadeInColour);
            }

            if (thisClip.FadeOut && thisClip.EndFrame - position < thisClip.FadeOutFrameCount)
            {
                int posBack = thisClip.EndFrame - position;
                outTransparency = (int)((thisClip.FadeOutFrameCount - posBack) * (255 / (double)thisClip.FadeOutFrameCount));
                if (outTransparency > 255)
                    outTransparency = 255;
                else if (outTransparency < 0)
                    outTransparency = 0;
                outColor = Color.FromArgb(outTransparency, thisClip.FadeOutColour);
            }

            SolidBrush fadeBrush = null;
            // The fade-in colour wins only when its alpha is larger and fade-in is in colour mode.
            // In every other case the fade-out colour is used, and it stays fully transparent when
            // no fade-out applies.
            if (inTransparency > outTransparency && thisClip.FadeInMode == ZuVideoClip.enFadeMode.Colour)
                fadeBrush = new SolidBrush(inColor);
            else
                fadeBrush = new SolidBrush(outColor);

            return fadeBrush;
        }

        internal bool MultipleClipsSelectedConsecutively
        {
            get { return Clips.MultiSelectedConsecutively; }
        }

        /// <summary>
        /// Ends a fade-in drag on every clip. A clip dragged down to zero frames has its fade-in
        /// switched off altogether.
        /// </summary>
        internal void StopChangingClipFadeIn()
        {
            foreach (ZuVideoClip clip in Clips)
            {
                clip.FadeInChanging = false;
                if (clip.FadeInFrameCount == 0)
                    clip.FadeIn = false;
            }
        }

        internal void StopChangingClipFadeOut()
        {
            foreach (ZuVideoClip clip in Clips)
            {
                clip.FadeOutChanging = false;
                if (clip.FadeOutFrameCount == 0)
                    clip.FadeOut = false;
            }
        }

        internal ZuVideoClip CreateNewClip()
        {

            return Clips.CreateNewClip(VideoTrackID);
        }

        /// <summary>
        /// Includes empty clips, unlike GetSelectedClips and ClipsSelected, which both skip them.
        /// </summary>
        internal ArrayList GetSelectedClipIDs()
        {
            ArrayList selectedClipIDs = new ArrayList();
            foreach (ZuVideoClip clip in Clips)
            {
                if (clip.Selected)
                    selectedClipIDs.Add(clip.ClipID);

            }
            return selectedClipIDs;
        }

        internal List<TimeLineObject> GetSelectedClips()
        {
            List<TimeLineObject> selectedClips = new List<TimeLineObject>();
            foreach (ZuVideoClip clip in Clips)
            {
                if (clip.Selected && clip.IsEmpty == false)
                    selectedClips.Add(clip);

            }
            return selectedClips;
        }

        /// <summary>
        /// Returns, in track order, this track's frames whose clip ID is in the list. A frame is
        /// added once per matching entry, so repeated IDs give repeated frames.
        /// </summary>
        internal ArrayList GetCopiedClipFrames(ArrayList CopiedClipIDs)
        {
            ArrayList copiedFrames = new ArrayList();
            foreach (AnimationFrame frame in this)
            {
                if (frame.VideoTrackID == VideoTrackID)
                {
                    foreach (Guid ID in CopiedClipIDs)
                    {
                        if (frame.ClipID == ID)
                            copiedFrames.Add(frame);
                    }
                }
            }
            return copiedFrames;
        }

        /// <summary>
        /// Clips from other tracks are ignored, and the frames come back in track order, hidden
        /// ones included.
        /// </summary>
        internal ArrayList GetFramesFromClips(List<TimeLineObject> clips)
        {
            ArrayList clipIDs = new ArrayList();
            foreach (ZuVideoClip clip in clips)
            {
                if (clip.VideoTrackID == VideoTrackID)
                    clipIDs.Add(clip.ClipID);
            }
            ArrayList clipFrames = new ArrayList();
            foreach (AnimationFrame frame in this)
            {
                if (clipIDs.Contains(frame.ClipID))
                    clipFrames.Add(frame);
            }
            return clipFrames;
        }

        /// <summary>
        /// Returns null, not an empty list, for a clip on another track, so callers working with a
        /// foreign clip must check for null.
        /// </summary>
        internal List<AnimationFrame> GetFramesFromClip(ZuVideoClip clip)
        {
            if (clip.VideoTrackID != VideoTrackID) return null;
            List<AnimationFrame> clipFrames = new List<AnimationFrame>();
            foreach (AnimationFrame frame in this)
            {
                if (clip.ClipID == frame.ClipID)
                    clipFrames.Add(frame);
            }
            return clipFrames;
        }

        internal List<AnimationFrame> GetVisibleFramesFromClip(ZuVideoClip clip)
        {
            if (clip.VideoTrackID != VideoTrackID) return null;
            List<AnimationFrame> clipFrames = new List<AnimationFrame>();
            foreach (AnimationFrame frame in this)
            {
                if (clip.ClipID == frame.ClipID && frame.IsHidden == false)
                    clipFrames.Add(frame);
            }
            return clipFrames;
        }

        /// <summary>
        /// Re-applies a clip trim while the user drags: the selected clip's frames are shaped to
        /// the trimming clip's start and duration, and empty frames around it are added or removed
        /// so other frames keep their places. It first undoes the previous pass by showing frames
        /// hidden for the trim and replacing trim duplicates with empty frames. Then it pads or
        /// hides frames at the start and at the end. Frames the user hid are left hidden.
        /// </summary>
        internal void UpdateTrimmmingClip2(ZuVideoClip selectedClip, ZuVideoClip trimmingClip)
        {
            List<AnimationFrame> frames = GetFramesFromClip(selectedClip);
            int movedForwardCount = 0;
            int movedBackCount = 0;
            bool foundFirstEmpty = false;
            // Frames shown again before the first frame that was not hidden for the trim are
            // counted in movedForwardCount; those after it are counted in movedBackCount. Each
            // trim duplicate is swapped for an empty frame so its slot stays filled.
            foreach (AnimationFrame frm in frames)
            {
                if (frm.FrameState == AnimationFrame.FrameVisibleState.HiddenForClipTrim)
                {
                    frm.FrameState = AnimationFrame.FrameVisibleState.Visible;
                    if (!foundFirstEmpty) movedForwardCount++;
                    else movedBackCount++;
                }
                else
                {
                    foundFirstEmpty = true;
                    if (frm.FrameState == AnimationFrame.FrameVisibleState.DuplicatedForClipTrim)
                    {
                        LinkedListNode<AnimationFrame> frmNode = FindFrame(frm);
                        if (frmNode != null)
                        {
                            InsertNewEmptyFrame(frmNode);
                        }
                        FrameList.Remove(frmNode);
                    }
                }
            }
            RebuildFrameIndexesAndClips();
            List<AnimationFrame> visibleFrames = GetVisibleFramesFromClip(selectedClip);
            if (visibleFrames.Count == 0) return;
            AnimationFrame firstFrameOfClip = visibleFrames[0];
            AnimationFrame lastFrameOfClip = visibleFrames[visibleFrames.Count - 1];
            LinkedListNode<AnimationFrame> startFrameNode = FrameList.Find(firstFrameOfClip);
            int moveBefore = 0;
            int moveAfter = 0;
            LinkedListNode<AnimationFrame> amove;
            LinkedListNode<AnimationFrame> bmove;

            // Each re-shown leading frame takes one empty frame from just in front of the clip.
            // When there is no empty frame to take, moveBefore counts the shortfall.
            // startFrameNode is not advanced, so each pass looks at the node now in front of the
            // clip.
            for (int firstIndx = 0; firstIndx < movedForwardCount; firstIndx++)
            {
                if (startFrameNode != null)
                {
                    if (startFrameNode.Previous != null)
                    {
                        if (startFrameNode.Value != null)
                        {
                            if (startFrameNode.Previous.Value.IsEmpty)
                            {
                                LinkedListNode<AnimationFrame> prevNode = PrideNixProject.prevVisibleNode(startFrameNode);
                                if (prevNode != null && prevNode.Value.IsEmpty)
                                {
                                    FrameList.Remove(prevNode);
                                }
                                else
                                {
                                    moveBefore++;
                                }
                            }
                        }
                    }
                }
            }

            startFrameNode = FrameList.Find(lastFrameOfClip);

            amove = startFrameNode;

            // Same exchange after the clip for re-shown trailing frames. The shortfall goes into
            // moveAfter and is settled at the end.
            for (int lastIndx = 0; lastIndx < movedBackCount; lastIndx++)
            {
                bmove = PrideNixProject.nextVisibleNode(amove);
                if (bmove != null && bmove.Value.IsEmpty)
                {
                    FrameList.Remove(bmove);
                }
                else
                {
                    moveAfter++;
                }
            }
            RebuildFrameIndexesAndClips();
            visibleFrames = GetVisibleFramesFromClip(selectedClip);
            firstFrameOfClip = visibleFrames[0];
            lastFrameOfClip = visibleFrames[visibleFrames.Count - 1];
            // The clip's first Index is adjusted by the leading shortfall, so it is compared with
            // the start the clip had before this pass. For example, trimming StartFrame 10 against
            // a first Index of 12 with no shortfall puts two copies of the first frame in front of
            // it, each taking the empty frame before it if there is one.
            int firstIndexBeforeMove = firstFrameOfClip.Index - moveBefore;
            if (trimmingClip.StartFrame < firstIndexBeforeMove)
            {
                for (int i = trimmingClip.StartFrame; i < firstIndexBeforeMove; i++)
                {
                    LinkedListNode<AnimationFrame> frmNode = FindFrame(firstFrameOfClip);
                    LinkedListNode<AnimationFrame> frmNodeBefore = PrideNixProject.prevVisibleNode(frmNode);
                    if (frmNodeBefore != null)
                    {
                        if (frmNodeBefore.Value.IsEmpty)
                        {
                            FrameList.Remove(frmNodeBefore);
                        }
                    }
                    firstFrameOfClip = DuplicateFrame(firstFrameOfClip, firstFrameOfClip, firstFrameOfClip.ClipID, true);
                    firstFrameOfClip.FrameState = AnimationFrame.FrameVisibleState.DuplicatedForClipTrim;
                }
            }
            else if (trimmingClip.StartFrame > firstIndexBeforeMove)
            {
                for (int i = 0; i < trimmingClip.StartFrame - firstIndexBeforeMove; i++)
                {
                    // Frames cut from the front are hidden for the trim, or removed if they were
                    // earlier trim duplicates. The empty frames inserted after this keep the
                    // remaining frames at their indexes.
                    if (i < visibleFrames.Count)
                    {
                        if (visibleFrames[i].FrameState == AnimationFrame.FrameVisibleState.DuplicatedForClipTrim)
                            FrameList.Remove(visibleFrames[i]);
                        else
                            visibleFrames[i].FrameState = AnimationFrame.FrameVisibleState.HiddenForClipTrim;
                    }
                }
                LinkedListNode<AnimationFrame> frmNode = FindFrame(firstFrameOfClip);
                if (frmNode != null)
                {
                    for (int i = 0; i < trimmingClip.StartFrame - firstFrameOfClip.Index; i++)
                        InsertNewEmptyFrame(frmNode);
                }
            }

            visibleFrames = GetVisibleFramesFromClip(selectedClip);
            if (visibleFrames.Count == 0) return;
            firstFrameOfClip = visibleFrames[0];
            lastFrameOfClip = visibleFrames[visibleFrames.Count - 1];

            // When the clip shows more frames than the trimming clip's Duration, the extra tail
            // frames are hidden for the trim, or removed if they are duplicates. One empty frame
            // per extra frame is then inserted before the next visible frame. With Duration 5 and
            // 9 visible frames, four frames are hidden and four empty frames keep later content in
            // place.
            if (visibleFrames.Count > trimmingClip.Duration)
            {
                for (int i = trimmingClip.Duration; i < visibleFrames.Count; i++)
                {
                    if (visibleFrames[i].FrameState == AnimationFrame.FrameVisibleState.DuplicatedForClipTrim)
                        FrameList.Remove(visibleFrames[i]);
                    else if (visibleFrames[i].FrameState != AnimationFrame.FrameVisibleState.UserHidden)
                        visibleFrames[i].FrameState = AnimationFrame.FrameVisibleState.HiddenForClipTrim;
                }
                LinkedListNode<AnimationFrame> frmNode = FindFrame(lastFrameOfClip);
                frmNode = PrideNixProject.nextVisibleNode(frmNode);
                for (int i = trimmingClip.Duration; i < visibleFrames.Count; i++)
                {
                    if (frmNode != null)
                        InsertNewEmptyFrame(frmNode);
                }
            }
            else if (visibleFrames.Count < trimmingClip.Duration)
            {
                // A clip shorter than Duration is lengthened one frame at a time. A last frame
                // hidden for the trim is shown again, and otherwise a copy marked as a trim
                // duplicate is added after the last frame. Each frame shown again then takes one
                // following empty frame.
                int amountMovedBack = 0;
                for (int i = visibleFrames.Count; i < trimmingClip.Duration; i++)
                {
                    if (lastFrameOfClip.FrameState == AnimationFrame.FrameVisibleState.HiddenForClipTrim)
                    {
                        lastFrameOfClip.FrameState = AnimationFrame.FrameVisibleState.Visible;
                        amountMovedBack++;
                    }
                    else if (lastFrameOfClip.FrameState != AnimationFrame.FrameVisibleState.UserHidden)
                    {
                        lastFrameOfClip = DuplicateFrame(lastFrameOfClip, lastFrameOfClip, lastFrameOfClip.ClipID, false);
                        lastFrameOfClip.FrameState = AnimationFrame.FrameVisibleState.DuplicatedForClipTrim;
                    }
                }
                LinkedListNode<AnimationFrame> amove2 = FindFrame(lastFrameOfClip);
                for (int i = 0; i < amountMovedBack; i++)
                {
                    LinkedListNode<AnimationFrame> frmNode = PrideNixProject.nextVisibleNode(amove2);
                    if (frmNode != null)
                    {
                        if (frmNode.Value.IsEmpty)
                        {
                            FrameList.Remove(frmNode);
                        }
                    }
                }

            }
            RebuildFrameIndexesAndClips();
            frames = GetFramesFromClip(selectedClip);
            if (frames.Count == 0) return;
            firstFrameOfClip = frames[0];
            lastFrameOfClip = frames[frames.Count - 1];

            // Settles the trailing shortfall: up to moveAfter empty frames directly after the
            // clip's last frame, hidden ones included, are removed.
            LinkedListNode<AnimationFrame> lastFrameOfClipNode = FrameList.Find(lastFrameOfClip);
            for (int i = 0; i < moveAfter; i++)
            {
                LinkedListNode<AnimationFrame> frmNode = PrideNixProject.nextVisibleNode(lastFrameOfClipNode);
                if (frmNode != null)
                {
                    if (frmNode.Value.IsEmpty)
                    {
                        FrameList.Remove(frmNode);
                    }
                }
            }
            RebuildFrameIndexesAndClips();
        }

        internal void GetFirstFrameOfClip(Guid ClipID, out AnimationFrame firstFrameOfClip, out AnimationFrame lastFrameOfClip)
        {
            AnimationFrame firstVisibleFrameOfClip;
            AnimationFrame lastVisibleFrameOfClip;
            GetFirstFrameOfClip(ClipID, out firstFrameOfClip, out lastFrameOfClip, out firstVisibleFrameOfClip, out lastVisibleFrameOfClip);
        }

        internal void GetFirstLastVisbleFrameOfClip(Guid ClipID, out AnimationFrame firstVisibleFrameOfClip, out AnimationFrame lastVisibleFrameOfClip)
        {
            AnimationFrame firstFrameOfClip;
            AnimationFrame lastFrameOfClip;
            GetFirstFrameOfClip(ClipID, out firstFrameOfClip, out lastFrameOfClip, out firstVisibleFrameOfClip, out lastVisibleFrameOfClip);
        }

        /// <summary>
        /// One pass over the track finds the first and last frame of the clip, and the first and
        /// last of its non-hidden frames. Any of the four stays null when there is no such frame.
        /// </summary>
        void GetFirstFrameOfClip(Guid ClipID, out AnimationFrame firstFrameOfClip, out AnimationFrame lastFrameOfClip, out AnimationFrame firstVisibleFrameOfClip, out AnimationFrame lastVisibleFrameOfClip)
        {
            firstFrameOfClip = null;
            lastFrameOfClip = null;
            lastVisibleFrameOfClip = null;
            firstVisibleFrameOfClip = null;
            foreach (AnimationFrame frame in this)
            {
                if (frame.ClipID == ClipID)
                {
                    if (firstFrameOfClip == null)
                        firstFrameOfClip = frame;
                    if (firstVisibleFrameOfClip == null && frame.IsHidden == false)
                        firstVisibleFrameOfClip = frame;
                    lastFrameOfClip = frame;
                    if (frame.IsHidden == false)
                        lastVisibleFrameOfClip = frame;
                }
            }
        }

        /// <summary>
        /// The trimming clip must have at least one frame, because its first frame's Position is
        /// read straight away. The original start is StartFrame minus StartTrimmedAmount. For
        /// example, StartFrame 8 with 2 trimmed gives 6, and with EndFrame 12 only hidden frames of
        /// the selected clip at offsets 3 to 5 from the trimming clip's first Position are
        /// recorded.
        /// </summary>
        internal void StartTrimmingClips(ZuVideoClip trimmingClip, ZuVideoClip selectedClip)
        {
            AnimationFrame firstFrameOfClip;
            AnimationFrame secondFrameOfClip;
            GetFirstFrameOfClip(trimmingClip.ClipID, out firstFrameOfClip, out secondFrameOfClip);
            int indxOfTrimmClip = firstFrameOfClip.Position;
            int origClipStartIndx = selectedClip.StartFrame - selectedClip.StartTrimmedAmount;

            TrimClipHidFramePositions.Clear();
            foreach (AnimationFrame frame in this)
            {
                int posMinusClipPosition = frame.Position - indxOfTrimmClip;
                if (frame.ClipID == selectedClip.ClipID && frame.IsHidden == true
                    && (posMinusClipPosition > (selectedClip.StartFrame - origClipStartIndx))
                    && (posMinusClipPosition < (selectedClip.EndFrame - origClipStartIndx)))
                {
                    TrimClipHidFramePositions.Add((int)frame.Position);
                }
            }

        }

        /// <summary>
        /// Checks each non-empty clip's fade-in grab area before its fade-out area. The first hit
        /// marks that fade as changing and saves a project undo step, so the state from before the
        /// drag can be restored. It then reports which drag started, or None if no grab area
        /// contains the point.
        /// </summary>
        internal TimelineMouseMoveAction CheckForClipFadeChangeStarting(Point Location)
        {
            foreach (ZuVideoClip clip in Clips)
            {
                if (clip.IsEmpty == false)
                {
                    if (clip.FadeIn)
                    {
                        RectangleF grabRect = clip.FadeInGrabRect;
                        if (grabRect.Contains(Location))
                        {
                            clip.FadeInChanging = true;
                            PrideNixProject.theProject.SaveStateForUndo(UndoActionType.EditClips, LocalizeTools.GetString("urChangeClipFadeIn"), null);
                            return TimelineMouseMoveAction.VideoFadeInChanging;
                        }
                    }
                    if (clip.FadeOut)
                    {
                        RectangleF grabRect = clip.FadeOutGrabRect;
                        if (grabRect.Contains(Location))
                        {
                            clip.FadeOutChanging = true;
                            PrideNixProject.theProject.SaveStateForUndo(UndoActionType.EditClips, LocalizeTools.GetString("urChangeClipFadeOut"), null);
                            return TimelineMouseMoveAction.VideoFadeOutChanging;
                        }
                    }
                }
            }
            return TimelineMouseMoveAction.None;
        }

        /// <summary>
        /// Sets the fade-in length of the first clip being dragged from the cursor Index. For
        /// example, StartFrame 10 with the cursor at 13 gives 13 - 10 + 2 = 5 frames, and counts
        /// below 0 are raised to 0. It returns false when no fade-in drag is active.
        /// </summary>
        internal bool UpdateClipFadeIn(int currentIndx)
        {
            foreach (ZuVideoClip clip in Clips)
            {
                if (clip.FadeInChanging)
                {
                    clip.FadeInFrameCount = currentIndx - clip.StartFrame + 2;
                    if (clip.FadeInFrameCount < 0)
                        clip.FadeInFrameCount = 0;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Fade-out length is measured back from EndFrame: EndFrame 20 with the cursor at 15 gives
        /// 20 - 15 - 1 = 4. Negative results are raised to 0.
        /// </summary>
        internal bool UpdateClipsFadeOut(int currentIndx)
        {
            foreach (ZuVideoClip clip in Clips)
            {
                if (clip.FadeOutChanging)
                {
                    clip.FadeOutFrameCount = clip.EndFrame - currentIndx - 1;
                    if (clip.FadeOutFrameCount < 0)
                        clip.FadeOutFrameCount = 0;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Highlights each fade whose hover area holds the point and gathers its repaint rectangle.
        /// Scanning stops at the first grab area hit, and overGrabRect reports that hit. Highlights
        /// set here stay on until ResetFadeHoverEffects clears them.
        /// </summary>
        internal Rectangle[] CheckCursorOverClipFade(out bool overGrabRect, Point Location)
        {
            ArrayList invalRects = new ArrayList();
            overGrabRect = false;
            foreach (ZuVideoClip clip in Clips)
            {
                if (clip.FadeIn)
                {
                    RectangleF hoverRect = clip.FadeInHoverRect;
                    if (hoverRect.Contains(Location))
                    {
                        clip.FadeInHighLighted = true;
                        invalRects.Add(clip.FadeInInvalidateRect);
                        RectangleF grabRect = clip.FadeInGrabRect;
                        if (grabRect.Contains(Location))
                        {
                            overGrabRect = true;
                            break;
                        }
                    }
                }
                if (clip.FadeOut)
                {
                    RectangleF hoverRect = clip.FadeOutHoverRect;
                    if (hoverRect.Contains(Location))
                    {
                        clip.FadeOutHighLighted = true;
                        invalRects.Add(clip.FadeOutInvalidateRect);
                        RectangleF grabRect = clip.FadeOutGrabRect;
                        if (grabRect.Contains(Location))
                        {
                            overGrabRect = true;
                            break;
                        }
                    }
                }
            }

            return Utilities.FillRectArray(invalRects);
        }

        /// <summary>
        /// Finds the non-empty clip under curFrmIndx and builds clone clips with 12-frame fades to
        /// preview a cross-fade. The cursor in the right half fades out this clip and fades in the
        /// next visible clip; otherwise this clip fades in and the previous one fades out. A clone
        /// is replaced only when the clip under it changes. The method returns true while over a
        /// clip and moves the second cursor through GetFrameAtIndx.
        /// </summary>
        internal bool DragFadeObjectOverClips(int curFrmIndx, ref FadeDrag draggingFade)
        {
            if (draggingFade == null)
                draggingFade = new FadeDrag();
            foreach (ZuVideoClip clip in Clips)
            {
                if (clip.IsEmpty == false)
                {
                    if (curFrmIndx <= clip.EndFrame && curFrmIndx >= clip.StartFrame)
                    {
                        //calc pos left and right
                        int posToRight = curFrmIndx - clip.StartFrame;
                        // For a clip at 10 to 19 with the cursor at 16, posToRight is 6 and
                        // posToLeft is 3, so the fade goes on the clip's end. A tie picks the
                        // fade-in at the clip's start.
                        int posToLeft = clip.EndFrame - curFrmIndx;
                        //get clip
                        AnimationFrame frame = GetFrameAtIndx(curFrmIndx);
                        ZuVideoClip curClip = Clips.GetClipFromID(frame.ClipID);
                        //decide on in or out
                        if (posToRight > posToLeft)
                        {
                            if ((draggingFade.FadeOutObject is ZuVideoClip) == false)
                            {
                                draggingFade.FadeOutObject = (ZuVideoClip)Utilities.Clone(curClip);
                            }
                            else if (curClip.ClipID != (Guid)draggingFade.FadeOutObject.ID)
                            {
                                draggingFade.FadeOutObject = (ZuVideoClip)Utilities.Clone(curClip);
                            }
                            ZuVideoClip nextClip = Clips.GetNextVisibleClip(curClip);
                            if (nextClip != null && nextClip.IsEmpty == false)
                            {
                                if ((draggingFade.FadeInObject is ZuVideoClip) == false)
                                {
                                    draggingFade.FadeInObject = (ZuVideoClip)Utilities.Clone(nextClip);
                                }
                                else if (nextClip.ClipID != (Guid)draggingFade.FadeInObject.ID)
                                {
                                    draggingFade.FadeInObject = (ZuVideoClip)Utilities.Clone(nextClip);
                                }
                            }
                            else
                                draggingFade.FadeInObject = null;
                        }
                        else
                        {
                            if ((draggingFade.FadeInObject is ZuVideoClip) == false)
                            {
                                draggingFade.FadeInObject = (ZuVideoClip)Utilities.Clone(curClip);
                            }
                            else if (curClip.ClipID != (Guid)draggingFade.FadeInObject.ID)
                            {
                                draggingFade.FadeInObject = (ZuVideoClip)Utilities.Clone(curClip);
                            }
                            ZuVideoClip prevClip = Clips.GetPreviousVisibleClip(curClip);
                            if (prevClip != null && prevClip.IsEmpty == false)
                            {
                                if ((draggingFade.FadeOutObject is ZuVideoClip) == false)
                                {
                                    draggingFade.FadeOutObject = (ZuVideoClip)Utilities.Clone(prevClip);
                                }
                                else if (prevClip.ClipID != (Guid)draggingFade.FadeOutObject.ID)
                                {
                                    draggingFade.FadeOutObject = (ZuVideoClip)Utilities.Clone(prevClip);
                                }
                            }
                            else
                                draggingFade.FadeOutObject = null;
                        }
                        // Every drag step resets the previewed fades to 12 frames. Only
                        // DropFadeOnClips writes them to the real clips.
                        if (draggingFade.FadeOutObject != null)
                        {
                            draggingFade.FadeOutObject.FadeOut = true;
                            draggingFade.FadeOutObject.FadeOutFrameCount = 12;
                        }
                        if (draggingFade.FadeInObject != null)
                        {
                            draggingFade.FadeInObject.FadeIn = true;
                            draggingFade.FadeInObject.FadeInFrameCount = 12;
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Copies the fade-in and fade-out settings from the dragged clones to the clips with the
        /// same IDs, taking only clones that belong to this track.
        /// </summary>
        internal void DropFadeOnClips(FadeDrag draggingFade)
        {
            foreach (ZuVideoClip clip in Clips)
            {
                if (draggingFade.FadeInObject is ZuVideoClip && ((ZuVideoClip)draggingFade.FadeInObject).VideoTrackID == VideoTrackID)
                    if (clip.ClipID == (Guid)draggingFade.FadeInObject.ID)
                    {
                        clip.FadeIn = draggingFade.FadeInObject.FadeIn;
                        clip.FadeInFrameCount = draggingFade.FadeInObject.FadeInFrameCount;
                    }
                if (draggingFade.FadeOutObject is ZuVideoClip && ((ZuVideoClip)draggingFade.FadeOutObject).VideoTrackID == VideoTrackID)
                    if (clip.ClipID == (Guid)draggingFade.FadeOutObject.ID)
                    {
                        clip.FadeOut = draggingFade.FadeOutObject.FadeOut;
                        clip.FadeOutFrameCount = draggingFade.FadeOutObject.FadeOutFrameCount;
                    }
            }
        }

        /// <summary>
        /// Also clears frame selection, because selecting a clip selects its frames.
        /// </summary>
        internal void DeselectClips()
        {
            foreach (ZuVideoClip clip in Clips)
            {
                clip.Selected = false;
            }
            DeselectFrames();
        }

        /// <summary>
        /// Grab zones are 10 pixels wide and as tall as the track. One is centred on the left edge
        /// of the clip's first frame, and the other on the left edge of the frame after EndFrame,
        /// which is the clip's right edge. Only selected non-empty clips are tested, with the end
        /// zone before the start zone.
        /// </summary>
        internal ZuVideoClip FindClipGrabEndorStart(Point p, out bool clipEnd, int TrackIndx)
        {
            foreach (ZuVideoClip clip in Clips)
            {
                if (clip.Selected && clip.IsEmpty == false)
                {
                    int endIndx = clip.EndFrame + 1;
                    RectangleF endGrabRect = new RectangleF(AnimationFrame.FrameLeftEdge(endIndx) - 5, (float)PrideNixProject.theProject.TopOfVideoTrack(TrackIndx), 10f, this.Height);
                    if (endGrabRect.Contains(p))
                    {
                        clipEnd = true;
                        return clip;
                    }
                    int startIndx = clip.StartFrame;
                    RectangleF startGrabRect = new RectangleF(AnimationFrame.FrameLeftEdge(startIndx) - 5, (float)PrideNixProject.theProject.TopOfVideoTrack(TrackIndx), 10f, this.Height);
                    if (startGrabRect.Contains(p))
                    {
                        clipEnd = false;
                        return clip;
                    }
                }
            }
            clipEnd = false;
            return null;
        }

        internal void DrawClipFades(Graphics g, Rectangle VisibleArea, Point curMousePos, TimelineMouseMoveAction curMouseMoveAction, FadeDrag fadeDrag)
        {
            foreach (ZuVideoClip clip in Clips)
            {
                clip.DrawFades(g, VisibleArea, curMousePos, curMouseMoveAction, fadeDrag);
            }
        }

        /// <summary>
        /// Zoomed-out view: each clip draws its own block. While a trim is in progress on this
        /// track, a dashed red box covers the trimming clip's range from StartFrame to EndFrame
        /// inclusive. A zigzag hatch marks the stretch from the selected clip's EndOfOrignalFrames
        /// to the trimming clip's end.
        /// </summary>
        internal void DrawFrameClips(Graphics g, ZuVideoClip trimmingClip, ZuVideoClip selectedClip, int StartIndx, int EndIndx, int TrackIndx)
        {
            //we are zoomed out, but need to show clip start and end. Draw the frames with space between
            //each clip.
            if (referenceOnly)
            {
                SolidBrush lightRedBrush = new SolidBrush(Color.FromArgb(128, Color.Red));
                Rectangle visAreaRect = new Rectangle((int)AnimationFrame.FrameLeftEdge(StartIndx), PrideNixProject.theProject.TopOfVideoTrack(TrackIndx), (int)((EndIndx - StartIndx + 2) * AnimationFrame.FrameWidth), Height);
                g.FillRectangle(lightRedBrush, visAreaRect);
                lightRedBrush.Dispose();
            }

            foreach (ZuVideoClip clip in Clips)
            {
                clip.DrawClipOnTimeline(g);
            }

            if (trimmingClip != null)
            {
                if (selectedClip != null)
                {
                    if (trimmingClip.VideoTrackID == this.VideoTrackID && selectedClip.VideoTrackID == this.VideoTrackID)
                    {
                        RectangleF innerTrimRect = new RectangleF(AnimationFrame.FrameLeftEdge(trimmingClip.StartFrame) + 2.0F, PrideNixProject.theProject.TopOfVideoTrack(TrackIndx) + 4, (int)(AnimationFrame.FrameWidth * (trimmingClip.EndFrame - trimmingClip.StartFrame + 1)) - 2.0F, (float)Height);

                        RectangleF amountLostRect = RectangleF.Empty;
                        if (selectedClip != null)
                        {
                            amountLostRect = new RectangleF(AnimationFrame.FrameLeftEdge(selectedClip.EndOfOrignalFrames) + 2.0F, PrideNixProject.theProject.TopOfVideoTrack(TrackIndx) + 4, (int)(AnimationFrame.FrameWidth * (trimmingClip.EndFrame - selectedClip.EndOfOrignalFrames)) - 2.0F, (float)Height);
                        }
                        Pen trimPen = new Pen(Color.Red, 1.0F);
                        trimPen.DashStyle = DashStyle.Dash;
                        g.DrawRectangle(trimPen, innerTrimRect.X, innerTrimRect.Y, innerTrimRect.Width, innerTrimRect.Height);
                        trimPen.Dispose();
                        SolidBrush solidBrush = new SolidBrush(Color.FromArgb(70, 255, 0, 0));
                        g.FillRectangle(solidBrush, innerTrimRect);
                        solidBrush.Dispose();
                        if (selectedClip.EndOfOrignalFrames != -1)
                        {
                            if (amountLostRect != Rectangle.Empty)
                            {
                                HatchBrush solidBrush2 = new HatchBrush(HatchStyle.ZigZag, Color.FromArgb(60, Color.LightBlue), Color.FromArgb(0, 0, 0, 0));
                                g.FillRectangle(solidBrush2, amountLostRect);
                                solidBrush2.Dispose();
                            }
                        }
                    }
                }
            }
            
            if (Hidden)
            {
                using (HatchBrush hatchBrush = new HatchBrush(HatchStyle.BackwardDiagonal, Color.FromArgb(128, Color.Red), Color.Transparent))
                {
                    Rectangle visAreaRect = new Rectangle((int)AnimationFrame.FrameLeftEdge(StartIndx), PrideNixProject.theProject.TopOfVideoTrack(TrackIndx), (int)((EndIndx - StartIndx + 2) * AnimationFrame.FrameWidth), Height);
                    g.FillRectangle(hatchBrush, visAreaRect);
                }
            }
        }

        /// <summary>
        /// Draws the clip's fade over a frame being rendered. In colour mode the fade brush is
        /// painted through a full-frame ARGB bitmap when its alpha is above zero. In PreviousClip
        /// fade-in mode, the previous visible clip's last visible frame is drawn on top with an
        /// opacity that falls from 1 at the clip's first frame. The preview flag picks preview or
        /// production images.
        /// </summary>
        internal void ApplyFade(AnimationFrame frame, Graphics g, Size FrameSize, bool preview)
        {
            ZuVideoClip thisClip = ClipFromFrame(frame);
            if (thisClip == null) return;
            if (thisClip.FadeIn == false && thisClip.FadeOut == false) return;
            
            SolidBrush fadeBrush = GetFadeBrush(frame);
            if (thisClip.FadeInMode == ZuVideoClip.enFadeMode.Colour ||
                thisClip.FadeOutMode == ZuVideoClip.enFadeMode.Colour)
            {
                if (fadeBrush != null)
                {
                    if (fadeBrush.Color.A > 0)
                    {
                        Bitmap tmpImg = new Bitmap(FrameSize.Width, FrameSize.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                        Graphics tmpg = Graphics.FromImage(tmpImg);
                        tmpg.FillRectangle(fadeBrush, 0, 0, FrameSize.Width, FrameSize.Height);
                        tmpg.Dispose();
                        g.DrawImageUnscaledAndClipped(tmpImg, new Rectangle(0, 0, FrameSize.Width, FrameSize.Height));
                        tmpImg.Dispose();
                    }
                    fadeBrush.Dispose();
                    return;
                }
            }
            else if (thisClip.FadeInMode == ZuVideoClip.enFadeMode.PreviousClip)
            {
                // This uses the same alpha ramp as GetFadeBrush: with a count of 4, frames 0, 1
                // and 2 of the clip draw the previous clip at opacity 1, 0.75 and 0.5.
                int position;
                if (PrideNixProject.theProject.ShowHiddenFrames)
                    position = frame.Position;
                else
                    position = frame.Index;

                int inTransparency = 0;

                if (thisClip.FadeIn && position - thisClip.StartFrame < thisClip.FadeInFrameCount)
                {
                    int posForward = position - thisClip.StartFrame;
                    inTransparency = (int)((thisClip.FadeInFrameCount - posForward) * (255 / (double)thisClip.FadeInFrameCount));
                    if (inTransparency > 255)
                        inTransparency = 255;
                    else if (inTransparency < 0)
                        inTransparency = 0;

                    ZuVideoClip prevClip = Clips.GetPreviousVisibleClip(frame.ClipID);
                    if (prevClip != null)
                    {
                        if (preview)
                            prevClip.LastVisibleFrame.DrawFrameBitmap(g, new Rectangle(0, 0, FrameSize.Width, FrameSize.Height), new Rectangle(0, 0, FrameSize.Width, FrameSize.Height),
                                AnimationFrame.FrameImageType.Preview, inTransparency / 255f);
                        else
                            prevClip.LastVisibleFrame.DrawFrameBitmap(g, new Rectangle(0, 0, FrameSize.Width, FrameSize.Height), new Rectangle(0, 0, FrameSize.Width, FrameSize.Height),
                                AnimationFrame.FrameImageType.Production, inTransparency / 255f);
                    }
                }
            }

        }

        /// <summary>
        /// Splitting is refused on a frame that already starts any clip, compared by Position or
        /// Index to match the current numbering.
        /// </summary>
        internal bool CheckClipSplittingAllowed(AnimationFrame frame)
        {
            bool startOfClip = false;
            foreach (ZuVideoClip clip in Clips)
            {
                if (ShowHiddenFrames)
                {
                    startOfClip = startOfClip || (frame.Position == clip.StartFrame);
                }
                else
                {
                    startOfClip = startOfClip || (frame.Index == clip.StartFrame);
                }
            }
            return !startOfClip;
        }

        /// <summary>
        /// Works only on clips of this track; otherwise it returns null. Shift-click selects the
        /// range of clips between the anchor and the clicked one in sorted order. Control-click
        /// toggles a selected clip off unless it was a right-click or dontDeselect is set. The
        /// clicked clip is returned when it ends up selected, and null otherwise.
        /// </summary>
        internal ZuVideoClip SelectClip(ZuVideoClip theClip, bool onRightClick, Keys ModifierKeys, out bool deSelectedOthers, bool dontDeselect)
        {
            if (theClip.VideoTrackID != this.VideoTrackID)
            {
                deSelectedOthers = false;
                return null;
            }
            // Sorting first makes the IndexOf positions used for the shift range and the anchor
            // follow the collection's sort order.
            Clips.Sort();
            if (ModifierKeys == Keys.Shift)
            {
                int newIndx = -1;
                newIndx = Clips.IndexOf(theClip);
                if (ClipGroupSelectStartIndx == -1)
                {
                    ClipGroupSelectStartIndx = newIndx;
                }
                int endIndx = Math.Max(newIndx, ClipGroupSelectStartIndx);
                int startIndx = Math.Min(newIndx, ClipGroupSelectStartIndx);
                for (int i = 0; i < Clips.Count; i++)
                {
                    if (i >= startIndx && i <= endIndx)
                    {
                        Clips[i].Selected = true;
                    }
                    else
                        Clips[i].Selected = false;
                }
            }
            Guid clipid = theClip.ClipID;
            deSelectedOthers = false;
            // This is read after the shift range is applied, so a shift-clicked clip counts as
            // already selected, and the loop below does not clear the range it just built.
            bool wasSelected = theClip.Selected;
            ZuVideoClip clipToReturn = null;
            foreach (ZuVideoClip clip in Clips)
            {
                if (clip.ClipID == clipid)
                {
                    if (clip.Selected && ModifierKeys == Keys.Control && !onRightClick && dontDeselect == false)
                        clip.Selected = false;
                    else
                    {
                        clip.Selected = true;
                        clipToReturn = clip;
                        ClipGroupSelectStartIndx = Clips.IndexOf(theClip);
                    }
                }
                else
                {
                    // Without Control, a click on an unselected clip clears every other clip.
                    // Clicking a clip that is already selected keeps the multi-selection, for
                    // example so it can be dragged.
                    if (ModifierKeys != Keys.Control && dontDeselect == false)
                    {
                        if (wasSelected == false)
                        {
                            clip.Selected = false;
                        }
                    }
                }
            }
            // A plain click that newly selects a clip clears the frame selection, and
            // deSelectedOthers tells the caller to clear other tracks too.
            if (ModifierKeys != Keys.Control && ModifierKeys != Keys.Shift && wasSelected == false)
            {
                DeselectFrames();
                deSelectedOthers = true;
            }
            return clipToReturn;
        }

        /// <summary>
        /// Gives every empty frame the ID of the last empty clip in the collection. Empty stretches
        /// then share one ID going into a rebuild, which still splits stretches separated by
        /// content and gives the later ones new unique IDs.
        /// </summary>
        private void JoinAllEmptyClips()
        {
            Guid selID = Guid.Empty;
            foreach (ZuVideoClip clip in Clips)
            {
                if (clip.IsEmpty)
                    selID = (Guid)clip.ID;
            }
            if (selID != Guid.Empty)
            { 
                foreach (AnimationFrame frame in this)
                {
                    if (frame.IsEmpty)
                        frame.SetClipID(selID);
                }
            }
        }

        /// <summary>
        /// Needs at least two selected non-empty clips. Every frame from the first visible frame of
        /// the first selected clip to the last visible frame of the last one takes the first clip's
        /// ID. That includes frames of unselected clips and empty frames lying between them.
        /// </summary>
        internal void JoinSelectedClips()
        {
            List<TimeLineObject> clips = GetSelectedClips();
            clips.Sort();
            if (clips.Count < 2) return;
            AnimationFrame firstFrameOfSelectedClips = null;
            AnimationFrame lastFrameOfSelectedClips = null;
            foreach (ZuVideoClip clip in clips)
            {
                if (clip.Selected && firstFrameOfSelectedClips == null)
                    firstFrameOfSelectedClips = clip.FirstVisibleFrame;
                if (clip.Selected && firstFrameOfSelectedClips != null)
                    lastFrameOfSelectedClips = clip.LastVisibleFrame;
            }
            bool foundFirst = false;
            foreach (AnimationFrame frame in this)
            {
                if (frame == firstFrameOfSelectedClips)
                    foundFirst = true;
                if (foundFirst)
                    frame.SetClipID((Guid)clips[0].ID);
                if (frame == lastFrameOfSelectedClips)
                    break;
            }
            RebuildFrameIndexesAndClips();
        }

        /// <summary>
        /// Inserts numFrames empty frames before the frame at the given visible Index; nothing
        /// happens if no frame has that Index. It does not rebuild and does not move sounds or
        /// titles.
        /// </summary>
        internal void InsertEmptyFrames(int indx, int numFrames)
        {
            AnimationFrame frm = GetFrameAtIndx(indx);
            if (frm == null)
                return;
            LinkedListNode<AnimationFrame> frmNode = FrameList.Find(frm);
            for (int i = 0; i < numFrames; i++)
            {
                InsertNewEmptyFrame(frmNode);
            }
        }

        internal ZuVideoClip InsertBlankFrames(Size PreviewFrameSize, int index, Image blankFrame, int numFrames)
        {
            List<AnimationFrame> framesToAdd = new List<AnimationFrame>();
            Guid newClipID = CreateNewClip().ClipID;
            AnimationFrame newFrame = AddNewFrame(blankFrame, newClipID);
            newFrame.SetCaptureImageAutoGen(true);
            framesToAdd.Add(newFrame);
            AnimationFrame destFrame = GetFrameAtIndx(index);
            PrideNixProject.theProject.MoveFrames(framesToAdd, destFrame, PrideNixProject.MoveFramesActions.Move);
            PrideNixProject.theProject.MoveSoundsAlong(index, numFrames, true);
            PrideNixProject.theProject.MoveTitlesAlong(index, numFrames, true);
            for (int i = 0; i < numFrames - 1; i++)
            {
                DuplicateFrame(newFrame, newFrame, newClipID, false);
            }
            RebuildFrameIndexesAndClips();
            return Clips.GetClipFromID(newClipID);
        }

        /// <summary>
        /// A clip not yet in the collection is re-bound to this track and added as it is. An
        /// existing one, found by ID, has the backup's data copied into it.
        /// </summary>
        internal void RestoreBackupClip(ZuVideoClip clip)
        {
            if (Clips.Contains(clip) == false)
            {
                clip.VideoTrackID = VideoTrackID;
                Clips.Add(clip);
            }
            else
            {
                Clips.GetClipFromID(clip.ClipID).CopyClipData(clip, false);
            }
        }

        public ArrayList ResetFadeHoverEffects()
        {
            ArrayList invalRects = new ArrayList();
            foreach (ZuVideoClip clip in Clips)
            {
                if (clip.FadeInHighLighted)
                {
                    clip.FadeInHighLighted = false;
                    invalRects.Add(clip.FadeInInvalidateRect);
                }
                if (clip.FadeOutHighLighted)
                {
                    clip.FadeOutHighLighted = false;
                    invalRects.Add(clip.FadeOutInvalidateRect);
                }
            }
            return invalRects;
        }

        internal ZuVideoClip GetTitleBackgroundClip(ZuTitle theTitle)
        {
            foreach (ZuVideoClip clip in Clips)
            {
                if (clip.StartFrame == theTitle.StartFrame && 
                    clip.EndFrame == theTitle.EndFrame - 1 &&
                    clip.CapturedImagesAutoGen)
                    return clip;
            }
            return null;
        }

        /// <summary>
        /// Counts selected clips that hold content. Empty gap clips are never counted.
        /// </summary>
        public int ClipsSelected
        {
            get
            {
                int clipsSelected = 0;
                foreach (ZuVideoClip cliper in Clips)
                {
                    if (cliper.Selected && cliper.IsEmpty == false)
                        clipsSelected++;
                }
                return clipsSelected;
            }
        }

        /// <summary>
        /// Clip undo and redo only restore clip data, so the track is rebuilt to bring frame
        /// indexes and clip boundaries back in line.
        /// </summary>
        internal bool UndoClipAction()
        {
            bool retval = Clips.Undo();
            RebuildFrameIndexesAndClips();
            return retval;
        }

        internal bool RedoClipAction()
        {
            bool retval = Clips.Redo();
            RebuildFrameIndexesAndClips();
            return retval;
        }

        /// <summary>
        /// Clips on other tracks are skipped. Each clip being cut is made invisible and its frames
        /// are set to the HiddenForCut state, so the cut can be reversed before it is made
        /// permanent.
        /// </summary>
        internal void HideClipsForCut(List<TimeLineObject> clipsToDelete)
        {
            foreach (ZuVideoClip clip in clipsToDelete)
            {
                if (clip.VideoTrackID != this.VideoTrackID) continue;
                clip.Visible = false;
                List<AnimationFrame> frames = GetFramesFromClip(clip);
                PrideNixProject.ChangeStateOfFrames(frames, AnimationFrame.FrameVisibleState.HiddenForCut);
            }
            RebuildFrameIndexesAndClips();
        }

        /// <summary>
        /// Titles are looked up before the clips are removed, since the lookup goes through the
        /// clip. The frames are then removed through DeleteSelectedFrames, so this relies on the
        /// clips' frames being selected, as ReselectFramesInSelectedClips arranges.
        /// </summary>
        internal void DeleteSelectedClips(ArrayList clipsToDelete, bool permanent, bool replaceWithEmpty)
        {
            ArrayList titlesToDelete = new ArrayList();
            foreach (ZuVideoClip clip in clipsToDelete)
            {
                if (clip.VideoTrackID != this.VideoTrackID) continue;
                if (clip.CapturedImagesAutoGen)
                {
                    ZuTitle clipTitle = Titles.GetClipTitle(clip);
                    if (clipTitle != null)
                        titlesToDelete.Add(clipTitle);
                }
            }
            foreach (ZuVideoClip clip in clipsToDelete)
            {
                if (clip.VideoTrackID != this.VideoTrackID) continue;
                Clips.Remove(clip);
            }
            if (!replaceWithEmpty)
            {
                if (titlesToDelete.Count > 0)
                    PrideNixProject.theProject.SaveStateForUndo(UndoActionType.EditTitles, "", null);
                foreach (ZuTitle title in titlesToDelete)
                {
                    Titles.RemoveAndDispose(title, true);
                }
            }
            DeleteSelectedFrames(permanent, replaceWithEmpty);
        }

        /// <summary>
        /// Removes the whole run of empty frames around the given one, closing the gap so the
        /// following content moves left. Hidden frames along the way are passed over by
        /// prevVisibleNode and nextVisibleNode and stay. Non-empty or virtual frames are ignored.
        /// The starting frame is collected by both walks, and the second Remove of it finds
        /// nothing.
        /// </summary>
        internal void DeleteEmptyClip(AnimationFrame frame)
        {
            if (frame.IsEmpty == false || frame.IsVirtual) return;
            List<AnimationFrame> emptyFrames = new List<AnimationFrame>();
            LinkedListNode<AnimationFrame> currNode = FrameList.Find(frame);
            do
            {
                if (currNode != null)
                {
                    if (currNode.Value != null)
                    {
                        if (currNode.Value.IsEmpty)
                            emptyFrames.Add(currNode.Value);
                    }
                }
                currNode = PrideNixProject.prevVisibleNode(currNode);
            }
            while (currNode != null && currNode.Value != null && currNode.Value.IsEmpty);
            currNode = FrameList.Find(frame);
            do
            {
                if (currNode != null)
                {
                    if (currNode.Value != null)
                    {
                        if (currNode.Value.IsEmpty)
                            emptyFrames.Add(currNode.Value);
                    }
                }
                currNode = PrideNixProject.nextVisibleNode(currNode);
            }
            while (currNode != null && currNode.Value != null && currNode.Value.IsEmpty);
            foreach (AnimationFrame emptyFrame in emptyFrames)
            {
                if(frame.IsEmpty)
                    FrameList.Remove(emptyFrame);
            }
            RebuildFrameIndexesAndClips();
        }

        internal void SaveClipsForUndo()
        {
            Clips.SaveStateForUndo();
        }

        internal void SaveClipsForRedo()
        {
            Clips.SaveStateForRedo();
        }

        /// <summary>
        /// Sets DraggingImage on each selected non-empty frame and returns those frames in track
        /// order. The cast keeps a reference to the same image object as FrameImage, not a copy.
        /// </summary>
        internal List<AnimationFrame> StartDraggingFrames()
        {
            List<AnimationFrame> framesDragged = new List<AnimationFrame>();
            foreach (AnimationFrame frm in this)
            {
                if (frm.Selected && !frm.IsEmpty)
                {
                    frm.DraggingImage = (Bitmap)frm.FrameImage;
                    framesDragged.Add(frm);
                }
            }
            return framesDragged;
        }

        /// <summary>
        /// The first three fields are inputs. ImportVideo2 fills the out fields and rewrites
        /// destFrame to the frame the import was inserted after.
        /// </summary>
        public struct ImportVideoInfo
        {
            public string videoFile;
            public Size videoSize;
            public AnimationFrame destFrame;
            public string outSoundFilePath;
            public int outFramesImported;
            public int outTotalFramesToImport;
        }

        /// <summary>
        /// Imports the frame images already extracted into tmpFolder as one new clip in front of
        /// info.destFrame. It then deletes the folder and extracts the video's audio to a WAV file
        /// with a unique name in the project's sounds folder. Zero-length files are skipped. The
        /// first import error is logged and ends the frame loop, and cancelling stops it. The frame
        /// and file counts come back in the returned copy of info.
        /// </summary>
        internal ImportVideoInfo ImportVideo2(ImportVideoInfo info, string tmpFolder, BackgroundWorker bw, DoWorkEventArgs e)
        {
            // Ordinal sorting of the full paths sets the frame order, so the file names must sort
            // in playback order.
            string[] filesung = Directory.GetFiles(tmpFolder);
            Array.Sort(filesung, StringComparer.Ordinal);
            // New frames go after the frame before destFrame, which puts them in front of it. When
            // destFrame is the first node, this becomes null and ImportNewFrame puts the first
            // import at the start of the track.
            AnimationFrame lastFrameOfImport = info.destFrame;
            LinkedListNode<AnimationFrame> node = FindFrame(lastFrameOfImport);
            if (node != null)
            {
                if (node.Previous != null)
                    lastFrameOfImport = node.Previous.Value;
                else
                    lastFrameOfImport = null;
            }
            info.destFrame = lastFrameOfImport; 
            BackgroundWorker loadingWorker = bw;
            ZuVideoClip newClip = Clips.CreateNewClip(VideoTrackID);
            double stepAmount = 100 / (double)filesung.Length;
            
            int framesImported = 0;
            // Each imported frame becomes the destination for the next one, so the files land in
            // sorted order. Progress is reported as the share of files handled, for example 50 of
            // 200 gives 25.
            for (int zt = 0; zt < filesung.Length; zt++)
            {
                if (loadingWorker.CancellationPending)
                {
                    e.Cancel = true;
                    break;
                }
                FileInfo fInfo = new FileInfo(filesung[zt]);
                if (fInfo.Length > 0)
                {
                    try
                    {
                        lastFrameOfImport = ImportNewFrame(filesung[zt], newClip.ClipID, lastFrameOfImport, false);
                        framesImported++;
                    }
                    catch (Exception gg)
                    { ErrorLog.LogError(gg); break; }
                }
                loadingWorker.ReportProgress((int)(stepAmount * zt));
            }
            // The temporary folder is deleted even after a cancel or an import error.
            Directory.Delete(tmpFolder, true);

            info.outSoundFilePath = Path.GetFileNameWithoutExtension(info.videoFile);
            info.outSoundFilePath = Path.Combine(PrideNixProject.theProject.SoundsPath, info.outSoundFilePath + ".wav");
            info.outSoundFilePath = Utilities.GetUnqiueFilename(info.outSoundFilePath);
            // FFmpeg options: -vn drops video, pcm_s16le writes 16-bit PCM, and -ar 44100 with -ac
            // 2 gives 44.1 kHz stereo. No metadata, so the file holds only the fmt and data chunks
            // the sound reader looks for.
            string arguments = string.Format(" -i \"{0}\" -vn -map_metadata -1 -fflags +bitexact -acodec pcm_s16le -ar {1} -ac 2  \"{2}\"", info.videoFile, 44100, info.outSoundFilePath);
            Process extractAudio = new Process();
            // ffmpeg.exe is expected next to the application's base directory. Its window is
            // hidden and its output redirected.
            extractAudio.StartInfo.FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ffmpeg.exe");
            extractAudio.StartInfo.Arguments = arguments;
            extractAudio.StartInfo.UseShellExecute = false;
            extractAudio.StartInfo.CreateNoWindow = true;
            extractAudio.StartInfo.RedirectStandardOutput = true;
            extractAudio.Start();
            int jjj = 0;
            // Polls every 100 ms while ffmpeg runs, reporting a progress value that cycles from 0
            // to 100 because the real length isn't known. A cancel ends the wait and the process
            // is killed.
            while (extractAudio.HasExited == false && !loadingWorker.CancellationPending)
            {
                System.Threading.Thread.Sleep(100);
                loadingWorker.ReportProgress(jjj++, "Importing Audio");
                if (jjj > 100) jjj = 0;
            }
            if (extractAudio.HasExited == false)
                extractAudio.Kill();

            RebuildFrameIndexesAndClips();
            info.outFramesImported = framesImported;
            info.outTotalFramesToImport = filesung.Length;
            return info;
        }

        internal int LengthOfClip(Guid clipID)
        {
            ZuVideoClip clip = Clips.GetClipFromID(clipID);
            if (clip != null)
                return clip.LengthInFrames;
            else
                return 0;
        }

        /// <summary>
        /// Captures a live image and places it after destFrame, or after the last non-empty frame
        /// when destFrame is null, then holds it for nFrameHold frames in total. A drawn frame
        /// without a captured image takes the capture into itself instead of gaining a new frame.
        /// The image is disposed at the end, since the frame is built with disposeImage false.
        /// </summary>
        public AnimationFrame CaptureNewImage(int nFrameHold, bool StartNewClip, AnimationFrame destFrame)
        {
            AnimationFrame firstNonEmptyFrame;
            if (destFrame == null)
                firstNonEmptyFrame = this.LastNonEmptyFrame;
            else
                firstNonEmptyFrame = destFrame;
            AnimationFrame retFrame = null;
            Image img = ZuLiveImage.Instance.CaptureImage();

            bool changedAnimation = false;

            // With no frame to follow, a bare new Guid is used. The clip for it only appears once
            // a rebuild groups the new frame.
            Guid newClipID = Guid.NewGuid();
            if (firstNonEmptyFrame != null)
            {
                if (firstNonEmptyFrame.HasAutoGenCaptureImage == false && !StartNewClip)
                {
                    newClipID = firstNonEmptyFrame.ClipID;
                }
                else
                {
                    newClipID = CreateNewClip().ClipID;
                }
                if (firstNonEmptyFrame.HasDrawingLayer && !firstNonEmptyFrame.HasCapturedImage)
                {
                    //this is a hand drawn frame, 
                    //add to it
                    firstNonEmptyFrame.AddCapturedImageToFrame((Bitmap)img, newClipID, ZuLiveImage.Instance.ChromaKeysList,
                        ZuLiveImage.Instance.SmoothChromaKey, PrideNixProject.theProject.ApplyChromaToCapturedImage);
                    changedAnimation = true;
                }
                else if (destFrame != null)
                {
                    // An empty destination is swapped for the frame before it. AddNewFrame inserts
                    // after that frame, so the capture goes where the empty frame was, and the
                    // holds below then take the empty slots after it.
                    if (destFrame.IsEmpty && !destFrame.IsVirtual)
                    {
                        LinkedListNode<AnimationFrame> prevNode = FindFrame(destFrame);
                        if (prevNode != null)
                            prevNode = prevNode.Previous;
                        if (prevNode != null)
                            destFrame = prevNode.Value;
                        else
                            destFrame = null;
                    }
                }
            }
            if (!changedAnimation)
            {
                retFrame = AddNewFrame(img, newClipID, ZuLiveImage.Instance.ChromaKeysList,
                    ZuLiveImage.Instance.SmoothChromaKey, PrideNixProject.theProject.ApplyChromaToCapturedImage,
                    false, destFrame);
            }
            else
            {
                lastNonEmptyFrame = firstNonEmptyFrame;
                retFrame = firstNonEmptyFrame;
            }
            // For example, nFrameHold 3 adds two copies after the capture, each replacing a
            // following empty frame where there is one.
            for (int i = 1; i < nFrameHold; i++)
            {
                retFrame = DuplicateFrame(retFrame, retFrame, newClipID, false);
            }
            img.Dispose();
            return retFrame;
        }

        /// <summary>
        /// Renumbers every frame and rebuilds Clips from runs of consecutive frames, then updates
        /// titles and the project's frame list. A frame joins the current run when its clip ID
        /// matches the run's ID (or the ID the run was renamed from) and it is empty exactly when
        /// the run's frames are. The method moves currentNode2 to the end of the list.
        /// </summary>
        public void RebuildFrameIndexesAndClips()
        {
            ArrayList clipIDsAlreadyUsed = new ArrayList();
            Guid prevClipID = Guid.Empty;
            
            ArrayList filteredLstTitle = new ArrayList();
            // The project-wide lock stops two tracks, or a background load, from rebuilding at the
            // same time. Monitor.Exit sits in finally, so the early return and any exception still
            // release it.
            Monitor.Enter(PrideNixProject.theProject.RebuildClipsLocker);
            try
            {
                JoinAllEmptyClips();
                clipIDsAlreadyUsed = new ArrayList();
                prevClipID = Guid.Empty;
                filteredLstTitle = new ArrayList();
                // The project's current frame index is saved here and handed to
                // RebuildAllFramesList at the end, so the project can restore its place after
                // renumbering.
                int curFrmIndx = PrideNixProject.theProject.CurrentFrameIndex;
                ZuClipCollection oldClips = new ZuClipCollection();
                oldClips.Clear();
                // Old clips are kept so their settings can be copied back onto matching rebuilt
                // clips. A visible clip with a negative Duration is not kept. Titles bound to
                // clips are noted before Clips is cleared.
                foreach (ZuVideoClip clip in Clips)
                {
                    if (clip.Visible == false || clip.Duration >= 0)
                    {
                        oldClips.Add(clip);

                    }
                    ZuTitle tmpTitle = Titles.GetClipTitle(clip);
                    if (tmpTitle != null)
                    {
                        TitleUpdateInfo tinfo;
                        tinfo.ClipID = clip.ClipID;
                        tinfo.title = tmpTitle;
                        filteredLstTitle.Add(tinfo);
                    }
                }
                int indx = 0;
                // The first clip starts at frame 0. FirstVisibleFrame is set from a walk that
                // skips hidden frames, and the main walk below then restarts from the very first
                // node.
                Clips.Clear();
                Clips.Add(new ZuVideoClip(VideoTrackID));
                Clips[0].startFrame = 0;
                GotoFirstFrame(false, true);
                AnimationFrame frm = CurrentPlaybackFrame2;
                if (frm != null)
                    Clips[0].FirstVisibleFrame = CurrentPlaybackFrame2;
                GotoFirstFrame(true, true);
                frm = CurrentPlaybackFrame2;
                // An empty track keeps only the placeholder clip and returns without updating
                // titles or the project's frame list.
                if (frm == null)
                    return;
                Clips[0].ClipID = frm.ClipID;
                bool startingClipIsHidden = true;
                bool startingClipIsAutoGen = true;
                bool startingClipIsEmpty = frm.IsEmpty;
                bool startingClipSelected = frm.Selected;
                ZuVideoClip curClip = Clips[indx];
                int currImgID = -32768;
                int indxCount = 0;
                int positionCount = 0;
                hiddenFrameCount = 0;
                lastNonEmptyFrame = null;
                // Position counts every node. Index counts only shown frames and is -1 for hidden
                // frames when hidden frames aren't shown. For example, frames visible, hidden,
                // visible get Positions 0, 1, 2 and Indexes 0, -1, 1. UpdateRects runs after both
                // are set because the rectangles depend on them.
                do
                {
                    //check for non visible frames
                    frm.SetPosition(positionCount);
                    positionCount++;
                    if (frm.IsHidden == false || ShowHiddenFrames)
                    {
                        frm.SetIndex(indxCount);
                        indxCount++;
                    }
                    else
                    {
                        frm.SetIndex(-1);
                        hiddenFrameCount++;
                    }
                    // Only a frame that is non-empty and not hidden can become the last non-empty
                    // frame.
                    if (frm.IsEmpty == false && frm.IsHidden == false)
                        lastNonEmptyFrame = frm;
                    frm.UpdateRects();
                    int curIndx = 0;
                    if (ShowHiddenFrames)
                        curIndx = frm.Position;
                    else
                        curIndx = frm.Index;

                    curClip = Clips[indx];
                    if ((frm.ClipID == curClip.ClipID || frm.ClipID == prevClipID) && frm.IsEmpty == startingClipIsEmpty)
                    {
                        if (curClip.StartFrame == -1)
                        {
                            curClip.startFrame = curIndx;
                            curClip.FirstVisibleFrame = CurrentPlaybackFrame2;
                            curClip.StartTrimmedAmount = curClip.StartTrimmedAmount + 1;
                        }
                        if (frm.IsHidden == false || ShowHiddenFrames)
                        {
                            curClip.EndFrame = curIndx;
                            curClip.LastVisibleFrame = CurrentPlaybackFrame2;
                            curClip.EndTrimmedAmount = 0;
                        }
                        if (frm.IsHidden == false)
                        {
                            startingClipIsHidden = false;
                        }
                        else
                        {
                            curClip.EndTrimmedAmount = curClip.EndTrimmedAmount + 1;
                        }
                        if (frm.HasAutoGenCaptureImage == false)
                            startingClipIsAutoGen = false;
                        if (frm.IsEmpty == false)
                            startingClipIsEmpty = false;
                        if (frm.Selected == false)
                            startingClipSelected = false;
                        // Frames still carrying the ID this run was renamed from are moved onto
                        // the run's new ID.
                        if (frm.ClipID == prevClipID)
                            frm.SetClipID(curClip.ClipID);
                        //check for edit markers
                        if (frm.ImageID != currImgID)
                        {
                            // EndOfOrignalFrames follows changes of ImageID through the run. A
                            // visible frame with a new ImageID sets it to that frame's numbering,
                            // and a hidden one adds 1.
                            if (frm.IsHidden == false)
                            {
                                curClip.EndOfOrignalFrames = curIndx;
                            }
                            else
                            {
                                curClip.EndOfOrignalFrames = curClip.EndOfOrignalFrames + 1;
                            }
                            currImgID = frm.ImageID;
                        }
                    }
                    else
                    {
                        // A frame that breaks the run closes the current clip, which takes its
                        // accumulated flags, and opens a new one-frame clip at this frame.
                        // currImgID is set to -1 so the new clip's first ImageID is compared
                        // afresh.
                        clipIDsAlreadyUsed.Add(curClip.ClipID);
                        if (startingClipIsHidden == true)
                        {
                            curClip.Visible = false;
                        }
                        else
                        {
                            curClip.Visible = true;
                        }
                        if (startingClipIsAutoGen == true)
                        {
                            curClip.CapturedImagesAutoGen = true;
                        }
                        else
                        {
                            curClip.CapturedImagesAutoGen = false;
                        }
                        curClip.IsEmpty = startingClipIsEmpty;
                        curClip.Selected = startingClipSelected;
                        ZuVideoClip outClip = new ZuVideoClip(VideoTrackID);
                        outClip.startFrame = curIndx;
                        outClip.FirstVisibleFrame = CurrentPlaybackFrame2;
                        outClip.StartTrimmedAmount = 0;
                        outClip.EndFrame = curIndx;
                        outClip.EndOfOrignalFrames = curIndx;
                        outClip.LastVisibleFrame = CurrentPlaybackFrame2;
                        Guid newClipIDToUse = frm.ClipID;
                        currImgID = -1;
                        // Two separate runs can't share an ID. If an earlier run already used this
                        // ID, the new run gets a fresh unique ID, copies auto-generation data from
                        // the old clip with that ID, and remembers the old ID in prevClipID so the
                        // rest of its frames are renamed too. For example, frames with IDs A A B A
                        // give runs A, B and a new ID for the last run.
                        if (ClipIDHasBeenUsed(clipIDsAlreadyUsed, newClipIDToUse))
                        {//we need to change this clip's ID since we are losing our uniqueness
                            ZuVideoClip newClip = oldClips.CreateNewClip(VideoTrackID);
                            newClip.ClipID = ZuClipCollection.GetUnqiueClipID(Clips, oldClips);
                            ZuVideoClip oldClip = oldClips.GetClipFromID(newClipIDToUse);
                            if (oldClip != null && oldClip.CapturedImagesAutoGen == true)
                            {
                                newClip.AutoGenInfo = (AutoGenerateInformation)Utilities.Clone(oldClip.AutoGenInfo);
                                newClip.CapturedImagesAutoGen = oldClip.CapturedImagesAutoGen;
                            }
                            outClip.ClipID = newClip.ClipID;
                            prevClipID = newClipIDToUse;
                            frm.SetClipID(outClip.ClipID);
                        }
                        else
                        {//we are good to keep our ID but we need to remember it to catch other clips with the same id
                            prevClipID = Guid.Empty;
                            outClip.ClipID = newClipIDToUse;
                        }
                        Clips.Add(outClip);
                        indx++;
                        startingClipIsHidden = frm.IsHidden;
                        startingClipIsAutoGen = frm.HasAutoGenCaptureImage;
                        startingClipIsEmpty = frm.IsEmpty;
                        startingClipSelected = frm.Selected;
                        curClip = Clips[indx];
                    }
                    frm = GetNextFrame(false, true, true);
                }
                while (frm != null);
                // The last run has no following frame to close it, so its flags are applied here.
                // Unlike the closing step in the loop, CapturedImagesAutoGen is only ever set to
                // true here, never cleared.
                if (curClip != null)
                {
                    if (startingClipIsHidden == true)
                    {
                        curClip.Visible = false;
                    }
                    else
                    {
                        curClip.Visible = true;
                    }
                    if (startingClipIsAutoGen == true)
                    {
                        curClip.CapturedImagesAutoGen = true;
                    }
                    curClip.IsEmpty = startingClipIsEmpty;
                    curClip.Selected = startingClipSelected;
                }
                foreach (ZuVideoClip clip in Clips)
                {
                    clip.VideoTrackID = VideoTrackID;
                    int index = oldClips.IndexOf(clip);
                    if (index == -1) //new clip, maybe broken
                    {
                        if (clip.CapturedImagesAutoGen)
                        {
                            foreach (ZuVideoClip oldClip in oldClips)
                            {
                                if (oldClip.FirstVisibleFrame != null &&
                                    oldClip.FirstVisibleFrame.ImageID == clip.FirstVisibleFrame.ImageID &&
                                    clip.AutoGenInfo == null)
                                {
                                    clip.AutoGenInfo = (AutoGenerateInformation)Utilities.Clone(oldClip.AutoGenInfo);
                                }
                            }
                        }
                    }
                    else
                    {
                        ZuVideoClip oldClip = oldClips[index];
                        clip.CopyClipData(oldClip, true);
                    }
                    foreach (TitleUpdateInfo tinfo in filteredLstTitle)
                    {
                        if (tinfo.ClipID == clip.ClipID)
                        {
                            tinfo.title.startFrame = clip.StartFrame;
                            tinfo.title.Duration = clip.Duration;
                        }
                    }

                }
                PrideNixProject.theProject.RebuildAllFramesList(curFrmIndx);
            }
            finally
            {
                Monitor.Exit(PrideNixProject.theProject.RebuildClipsLocker);
            }
        }

        /// <summary>
        /// Linear search, since the used-ID list is a plain ArrayList.
        /// </summary>
        private bool ClipIDHasBeenUsed(ArrayList usedClipIDs, Guid ID)
        {
            foreach (Guid tmpID in usedClipIDs)
            {
                if (tmpID == ID)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Pads the track with empty frames at the end until the visible count reaches
        /// requiredMinLength, or removes trailing empty frames down towards it. For example, 10
        /// visible frames and a minimum of 14 gets four empty frames. Removal stops at the first
        /// non-empty frame from the end, so a shorter minimum may not be reached. The return value
        /// reports whether the last non-empty frame's Index changed.
        /// </summary>
        internal bool UpdateAnimationLength(long requiredMinLength)
        {
            int oldLastNonEmptyFrameIndx = LastNonEmptyFrameIndx;
            int visibleFrameCount = VisibleFrameCount;
            bool lengthChanged = requiredMinLength != visibleFrameCount;
            if (lengthChanged)
            {
                if (visibleFrameCount < requiredMinLength)
                {
                    for (long i = visibleFrameCount; i < requiredMinLength; i++)
                    {
                        AddNewEmptyFrame();
                    }
                }
                if (visibleFrameCount > requiredMinLength)
                {
                    int framesToRemove = visibleFrameCount - (int)requiredMinLength;
                    while (FrameList.Last != null && FrameList.Last.Value.IsEmpty && framesToRemove-- > 0)
                    {
                        FrameList.RemoveLast();
                    }
                }
                RebuildFrameIndexesAndClips();
            }
            return oldLastNonEmptyFrameIndx != LastNonEmptyFrameIndx;
        }

        #region DragDrop
        internal bool IsDispose
        {
            get { return isDisposed; }
        }
        /// <summary>
        /// Releases each frame's dragging image and image caches, then empties the list and sets
        /// the disposed flag. A track with no frame list is left as it is, without the flag being
        /// set.
        /// </summary>
        internal void Dispose()
        {
            if (FrameList != null)
            {
                foreach (AnimationFrame frame in this)
                {
                    if (frame.DraggingImage != null)
                    {
                        frame.DraggingImage.Dispose();
                        frame.DraggingImage = null;
                    }
                    frame.ClearImageCaches();
                }
                isDisposed = true;
                FrameList.Clear();
            }
        }
        #endregion

        /// <summary>
        /// Adds every non-empty clip whose display rectangle meets the rubber-band rectangle.
        /// Nothing is deselected here.
        /// </summary>
        public void SelectClipsViaRectangle(Rectangle rect)
        {
            foreach (ZuVideoClip vclip in Clips)
            {
                if (vclip.IsEmpty == false)
                {
                    if (vclip.DisplayRect.IntersectsWith(rect))
                    {
                        vclip.Selected = true;
                    }
                }
            }
        }

        /// <summary>
        /// Walks FrameList directly and adds every non-empty frame whose border meets the
        /// rectangle, without deselecting others.
        /// </summary>
        public void SelectFramesViaRectangle(Rectangle rect)
        {
            foreach (AnimationFrame aframe in this.FrameList)
            {
                if (aframe.BorderRect.IntersectsWith(rect))
                {
                    if (aframe.IsEmpty == false)
                    {
                        aframe.Selected = true;
                    }
                }
            }
        }

        /// <summary>
        /// Retimes the clip by a speed factor: the clip's length becomes its frame count times 1 /
        /// changeAmount, rounded up. For example, 10 frames at changeAmount 0.5 become 20, and at 2
        /// become 5. Frames are added by marking copies as speed duplicates and removed by hiding
        /// them for speed. The factor is stored on the rebuilt clip's speedAdjust.
        /// </summary>
        public void ChangeSpeedOfClip(ZuVideoClip clip, double changeAmount)
        {
            double newSpeed = 1 / changeAmount;
            List<AnimationFrame> frames = GetFramesFromClip(clip);
            List<AnimationFrame> framesToRemove = new List<AnimationFrame>();
            // First any earlier speed change is undone: frames hidden for speed are shown again
            // and speed duplicates are removed. The new factor is therefore applied to the clip's
            // unchanged frames and does not compound.
            foreach (AnimationFrame frame in frames)
            {
                if (frame.FrameState == AnimationFrame.FrameVisibleState.HiddenForClipSpeed)
                {
                    frame.Show();
                }
                else
                {
                    if (frame.FrameState == AnimationFrame.FrameVisibleState.DuplicatedForClipSpeed)
                        framesToRemove.Add(frame);
                }
            }
            foreach (AnimationFrame frame in framesToRemove)
            {
                RemoveFrame(frame);
            }
            RebuildFrameIndexesAndClips();
            //at normal speed, we let's assume the clip had 10 frames now. That means we display all 10
            //at speed 2, we want 20, at speed .5, 5
            int clipLength = Clips.GetClipFromID((Guid)clip.ID).LengthInFrames;
            // The clip is looked up again by ID because the rebuild above replaced the clip
            // objects.
            int newClipLength = (int)(Math.Ceiling(Clips.GetClipFromID((Guid)clip.ID).LengthInFrames * newSpeed));
            if (newClipLength > clipLength)
            {
                //I want to add (newSpeed - 1) * clipLength frames
                int addFramesLeft = newClipLength - clipLength;
                // Each pass spreads up to one copy per frame evenly through the clip: countBy =
                // clipLength / min(framesStillNeeded, clipLength), and every countBy-th frame is
                // copied. For example, 10 frames needing 10 more gives countBy 1, so each frame up
                // to the last visible one is copied. Passes repeat, each followed by a rebuild,
                // until the measured length reaches the target.
                do
                {
                    int minLen = addFramesLeft;
                    if (addFramesLeft > clipLength) minLen = clipLength;
                    int countBy = clipLength / minLen;
                    LinkedListNode<AnimationFrame> currNode = FindFrame(clip.FirstVisibleFrame);
                    int x = 0;
                    do
                    {
                        x++;
                        // After a copy, x is bumped and the cursor steps onto the copy, so the
                        // copy is not itself counted or copied on this pass.
                        if (x % countBy == 0)
                        {
                            AnimationFrame newFrame = new AnimationFrame(currNode.Value);
                            newFrame.FrameState = AnimationFrame.FrameVisibleState.DuplicatedForClipSpeed;
                            AddFrameAfter(currNode, newFrame);
                            x++;
                            currNode = currNode.Next;
                        }
                        currNode = PrideNixProject.nextVisibleNode(currNode);
                    }
                    while (currNode != null && currNode.Value != clip.LastVisibleFrame);
                    RebuildFrameIndexesAndClips();
                    clipLength = Clips.GetClipFromID((Guid)clip.ID).LengthInFrames;
                    addFramesLeft = newClipLength - clipLength;
                }
                while (addFramesLeft > 0);
                RebuildFrameIndexesAndClips();
            }
            else if (newClipLength < clipLength)
            {
                //i want to remove (1 - newSpeed) * clipLength frames;
                int remFramesLeft = clipLength - newClipLength;
                // Shortening hides every countBy-th frame, with at most half the clip's frames
                // hidden per pass. For example, 10 frames with 5 to drop gives countBy 2, so every
                // second frame is hidden. The walk stops before the last visible frame, and passes
                // repeat until the measured length is no longer above the target.
                do
                {
                    int maxFrames = remFramesLeft;
                    if (remFramesLeft > clipLength / 2) maxFrames = clipLength / 2;
                    int countBy = clipLength / maxFrames;
                    LinkedListNode<AnimationFrame> currNode = FindFrame(clip.FirstVisibleFrame);
                    int x = 0;
                    do
                    {
                        x++;
                        if (x % countBy == 0)
                        {
                            currNode.Value.FrameState = AnimationFrame.FrameVisibleState.HiddenForClipSpeed;
                        }
                        if (currNode != null)
                            currNode = PrideNixProject.nextVisibleNode(currNode);
                    }
                    while (currNode != null && currNode.Value != clip.LastVisibleFrame);
                    RebuildFrameIndexesAndClips();
                    clipLength = Clips.GetClipFromID((Guid)clip.ID).LengthInFrames;
                    remFramesLeft = clipLength - newClipLength;
                }
                while (remFramesLeft > 0);
                RebuildFrameIndexesAndClips();
            }
            Clips.GetClipFromID((Guid)clip.ID).speedAdjust = changeAmount;
        }

        /// <summary>
        /// Snaps a dragged Index to the start of another visible non-empty clip, or to the slot
        /// just after its end, when it lies within three frames. For example, a clip from 20 to 30
        /// snaps 17 to 23 onto 20 and 27 to 33 onto 31. Clips being dragged are skipped, and the
        /// first match in collection order wins.
        /// </summary>
        public int SnapToClipStartOrEnd(int indx, List<TimeLineObject> draggedTimelineObjects)
        {
            List<ZuVideoClip> moveClips = new List<ZuVideoClip>();
            ZuVideoClip vclip;
            foreach (TimeLineObject tlo in draggedTimelineObjects)
            {
                vclip = tlo as ZuVideoClip;
                if (vclip != null)
                    moveClips.Add(vclip);
            }
            foreach (ZuVideoClip clip in Clips)
            {
                if (moveClips.Contains(clip) == false)
                {
                    if (clip.IsEmpty == false && clip.Visible == true)
                    {
                        if (indx > (clip.StartFrame - snapAmount) && indx < (clip.startFrame + snapAmount))
                            return clip.StartFrame;
                        else if (indx > (clip.EndFrame - snapAmount) && indx < (clip.EndFrame + snapAmount))
                            return (clip.EndFrame + 1);
                    }
                }
            }
            return indx;
        }

        /// <summary>
        /// Hides the clip's frames whose Index is past EndFrame - trimAmount: EndFrame 30 with
        /// trimAmount 3 hides 28, 29 and 30. The trim is added to EndTrimmedAmount, and a rebuild
        /// then shortens the clip.
        /// </summary>
        public void TrimClipEnd(ZuVideoClip clip, int trimAmount)
        {
            int SetEndFrame = clip.EndFrame - trimAmount;
            foreach (AnimationFrame frm in GetFramesFromClip(clip))
            {
                if (frm.Index > SetEndFrame)
                    frm.Hide();
            }
            clip.EndTrimmedAmount += trimAmount;
            RebuildFrameIndexesAndClips();
        }
    }
}
