/*
 * Holds one open animation project: its video tracks of frames, sound tracks, active and project
 * sounds, titles, and a playback cursor over AllTracksFrameList, a linked list with one
 * AnimationFrameCollection per timeline position that holds one frame from each video track. The
 * static _theProject is the single current instance; NewProject creates it, OpenProject
 * binary-deserializes it (falling back to the older UMFrameActions reader), and Close or the next
 * open disposes it. Editing methods usually call SaveStateForUndo first, which snapshots frame
 * lists, sounds, titles, clips or image files onto stacks that Undo and Redo later replay. After
 * structural edits, RebuildAllFramesList and UpdateAnimationLength realign the tracks, pad them to
 * the project length and rebuild the cross-track list. The layout helpers convert between timeline
 * pixels and frame or track indexes, using track heights and the static AnimationFrame.FrameWidth.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Drawing.Drawing2D;

using ErrorLogging;
using AppBaseSettings;

namespace ZuiOSLib
{
    using IxbeRix;
    [Serializable()]
    public partial class PrideNixProject : ISerializable, System.Collections.IEnumerator
    {
        #region Events, Variables & Fields
        public delegate void UpdateRedoMenuItemDelegate(string text, bool enable);
        /// <summary>
        /// Invoked with the description of the newest redo entry and true, or with an empty string
        /// and false when the redo stack empties; StoreUndoSate makes the second kind of call every
        /// time a new undo entry clears the redo stack.
        /// </summary>
        public Action<string, bool> UpdateRedoMenuItem;

        public delegate void UpdateUndoMenuItemDelegate(string text, bool enable);
        /// <summary>
        /// Invoked with the description of the newest undo entry and true after a store, undo or
        /// redo, or with an empty string and false once Undo has removed the last entry.
        /// </summary>
        public Action<string, bool> UpdateUndoMenuItem;

        public delegate void CurrentFrameChangingDelegate(AnimationFrameCollection oldFrames, AnimationFrame activeFrame);
        /// <summary>
        /// Raised by the currentNode setter with the outgoing collection and active frame, before
        /// the cursor moves to a collection with a different Index, and unconditionally by
        /// ResumeReportingFrameChanged.
        /// </summary>
        public CurrentFrameChangingDelegate CurrentFrameChanging;

        public delegate void CurrentFrameChangedDelegate();
        /// <summary>
        /// Raised from FrameChanged after the cursor has moved to a new active frame or the active
        /// track changed, once the previous frame's image caches have been cleared.
        /// </summary>
        public Action CurrentFrameChanged;

        public delegate void AnimationLengthChangedDelegate();
        /// <summary>
        /// Raised at the end of every UpdateAnimationLength call that is not suspended; whether a
        /// handler is attached also decides that method's return value.
        /// </summary>
        public AnimationLengthChangedDelegate AnimationLengthChanged;

        public delegate bool UndoDrawingSelectionDelegate();
        /// <summary>
        /// Called by Undo when the undone entry carries the Selection flag; its result is combined
        /// into Undo's return value.
        /// </summary>
        public UndoDrawingSelectionDelegate UndoDrawingSelection;

        public delegate bool RedoDrawingSelectionDelegate();
        /// <summary>
        /// Called by Redo when the redone entry carries the Selection flag; its result is combined
        /// into Redo's return value.
        /// </summary>
        public RedoDrawingSelectionDelegate RedoDrawingSelection;

        public delegate bool SaveDrawingSelectionStateForUndoDelegate();
        /// <summary>
        /// Called by SaveStateForUndo when the action includes the Selection flag, so the drawing
        /// selection is captured alongside the other snapshots.
        /// </summary>
        public SaveDrawingSelectionStateForUndoDelegate SaveDrawingSelectionStateForUndo;

        /// <summary>
        /// Set by makeDirty, the mFrameRate setter, MoveFrames and every SaveStateForUndo with a
        /// non-None action; cleared by clearDirty and at the end of deserialization.
        /// </summary>
        private bool bIsDirty;
        /// <summary>
        /// Starts as Guid.Empty; only the ActiveVideoTrackID setter changes it, and only to an ID
        /// that VideoTracks can find.
        /// </summary>
        private System.Guid _activeVideoTrackID=new Guid();        
        
        /// <summary>
        /// Cached position of the active track in VideoTracks, recomputed by the ActiveVideoTrackID
        /// setter; ActivePlaybackFrame uses it to pick a frame out of the current collection.
        /// </summary>
        private int activeVideoTrackIndex = 0;

        /// <summary>
        /// The constructors index VideoTracks[0] right after this list is created, so they rely on
        /// it holding a track from the start.
        /// </summary>
        private ZuVideoTrackList VideoTracks = new ZuVideoTrackList();
        /// <summary>
        /// While true, the currentNode setter neither stops the editing modes of the frames being
        /// left nor raises CurrentFrameChanging or CurrentFrameChanged.
        /// </summary>
        private bool reportingFrameChangingSuspended = false;
        private ZuSoundTrackList SoundTracks = new ZuSoundTrackList();
        /// <summary>
        /// The playback cursor: either a node inside AllTracksFrameList or a detached node wrapping
        /// a dummy collection made by SetCurrentNodeToVirtualFrame for positions past the real
        /// frames, in which case Next and Previous are null.
        /// </summary>
        private LinkedListNode<AnimationFrameCollection> _currentNode;
        /// <summary>
        /// Recomputed by UpdateAnimationLength as the largest end frame among active sounds, titles
        /// and each track's last non-empty frame.
        /// </summary>
        private long lastAnimationFrameIndx = 0;
        private long LastFrameVisible = 0;

        /// <summary>
        /// One collection per timeline position, each holding the frame of every video track in
        /// track order; only RebuildAllFramesList refills it, so structural track edits are not
        /// visible here until it runs.
        /// </summary>
        private LinkedList<AnimationFrameCollection> AllTracksFrameList = new LinkedList<AnimationFrameCollection>();
        
        /// <summary>
        /// Directory that contains the project file; set by SetProjectPaths or SaveProjectAs and
        /// set to null by Dispose.
        /// </summary>
        private string projectPath;

        /// <summary>
        /// Name of the data folder, not a full path; every image, sound and thumbnail path combines
        /// it with projectPath.
        /// </summary>
        private string dataFolder;
        private int hiddenFrameCount;
        public bool TitleTrackDisabled;
        /// <summary>
        /// Old is a data folder beside the project file named by the lower-case underscore rule in
        /// GetSafeDataFolderName, New is "&lt;name&gt; [data]", and Unknown means
        /// CheckFolderStructureOfProject found neither folder.
        /// </summary>
        public enum ProjectFolderStructure
        {
            Unknown,
            Old,
            New
        }
        /// <summary>
        /// Deserialization sets this to Old when the file has no FolderStructure key, and
        /// OpenProject resets it to New after loading.
        /// </summary>
        public ProjectFolderStructure folderStructure = ProjectFolderStructure.New;
        /// <summary>
        /// The setter copies every change into the static AnimationFrame.TimeLineScale, which all
        /// frames share.
        /// </summary>
        private int timeLineScale=-420;

        private string projectName = "";

        /// <summary>
        /// A fresh ID per instance; replaced by deserialization, InitFromOldProjectSettings and
        /// SetProjectID.
        /// </summary>
        private Guid mProjectUniqueID = Guid.NewGuid();
        public ZuTitleCollection Titles = new ZuTitleCollection();

        public ZuProjectSoundsList ProjectSounds = new ZuProjectSoundsList();
        /// <summary>
        /// Held for the whole file write inside SaveProject.
        /// </summary>
        private object SaveProjectLocker = new object();
        /// <summary>
        /// Exposed through RebuildClipsLocker so other code can take the same lock that
        /// RebuildAllFrameIndexesAndClips holds while it rebuilds every track.
        /// </summary>
        private object rebuildClipsLocker= new object();
        /// <summary>
        /// Backing store for mFrameRate; InitFromOldProjectSettings writes it directly, so that
        /// path skips the setter's sound frame-rate update and dirty flag.
        /// </summary>
        private float m_mFrameRate = 12;
        internal const int UndoMaxCount = 10;
        /// <summary>
        /// Cap applied to UndoActions, RedoActions, the sound snapshot stacks and the drawing
        /// snapshot file lists; when a push exceeds it, the oldest entries beyond index 24 are
        /// dropped.
        /// </summary>
        private int maxUndos = 25;

        private System.Collections.ArrayList UndoFrameLists = new System.Collections.ArrayList();
        private System.Collections.ArrayList RedoFrameLists = new System.Collections.ArrayList();

        /// <summary>
        /// Filled by CopyClips with the selected clip IDs of every track and read by
        /// GetCopiedClipFrames.
        /// </summary>
        private System.Collections.ArrayList CopiedClipIDs = new System.Collections.ArrayList();
        /// <summary>
        /// Filled by CopyFrames with the selected frames of every track; FramesInClipBoard reports
        /// whether it is non-empty and Dispose clears it.
        /// </summary>
        private System.Collections.ArrayList CopyFramesClipBoard = new System.Collections.ArrayList();
        private System.Collections.ArrayList CopyClipFramesClipBoard = new System.Collections.ArrayList();

        /// <summary>
        /// MultFrameImageHolder and SaveMultiEditStateForUndo write snapshot files with this
        /// extension into the local temp folder, and Dispose(true) deletes every file there that
        /// has it.
        /// </summary>
        public const string UndoFileExt = ".zud";
        public const string ClipboardFileExt = ".zclip";
        
        /// <summary>
        /// Height reserved above the tracks at the top of the timeline.
        /// </summary>
        public const int TopBarHeight = 30;
        /// <summary>
        /// Y position where the title track starts, also reused as the title track's height by
        /// TitleTrackHeight.
        /// </summary>
        public const int TopOfTitleTrack = 30;
        /// <summary>
        /// Gap added after each sound track in TopOfSoundTrack, and the half-width of the band
        /// around a track's bottom edge that the resize hit tests accept.
        /// </summary>
        public const int SoundTrackSpacing = 5;
        // version 3+
        private double version = 3.1;
        /// <summary>
        /// SaveProject copies this into version before writing, so files it saves always load
        /// through the version 3+ branch of the deserialization constructor.
        /// </summary>
        private double pridenixProjectVersion = 3.1;
        /// <summary>
        /// Newest entry at index 0; each entry records the flags of the snapshots taken plus the
        /// cursor position to return to.
        /// </summary>
        private List<UndoInfo> UndoActions = new List<UndoInfo>();
        private List<UndoInfo> RedoActions = new List<UndoInfo>();

        /// <summary>
        /// Each entry is an ArrayList of ZuSound.UndoableValues covering every active sound at one
        /// moment, newest first.
        /// </summary>
        private System.Collections.ArrayList SoundUndoActions = new System.Collections.ArrayList();
        private System.Collections.ArrayList SoundRedoActions = new System.Collections.ArrayList();

        /// <summary>
        /// Paths of serialized snapshot files made by SaveMultiEditStateForUndo, newest first; the
        /// redo list holds the matching files for redo.
        /// </summary>
        private System.Collections.Generic.List<string> DrawingMultiSelectUndoList = new List<string>();
        private System.Collections.Generic.List<string> DrawingMultiSelectRedoList = new List<string>();

        /// <summary>
        /// Static so the deserialization constructor, which has no other way to reach the caller,
        /// can report progress through the worker OpenProject stores here.
        /// </summary>
        public static BackgroundWorker projectLoadWorker;
        /// <summary>
        /// Set for the duration of a SaveProject write; a SaveProject call that finds it already
        /// set writes nothing and returns false.
        /// </summary>
        private bool t;
        /// <summary>
        /// While set, UpdateAnimationLength only records that an update is due; the suspend and
        /// resume methods treat it as a single flag, not a nesting count.
        /// </summary>
        private bool suspendUpdateAnimationlength;
        /// <summary>
        /// Set by a suspended UpdateAnimationLength call so ResumeUpdateAnimationLength knows an
        /// update was requested meanwhile.
        /// </summary>
        private bool updatelengthOnResume;

        public string LastCreatedVideoFile
        {
            get { return mLastCreatedVideoFile; }
            set { mLastCreatedVideoFile = value; }
        }

        private string mLastCreatedVideoFile;


        /// <summary>
        /// Filled by LoadFramesToEdit with either every selected frame or just the active frame,
        /// depending on the EditMultipleFrames setting.
        /// </summary>
        public List<AnimationFrame> FramesToEdit; 

        #endregion 

        #region Constructors, Loaders & Initializers

        /// <summary>
        /// Carrier for settings of an older project; InitFromOldProjectSettings copies the frame
        /// rate, project and active sounds, titles, unique ID and last video file from it.
        /// </summary>
        public struct OldProjectSettings
        {
            public float FrameRate;
            public ZuProjectSoundsList ProjectSounds;
            public ZuSoundCollection ActiveSounds;
            public ZuTitleCollection Titles;
            public ZuClipCollection Clips;
            public System.Guid ProjectUniqueID;
            public System.Collections.ArrayList MutedSoundTracks;
            public string LastCreatedVideoFile;
        }

        /// <summary>
        /// Returned by GetDataProjectData, which fills FrameCount, ProjectName, previewImage and,
        /// when a first frame image exists, FrameSizeText.
        /// </summary>
        public struct OpenProjectData
        {
            public bool ShowFirstFrame;
            public System.Drawing.Image previewImage;
            public string FrameSizeText;
            public int FrameCount;
            public string ProjectName;
            public string Modified;
            public string FilePath;
        }
 
        /// <summary>
        /// called by serializer
        /// </summary>
        /// <param name="info"></param>
        /// <param name="ctxt"></param>
        private PrideNixProject(SerializationInfo info, StreamingContext ctxt)
        {
            // Reads values under the same keys GetObjectData writes; OpenProject and the other
            // loaders then overwrite projectName and dataFolder through SetProjectPaths from the
            // file's real location.
            projectName = (string)info.GetValue("projectName", typeof(string));            
            dataFolder = (string)info.GetValue("dataFolder", typeof(string));
            version= (double)info.GetValue("version", typeof(double));

            // nxtFrameId is static, so loading a project resets the counter GetNextFrameID uses
            // for every frame; a file without the key throws here and leaves the counter as it
            // was.
            try
            {
                nxtFrameId = (int)info.GetValue("nxtFrameId", typeof(int));
            }
            catch { }
            
            // Files older than version 3 store frames flat: a FrameCount value and one entry per
            // frame keyed "0", "1" and so on, all appended to the first video track; newer files
            // store the whole track lists.
            if (version < 3)
            {
                int FrameCount = (int)info.GetValue("FrameCount", typeof(int));
                for (int i = 0; i < FrameCount; i++)
                {
                    AnimationFrame af = (AnimationFrame)info.GetValue(i.ToString(), typeof(AnimationFrame));
                    VideoTracks[0].AddFrameLast(af);

                    // Reports a constant 50 percent for every frame read, since the total work is
                    // not known here.
                    if (PrideNixProject.projectLoadWorker != null)
                    {
                        PrideNixProject.projectLoadWorker.ReportProgress(50);                        
                    }
                }
            }
            else
            {
                // Replaces the list created by the field initializers, so the loaded tracks and
                // their frames come entirely from the file.
                VideoTracks = (ZuVideoTrackList)info.GetValue("VideoTracks", typeof(ZuVideoTrackList));               
                SoundTracks = (ZuSoundTrackList)info.GetValue("SoundTracks", typeof(ZuSoundTrackList));
            }

            // GetValue throws for a missing key, so a file without FolderStructure is treated as
            // using the Old folder layout.
            try
            {
                folderStructure = (ProjectFolderStructure)info.GetValue("FolderStructure", typeof(ProjectFolderStructure));
            }
            catch
            {
                folderStructure = ProjectFolderStructure.Old;
            }

            // These reads share one try block, so the first missing key skips every later read in
            // the block; the error is logged and only an empty project ID is replaced with a new
            // one.
            try
            {
                ProjectSounds = (ZuProjectSoundsList)info.GetValue("ProjectSounds", typeof(ZuProjectSoundsList));
                mProjectUniqueID = (Guid)info.GetValue("ProjectUniqueID", typeof(Guid));
                Titles = (ZuTitleCollection)info.GetValue("Titles", typeof(ZuTitleCollection));
                LastCreatedVideoFile = (String)info.GetValue("LastCreatedVideoFile", typeof(String));
                timeLineScale = (int)info.GetValue("TimeLineScale", typeof(int));
            }
            catch (Exception er)
            {
                ErrorLog.LogError(er);
                // these member variables did not exist in 2.0
                if (ProjectUniqueID.Equals(Guid.Empty))
                {
                    mProjectUniqueID = System.Guid.NewGuid();
                }
            }
            // A file can hold a null sound list or skip the read above; an empty list keeps later
            // code that iterates ProjectSounds working.
            if (ProjectSounds == null)
            {
                ProjectSounds = new ZuProjectSoundsList();
            }
            // The frame rate goes through the mFrameRate setter, which updates active sound frame
            // rates and sets the dirty flag; if either read fails, an empty sound collection
            // replaces ActiveSounds and the frame rate keeps its default of 12.
            try
            {
            _activeSounds = (ZuSoundCollection)info.GetValue("ActiveSounds", typeof(ZuSoundCollection));                
            mFrameRate = (float)info.GetValue("mFrameRate", typeof(float));
            }catch{
                _activeSounds = new ZuSoundCollection(this);
                            
                }
            // Cleared last because the mFrameRate setter in the block above marks the project
            // dirty.
            bIsDirty=false;
        }

        /// <summary>
        /// called by serializer
        /// </summary>
        /// <param name="info"></param>
        /// <param name="ctxt"></param>
        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            // Every key here must match a read in the deserialization constructor; the flat
            // FrameCount layout is never written, only whole track lists.
            info.AddValue("projectName", projectName);
            info.AddValue("dataFolder", dataFolder);
            info.AddValue("version", version);
            info.AddValue("VideoTracks", VideoTracks);
            info.AddValue("SoundTracks", SoundTracks);
            info.AddValue("FolderStructure", folderStructure);
            info.AddValue("mFrameRate", mFrameRate);
            info.AddValue("ActiveSounds", ActiveSounds);
            info.AddValue("ProjectSounds", ProjectSounds);
            info.AddValue("ProjectUniqueID", mProjectUniqueID);
            info.AddValue("LastCreatedVideoFile", LastCreatedVideoFile);
            info.AddValue("TimeLineScale", TimeLineScale);
            info.AddValue("Titles", Titles);
            // Stores the static frame ID counter so it resumes from the same value when the file
            // is reopened.
            info.AddValue("nxtFrameId", nxtFrameId);
        }
        
        // version backward compatability method
        public void InitFromOldProjectSettings(OldProjectSettings ps)
        {
            // Written to the backing field, so no sound frame-rate update or dirty flag follows.
            m_mFrameRate = ps.FrameRate;
            // Cloned so the project does not share its sound, active sound and title objects with
            // the settings value it was given.
            ProjectSounds = Utilities.Clone<ZuProjectSoundsList>(ps.ProjectSounds);
            ActiveSounds = Utilities.Clone<ZuSoundCollection>(ps.ActiveSounds);
            mProjectUniqueID = ps.ProjectUniqueID; 
            LastCreatedVideoFile = ps.LastCreatedVideoFile; 
            Titles = Utilities.Clone<ZuTitleCollection>(ps.Titles);
        }


        /// <summary>
        /// foreach over the project yields the AnimationFrameCollection items of AllTracksFrameList
        /// in timeline order; DeleteSelectedFrames and GetNextImageID iterate it this way.
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            return AllTracksFrameList.GetEnumerator() as System.Collections.IEnumerator;
        }

        bool System.Collections.IEnumerator.MoveNext()
        {
            var e = this.AllTracksFrameList.GetEnumerator();
            e.MoveNext();
            return this.AllTracksFrameList.GetEnumerator().MoveNext();
        }

        void System.Collections.IEnumerator.Reset()
        {
            ((System.Collections.IEnumerator)AllTracksFrameList.GetEnumerator()).Reset();
        }

        object System.Collections.IEnumerator.Current
        {
            get { return AllTracksFrameList.GetEnumerator().Current; }
        }

        /// <summary>
        /// True after any edit recorded through makeDirty, a frame-rate change, MoveFrames or
        /// SaveStateForUndo; false right after loading or clearDirty.
        /// </summary>
        public bool IsDirty
        {
            get { return bIsDirty; }
        }
        public System.Guid ActiveVideoTrackID
        {
            set
            {
                // Kept so the change test below can compare against the previous track and fetch
                // its frame.
                Guid oldVideoTrackID = _activeVideoTrackID;
                if (VideoTracks.GetTrack(value) != null)
                {
                    _activeVideoTrackID = value;
                    // The ID has already been found above; the clamp keeps the index usable by
                    // ActivePlaybackFrame should the index lookup still report -1.
                    activeVideoTrackIndex = VideoTrackIndxFromID(value);
                    if (activeVideoTrackIndex < 0)
                        activeVideoTrackIndex = 0;

                    // notify change of current frame when video track changes                    
                    if (oldVideoTrackID != _activeVideoTrackID)
                    {
                        // When the active track changes, FrameChanged is called with the previous
                        // track's frame at the cursor, clearing that frame's caches and raising
                        // CurrentFrameChanged; assigning the same ID again only refreshes
                        // activeVideoTrackIndex.
                        if (CurrentPlaybackFrames != null)
                        {
                            int indx = VideoTrackIndxFromID(oldVideoTrackID);
                            // Skips the notification when the old ID no longer maps to a position
                            // inside the current collection, for example Guid.Empty before any
                            // track was active.
                            if ( indx>-1 && indx<CurrentPlaybackFrames.Count)
                                FrameChanged(CurrentPlaybackFrames[VideoTrackIndxFromID(oldVideoTrackID)]);
                        }
                    }
                }
            }

            get
            {
                return _activeVideoTrackID;
            }
        }

        public int ActiveVideoTrackIndex
        {
            get
            {
               return activeVideoTrackIndex; 
            }
        }

        public int VideoTrackCount
        {
            get { return VideoTracks.Count; }
        }

        /// <summary>
        /// MoveFrames calls this before its bulk edit so the many cursor changes caused by
        /// rebuilding indexes do not stop editing modes or raise events.
        /// </summary>
        public void SuspendReportingFrameChanged()
        {
            reportingFrameChangingSuspended = true;
        }

        /// <summary>
        /// Raises CurrentFrameChanging once with the current collection and frame, whether or not
        /// the cursor moved while reporting was suspended.
        /// </summary>
        public void ResumeReportingFrameChanged()
        {
            reportingFrameChangingSuspended = false;
            // Only CurrentFrameChanging is raised here; CurrentFrameChanged is raised by
            // FrameChanged.
            if (CurrentFrameChanging != null)
            {                
                CurrentFrameChanging(CurrentPlaybackFrames, ActivePlaybackFrame);
            }
        }

        /// <summary>
        /// Every cursor move in the class goes through this property, so its setter is where
        /// editing modes are closed and change events are raised.
        /// </summary>
        private LinkedListNode<AnimationFrameCollection> currentNode
        {
            get
            {
                return _currentNode;
            }
            set
            {
                 // Captured before the assignment so the comparison at the end can tell whether
                 // the active frame really changed.
                 AnimationFrame oldFrm = ActivePlaybackFrame;
                 if (reportingFrameChangingSuspended == false)
                 {
                     // With no previous node there is nothing to close and no CurrentFrameChanging
                     // to raise; only the change check at the end runs.
                     if (_currentNode != null)
                     {
                         int index = _currentNode.Value.Index;                        
                         // Every frame of the collection being left has its drawing mode stopped,
                         // and its chroma and vector modes ended when interface settings are
                         // present, so unsaved edits are committed before the cursor moves.
                         foreach(AnimationFrame frm in _currentNode.Value)
                         {
                             if (frm.InDrawingMode)
                             {
                                 frm.StopDrawingMode();
                             }
                             if (frm.InChromaMode && theInterfaceSettings != null)
                             {
                                 frm.StopChromaEngine();
                             }
                             if (frm.InVectorMode  && theInterfaceSettings!= null)
                             {
                                 frm.EndVectorMode();
                             }
                         }
                    
                        // When value is null the first test holds; otherwise CurrentFrameChanging
                        // fires only if the Index differs, so swapping between a real node and a
                        // dummy node with the same Index does not raise it.
                        if (value == null && _currentNode != null || _currentNode.Value.Index!=value.Value.Index)
                        {
                            if (CurrentFrameChanging != null)
                            {                                
                                CurrentFrameChanging(CurrentPlaybackFrames, ActivePlaybackFrame);
                            }
                        }
                    }                    
                }
                // Assigned even while reporting is suspended; suspension only suppresses the side
                // effects.
                _currentNode = value;

                // this needs to happen after value has been assigned so it is not null in the call to FrameChanged.
                if (reportingFrameChangingSuspended == false)
                {                    
                    // Compared by reference, so moving to another collection whose active-track
                    // frame is the same object does not call FrameChanged.
                    if (ActivePlaybackFrame != oldFrm)
                    {
                        FrameChanged(oldFrm);
                    }
                }
            }
        }
        /// <summary>
        /// fires the callback that the frames has changed
        /// </summary>
        /// <param name="oldFrm"></param>
        void FrameChanged(AnimationFrame oldFrm)
        {
            // oldFrm is null when the cursor previously had no node; then only the change event is
            // raised.
            if (oldFrm != null)
            {
                oldFrm.ClearImageCaches();
            }
            if (CurrentFrameChanged != null)
            {
                CurrentFrameChanged();
            }
        }
        /// <summary>
        /// Null whenever the cursor has no node, for example after MoveForward without loop steps
        /// past the last collection.
        /// </summary>
        public AnimationFrameCollection CurrentPlaybackFrames
        {
            get
            {
                if (currentNode != null)
                {
                    return currentNode.Value;
                }
                return null;
            }
        }
        /// <summary>
        /// On a real node this is the previous node's collection, or null at the first; with no
        /// node or on a virtual collection it is looked up by index through the static project.
        /// </summary>
        public AnimationFrameCollection PreviousPlaybackFrame
        {
            get
            {
                if (currentNode != null && !currentNode.Value.IsVirtual)
                {
                    if (currentNode.Previous != null)
                    {
                        return currentNode.Previous.Value;
                    }
                }
                else
                {
                    // CurrentFrameIndex equals the collection count when there is no node, so with
                    // 10 collections this asks GetFramesAtIndex(9), which searches for a
                    // collection whose Index is 9; on a dummy at Index 33 it asks for 32 and may
                    // get another dummy.
                    return theProject.GetFramesAtIndex(CurrentFrameIndex - 1);
                }
                return null;
            }
        }        
        /// <summary>
        /// Never wraps around, and returns null on a dummy node because detached nodes have no
        /// Next.
        /// </summary>
        public AnimationFrameCollection NextPlaybackFrame
        {
            get
            {
                if (currentNode != null)
                {
                    if (currentNode.Next != null)
                    {
                        return currentNode.Next.Value;
                    }
                }
                return null;
            }
        }
        /// <summary>
        /// Picks the frame at activeVideoTrackIndex from the current collection, so it follows both
        /// the cursor position and the active track.
        /// </summary>
        public AnimationFrame ActivePlaybackFrame
        {
            get
            {
                if (currentNode != null)
                {
                    // Relies on activeVideoTrackIndex being within the collection's track count,
                    // which RebuildAllFramesList and MakeDummyFrameCollection keep by adding one
                    // frame per track.
                    return currentNode.Value[activeVideoTrackIndex];
                }
                return null;
            }
        }

        public AnimationFrameCollection GetCurrentFrames()
        {
            return GetCurrentFrames(false);
        }
        /// <summary>
        /// Returns the same collection as CurrentPlaybackFrames.
        /// </summary>
        public AnimationFrameCollection GetCurrentFrames(bool useSecondPointer)
        {
            if (currentNode != null)
            {
                return currentNode.Value;
            }
            return null;
        }
        /// <summary>
        /// The first track's frame at the cursor, or null when there is no cursor or the collection
        /// is empty.
        /// </summary>
        public AnimationFrame VideoTrack1CurrentFrame
        {
            get
            {
                if (CurrentPlaybackFrames != null && CurrentPlaybackFrames.Count > 0)
                {
                    return CurrentPlaybackFrames[0];
                }
                return null;
            }
        }

        /// <summary>
        /// Reads the last non-empty frame of whichever track GetCurrentCaptureTrack chooses for the
        /// current capture mode.
        /// </summary>
        public AnimationFrame LastFrameOfCaptureTrack
        {
            get
            {
                // An out-of-range capture track index is reset to the first track in the shared
                // interface settings, so the change persists beyond this call.
                if (theInterfaceSettings.CaptureTrackIndx >= VideoTracks.Count)
                    theInterfaceSettings.CaptureTrackIndx = 0;
                return GetCurrentCaptureTrack().LastNonEmptyFrame;
            }
        }

        /// <summary>
        /// Only as fresh as the last UpdateAnimationLength call that was not suspended.
        /// </summary>
        public long LastAnimationFrameIndx
        {
            get
            {
                return lastAnimationFrameIndx;
            }
        }
        /// <summary>
        /// The largest last non-empty frame index across all tracks, or 0 when no track has any
        /// content.
        /// </summary>
        public long LastNonEmptyFrameIndx
        {
            get
            {
                int maxFrameIndx = 0;
                foreach (ZuVideoTrack vt in VideoTracks)
                {
                    maxFrameIndx = Math.Max(vt.LastNonEmptyFrameIndx, maxFrameIndx);
                }
                return maxFrameIndx;
            }
        }
        /// <summary>
        /// Looks the track up by ID; an ID that VideoTracks cannot find is not handled here.
        /// </summary>
        public AnimationFrame LastNonEmptyFrame(Guid vidTrackID)
        {
            return VideoTracks.GetTrack(vidTrackID).LastNonEmptyFrame;       
        }
        public double Version
        {
            get { return version; }
        }
        public double PrideNixProjectVersion
        {
            get { return pridenixProjectVersion; }
        }

        ProjectFolderStructure FolderStrucure
        {
            get { return folderStructure; }
        }        

        /// <summary>
        /// Zoom value shared by the project and the static AnimationFrame.TimeLineScale.
        /// </summary>
        public int TimeLineScale
        {
            get { return timeLineScale; }
            set
            {
                // Only an actual change triggers the rectangle recalculation below.
                if (timeLineScale != value)
                {
                    // Written to the static first, so the frame rectangle updates below read the
                    // new value.
                    AnimationFrame.TimeLineScale = value;
                    timeLineScale = value;

                    // Every track recomputes its frame rectangles against the new scale.
                    if (VideoTracks != null)
                    {
                        foreach (ZuVideoTrack track in VideoTracks)
                        {
                            if (track != null)
                            {
                                track.UpdateFrameRectangles();
                            }
                        }
                    }
                    // The cursor collection is updated separately because it can be a dummy
                    // collection whose frames belong to no track.
                    if (CurrentPlaybackFrames != null)
                    {
                        foreach (AnimationFrame frame in CurrentPlaybackFrames)
                        {
                            frame.UpdateRects();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Subfolder names created under the data folder; images and preview hold the full and
        /// preview image files built by the path helpers below.
        /// </summary>
        public const string DefaultImagePath = "images";
        public const string PreviewImagePath = "preview";
        public const string DefaultSoundPath = "sounds";
        public const string DefaultSpritePath = "sprites";
        public string ProjectPath
        {
            get
            {
                return projectPath;
            }
        }

        /// <summary>
        /// With projectPath P and projectName Dog this returns P\Dog.&lt;ProjectFileExt&gt;; it
        /// stays null until paths are set and after Dispose.
        /// </summary>
        public string FullProjectPathandFilename
        {
            get
            {
                if (projectPath != null)
                {
                    // The extension comes from the shared branding settings, not from the file the
                    // project was opened from.
                    string filename = projectName + "." + AppBaseSettings.Branding.Brand.ProjectFileExt;
                    return Path.Combine(projectPath,filename );
                }
                return null;
            }
        }

        /// <summary>
        /// ProjectPath\dataFolder\sounds; Path.Combine throws when ProjectPath is still null.
        /// </summary>
        public string SoundsPath
        {
            get
            {
                string sndsPath = Path.Combine(ProjectPath, dataFolder);
                sndsPath = Path.Combine(sndsPath, DefaultSoundPath);
                return sndsPath;
            }
        }
        /// <summary>
        /// DataFolderPath\sprites; the new-project constructor creates the images, preview and
        /// sounds folders, so this path may not exist yet.
        /// </summary>
        public string SpritesPath
        {
            get
            {                
                string sndsPath = Path.Combine(DataFolderPath, DefaultSpritePath);
                return sndsPath;
            }
        }
        /// <summary>
        /// Returns just the project name, without the path and extension.
        /// </summary>
        public string ProjectName
        {
            get
            {
                return projectName;
            }
        }
        public Guid ProjectUniqueID
        {
            get
            {
                return mProjectUniqueID;
            }
        }
        public void SetProjectID(Guid id)
        {
            mProjectUniqueID = id;            
        }
        /// <summary>
        /// The setter always recomputes every active sound's frame timing and marks the project
        /// dirty, even when the value does not change.
        /// </summary>
        public float mFrameRate
        {
            get { return m_mFrameRate; }
            set
            {
                // Stored before UpdateActiveSoundsFrameRate runs, since the sounds read the
                // project's rate when they recompute.
                m_mFrameRate = value;
                UpdateActiveSoundsFrameRate();
                bIsDirty = true;
            }

        }
        /// <summary>
        /// Replacing the collection does not update the animation length; callers do that when
        /// needed.
        /// </summary>
        public ZuSoundCollection ActiveSounds
        {
            get { return _activeSounds; }
            set
            {
                _activeSounds = value;
            }
        }
        private ZuSoundCollection _activeSounds;
        /// <summary>
        /// Counts clip IDs gathered by the last CopyClips call.
        /// </summary>
        public int NumCopiedClips
        {
            get
            {
                return CopiedClipIDs.Count;
            }
        }
        /// <summary>
        /// This and the following pass-through properties read theInterfaceSettings, which only
        /// NewProject, OpenProject and SetInterfaceSettings assign; before that they throw.
        /// </summary>
        public System.Drawing.Size PreviewFrameSize
        {
            get
            {
                return theInterfaceSettings.PreviewFrameSize;
            }
        }
        public global::ZuGraphics.Size CaptureFrameSize
        {
            get
            {
                return (global::ZuGraphics.Size)theInterfaceSettings.CaptureFrameSize;
            }
        }
        public IxbeRix.ZuGraphics.ResizeImageMode ImageResizeMode
        {
            get
            {
                return theInterfaceSettings.NonConformingImagesMode;
            }
        }
        public bool ApplyChromaToLiveImage
        {
            get
            {
                return theInterfaceSettings.ApplyChromaToLiveImage;
            }
        }
        public bool ApplyChromaToCapturedImage
        {
            get
            {
                return theInterfaceSettings.ApplyChromaToCapturedImage;
            }
        }
        public global::ZuGraphics.ZuColor DefaultBackgroundColour
        {
            get
            {
                return defaultBackgroundColour;
            }
            set
            {
                defaultBackgroundColour = value;
            }
        }
        /// <summary>
        /// Sums from TopOfTitleTrack plus the title track height and the heights of all earlier
        /// tracks; with titles present and track heights 60 and 80, TopOfVideoTrack(2) is 30 + 30 +
        /// 60 + 80 = 200.
        /// </summary>
        public int TopOfVideoTrack(int trackIndx)
        {
            // TitleTrackHeight is 0 when there are no titles, so video tracks start right at
            // TopOfTitleTrack.
            int topPos= TopOfTitleTrack+TitleTrackHeight;
            for (int i=0; i < trackIndx; i++)
            {
                topPos += HeightOfVideoTrack(i);
                
            }
            return topPos;
        }
        

        /// <summary>
        /// Returns a float although both parts are integers; callers compare it against pixel
        /// coordinates.
        /// </summary>
        public float BottomOfVideoTrack(int trackIndx)
        {
            
            return TopOfVideoTrack(trackIndx) + HeightOfVideoTrack(trackIndx);
            
        }
        /// <summary>
        /// Out-of-range indexes count as height 0, so positions past the last track collapse onto
        /// its bottom edge and BottomOfVideoTrack(-1) equals the top of the first track.
        /// </summary>
        public int HeightOfVideoTrack(int trackIndx)
        {            
            if (trackIndx < VideoTracks.Count && trackIndx >=0)
            {
                return VideoTracks[trackIndx].Height;
            }
            else return 0;            
        }
        /// <summary>
        /// Throws if the ID is not found, since GetTrack's result is used directly.
        /// </summary>
        public int HeightOfVideoTrackByID(System.Guid trackID)
        {            
           return VideoTracks.GetTrack(trackID).Height;            
        }

        /// <summary>
        /// The title track takes TopOfTitleTrack pixels only while at least one title exists, so
        /// all video and sound tracks shift up when the last title goes.
        /// </summary>
        public int TitleTrackHeight
        {
            get { 
                if (Titles.Count > 0)
                {
                    return TopOfTitleTrack;
                }
                else
                {
                    return 0;
                }
                
            }
        }
        /// <summary>
        /// Returns the first track whose bottom edge lies strictly within SoundTrackSpacing pixels
        /// of Y; with a bottom at 200, Y values 196 to 204 hit, and no hit gives -1.
        /// </summary>
        public int MouseOverResizeVideoTrackRect(int Y)
        {        
            // Tracks are tested top-down, so if two edges are within range the upper track wins.
            for (int i = 0; i <VideoTracks.Count; i++)
            {
                // find which video track is closest to the mouse
                if (Y > BottomOfVideoTrack(i) - SoundTrackSpacing && Y < BottomOfVideoTrack(i) + SoundTrackSpacing)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Walks sound track slots from the top, including slots past the real tracks that
        /// HeightOfSoundTrack reports as 30 high, until a slot's bottom reaches the canvas height;
        /// -1 when no bottom edge is within range.
        /// </summary>
        public int MouseOverResizeAudioTrackRect(int Y, int canvasHeight)
        {
            int i = 0;
            while (true)
            {
                if (Y > BottomOfSoundTrack(i) - SoundTrackSpacing && Y < BottomOfSoundTrack(i) + SoundTrackSpacing)
                {
                    return i;                    
                }
                i++;
                // Reads the static project instead of this instance for the stop test.
                if (theProject.BottomOfSoundTrack(i) >= canvasHeight)
                    break;                    
            }
            return -1;
        }

        /// <summary>
        /// Sound tracks start at the bottom of the last video track; each earlier sound track adds
        /// its height plus SoundTrackSpacing, so with the video bottom at 200 and sound heights of
        /// 30, TopOfSoundTrack(2) is 200 + 35 + 35 = 270.
        /// </summary>
        public float TopOfSoundTrack(int sndTrackIndx)
        {
            // Truncated to int, so the sound layout always starts on a whole pixel.
            int topPos = (int) BottomOfVideoTrack(VideoTracks.Count - 1);

            for (int i = 0; i < sndTrackIndx; i++)
            {
                topPos += HeightOfSoundTrack(i) + SoundTrackSpacing;
                
            }
            return topPos;
        }

        /// <summary>
        /// Continuing the example, BottomOfSoundTrack(0) is 230, BottomOfSoundTrack(1) is 265 and
        /// BottomOfSoundTrack(2) is 300.
        /// </summary>
        public float BottomOfSoundTrack(int sndTrackIndx)
        {
            
            return TopOfSoundTrack(sndTrackIndx) + HeightOfSoundTrack(sndTrackIndx);
            
        }

        /// <summary>
        /// Slots beyond the real sound tracks report 30 pixels so the timeline can lay out empty
        /// sound rows below the last track; negative indexes are not guarded.
        /// </summary>
        public int HeightOfSoundTrack(int trackIndx)
        {            
            if (trackIndx < SoundTracks.Count)
            {
                return SoundTracks[trackIndx].Height;
            }
            else return 30;  
        }

        public bool ShowTitleTrack
        {
            get { return Titles.Count > 0; }
        }
        /// <summary>
        /// Finds the slot whose bottom edge first exceeds Ypos; with bottoms 230, 265 and 300, a
        /// Ypos of 250 gives 1, and a Ypos in the 230 to 234 spacing gap also gives 1.
        /// </summary>
        public int GetSoundTrackIndxFromY(int Ypos, int maxHeight)
        {
            // Anything above the first slot's bottom, including positions over the video tracks,
            // maps to sound track 0.
            if (Ypos < theProject.BottomOfSoundTrack(0))
                return 0;

            int i = 1;
            do
            {
                if (Ypos >= theProject.BottomOfSoundTrack(i - 1) && Ypos < theProject.BottomOfSoundTrack(i))
                {
                    return i;
                }
                i++;
            }
            while (theProject.BottomOfSoundTrack(i) < maxHeight);
            // When the loop stops because the next slot would reach maxHeight, the last slot
            // tested is returned even if Ypos is below it.
            return i - 1;
        }

        /// <summary>
        /// These obsolete helpers forward to the newer members; each returns exactly what the
        /// replacement property returns.
        /// </summary>
        [Obsolete("use SoundsPath", false)]
        public string GetSoundsPath()
        {
           return SoundsPath;
        }
        /// <summary>
        /// Same value as DataFolderPath: the project path combined with the data folder name.
        /// </summary>
        [Obsolete("use ProjectDataFolderPath", false)]
        public string GetProjectDataFolder()
        {
            return Path.Combine(ProjectPath,dataFolder);
        }
        [Obsolete("use ProjectName", false)]
        public string GetProjectName()
        {
            return ProjectName;
        }
        [Obsolete("use ProjectPath", false)]
        public string GetProjectPath()
        {
            return projectPath;
        }
        [Obsolete("use DefaultImagePath")]
        public string GetDefaultImagePath()
        {
            return DefaultImagePath;
        }
        [Obsolete("use DefaultImagePath")]
        public string GetPreviewImagePath()
        {
            return PreviewImagePath;
        }
        [Obsolete("use FrameCount")]
        public int GetFrameCount()
        {
            return FrameCount;
        }
        #endregion 

        #region Project Handling

        // used for importing old projects
        internal PrideNixProject(UMFrameActions.JalsaraProject OldProject, string fullProjectFilePath)
        {
            // Converts an older project by walking its frames through a UMImageProcessor: each
            // current frame becomes a new AnimationFrame appended to the first video track, and
            // the old project then moves to its next frame.
            UMFrameActions.UMImageProcessor UMCurrentFrameInfo = new UMFrameActions.UMImageProcessor();

            // Loads the first frame before the loop, so that frame is appended without an isValid
            // check.
            OldProject.GetCurrentFrame(UMCurrentFrameInfo);

            // Old integer clip numbers are mapped to fresh Guids, so frames that shared an old
            // clip keep sharing one new clip ID.
            Dictionary<int, System.Guid> clipIDs = new Dictionary<int, System.Guid>();

            do
            {
                // Every converted frame is created with the JPEG image format.
                AnimationFrame Af = new AnimationFrame(System.Drawing.Imaging.ImageFormat.Jpeg);
                Af.SetImageID(UMCurrentFrameInfo.GetImageID());

                if (!clipIDs.ContainsKey(UMCurrentFrameInfo.GetClipID()))
                {
                    clipIDs.Add(UMCurrentFrameInfo.GetClipID(), System.Guid.NewGuid());
                }
                Af.SetClipID(clipIDs[UMCurrentFrameInfo.GetClipID()]);
                
                Af.SetCaptureImageAutoGen(UMCurrentFrameInfo.IsBlank());
                Af.SetIsHidden(UMCurrentFrameInfo.isHidden());

                // All converted frames go onto the first track, since the old format has a single
                // sequence.
                VideoTracks[0].AddFrameLast(Af);

               // Both flags are passed as given to MoveToNextFame, followed by a fresh
               // GetCurrentFrame read that the loop test checks.
               OldProject.MoveToNextFame(false, true);
               OldProject.GetCurrentFrame(UMCurrentFrameInfo);

            } while (UMCurrentFrameInfo.isValid());

            // The old project's version is kept, so a later save stamps 3.1 through SaveProject.
            this.version = OldProject.GetVersion();

            // The old format carries no active sounds here, so the project starts with an empty
            // collection bound to itself.
            _activeSounds = new ZuSoundCollection(this);

            // The project path is the folder of the old file, and the data folder name follows the
            // New naming rule for the old project name.
            SetProjectPaths(Path.GetDirectoryName(fullProjectFilePath), OldProject.GetProjectName());
        }

        /// <summary>
        /// Creates a new project folder with its data folders.
        /// </summary>
        /// <param name="sProjectName"></param>
        /// <param name="sProjectPath"></param>
        private PrideNixProject(string sProjectName, string sProjectPath)
        {
            // Resets the static frame ID counter shared by every project instance.
            nxtFrameId = 0;
            // The project gets its own folder; with name Dog and path P it is P\Dog, and its data
            // folder becomes P\Dog\Dog [data].
            string pathToProjectFile = Path.Combine(sProjectPath, sProjectName);
            // CreateDirectory succeeds silently when the folder already exists.
            Directory.CreateDirectory(pathToProjectFile);

            // Must run before the data folder paths are built, since it sets dataFolder from the
            // project name.
            SetProjectPaths(pathToProjectFile, sProjectName);            
            
            // Only the images, preview and sounds subfolders are created here.
            string projectDataFolder = Path.Combine(pathToProjectFile, dataFolder);
            Directory.CreateDirectory(Path.Combine(projectDataFolder, DefaultImagePath));
            Directory.CreateDirectory(Path.Combine(projectDataFolder, PreviewImagePath));
            Directory.CreateDirectory(Path.Combine(projectDataFolder, DefaultSoundPath));

            // A fresh active sound collection bound to this project.
            _activeSounds = new ZuSoundCollection(this);
            // Runs before NewProject assigns interface settings, so the editing-mode checks that
            // consult theInterfaceSettings see null at this point.
            this.ActiveVideoTrackID = VideoTracks[0].VideoTrackID;
        }

        /// <summary>
        /// Replaces the single global project; the previous one is disposed with Dispose(true),
        /// which also clears the shared thumbnail cache and deletes temp undo files.
        /// </summary>
        public static PrideNixProject NewProject(string sProjectName, string sProjectPath, InterfaceSettings interfaceSettings, Color defaultbkgColour)
        {
            // Disposing first keeps only one project holding tracks and temp files at a time.
            if (_theProject != null)
            {
                _theProject.Dispose();
                _theProject = null;
            }
            // Interface settings and background colour are assigned after construction because the
            // constructor cannot receive them.
            _theProject = new PrideNixProject(sProjectName, sProjectPath);
            _theProject.theInterfaceSettings = interfaceSettings;
            _theProject.defaultBackgroundColour = defaultbkgColour;
            return _theProject;
        }
        /// <summary>
        /// Shared display and capture settings supplied by the host; several properties and capture
        /// methods read it directly.
        /// </summary>
        private InterfaceSettings theInterfaceSettings;
        private Color defaultBackgroundColour;

        /// <summary>
        /// The one open project; a number of instance methods reach it through this property
        /// instead of this, which matters only for the temporary instances made by import and
        /// GetDataProjectData.
        /// </summary>
        public static PrideNixProject theProject
        {
            get { return _theProject; }
        }
        /// <summary>
        /// Replaced by NewProject and OpenProject and set to null by Close.
        /// </summary>
        private static PrideNixProject _theProject = null;
        /// <summary>
        /// Static counter used by GetNextFrameID; the new-project constructor resets it and
        /// deserialization overwrites it from the file.
        /// </summary>
        private static int nxtFrameId=0;
        /// <summary>
        /// Loads a project file as the current project: binary deserialization first and, if
        /// anything in that path throws, the older UMFrameActions reader on the same file.
        /// </summary>
        public static PrideNixProject OpenProject(string filename, InterfaceSettings interfaceSettings, Color defaultbkgColour, BackgroundWorker bw)
        {
            // Hidden frames are switched off in the shared settings before tracks are rebuilt, so
            // indexes are computed without them.
            interfaceSettings.bShowHiddenFrames = false; // this is always off when loading a project
            if (_theProject != null)
            {
                _theProject.Dispose();
                _theProject = null;
            }
            // Must be set before Deserialize so the constructor can report progress on old-layout
            // files.
            projectLoadWorker = bw;
            Stream stream = null;
                        
            try
            {
                // FileMode.Open throws if the file is missing, which sends control to the
                // old-format fallback.
                stream = File.Open(filename, FileMode.Open);
                // ProjectSerializationBinder resolves the stored type names during
                // deserialization.
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bformatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter { Binder = new ProjectSerializationBinder() };
                _theProject = (PrideNixProject)bformatter.Deserialize(stream);
                
                // Paths are taken from where the file actually is, so a moved project still finds
                // its data folder.
                string projectPath = Path.GetDirectoryName(filename);
                // Forced to New after loading, whatever value the file held.
                _theProject.folderStructure = PrideNixProject.ProjectFolderStructure.New;
                _theProject.SetProjectPaths(projectPath, _theProject.projectName);
                _theProject.theInterfaceSettings = interfaceSettings;
                _theProject.defaultBackgroundColour = defaultbkgColour;

                // Every track rebuilds its frame indexes and clips before the cursor is placed on
                // the first frame.
                foreach (ZuVideoTrack vid in _theProject.VideoTracks)
                {
                    vid.RebuildFrameIndexesAndClips();
                }

                // Moves the cursor to the first node of AllTracksFrameList.
                _theProject.GotoFirstFrame();

                // Any clip selection saved in the file is cleared.
                _theProject.DeselectClips();
                stream.Close();
                stream = null;

                return _theProject;
            }
            catch (Exception)
            {
                // Any exception above, including one thrown after deserialization succeeded, lands
                // here and the file is reread by the old-format reader; errors from that reader
                // reach the caller.
                if (stream != null)
                {
                    stream.Close();
                }

                // The old reader chooses its format from the file extension.
                string ext = Path.GetExtension(filename);
                UMFrameActions.JalsaraProject OldProject = new UMFrameActions.JalsaraProject(ext);
                OldProject.OpenProject(filename);
                _theProject = new PrideNixProject(OldProject, filename);
                _theProject.theInterfaceSettings = interfaceSettings;
                _theProject.defaultBackgroundColour = defaultbkgColour;
                // The converted project's tracks are padded to its length, since no rebuild step
                // runs on this path.
                _theProject.UpdateAnimationLength();
                return _theProject;
            }
        }

        // Import from other Project
        public void ImportProject(string projectPathandFilename, int destIndx, bool importSounds, bool importTitles, bool splitSounds, bool splitTitles, BackgroundWorker bw)
        {

            Stream stream = null;
            // this should also save the tracks so it it can be undone            
            SaveStateForUndo(UndoActionType.EditFrames | UndoActionType.EditSounds | UndoActionType.EditTitles | UndoActionType.EditClips, ZuSharedClasses.Localization.LocalizeTools.GetString("urImportProject"),null);

            // The undo snapshot above covers frames, sounds, titles and clips and is taken before
            // this file is opened.
            stream = File.Open(projectPathandFilename, FileMode.Open);
            // Deserializes into a separate instance; only its data is copied and it is disposed at
            // the end.
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bformatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter { Binder = new ProjectSerializationBinder() };
            PrideNixProject projToImport;
            // finally closes the stream whether or not deserialization succeeds; a failure
            // propagates to the caller.
            try
            {
                projToImport = (PrideNixProject)bformatter.Deserialize(stream);
            }
            finally
            {
                stream.Close();
            }

            // The imported project's paths are set from its file location so its image and sound
            // files can be found for copying.
            string projPath = Path.GetDirectoryName(projectPathandFilename);
            // The project name comes from the file name, not from the name stored inside the file.
            projToImport.SetProjectPaths(projPath, Path.GetFileNameWithoutExtension(projectPathandFilename));

            // Need to rebuild clips before importing so that clip track order is proper.
            foreach (ZuVideoTrack vt in projToImport.VideoTracks)
            {
                vt.RebuildFrameIndexesAndClips();
            }

            // Pads the imported project's tracks and computes its LastAnimationFrameIndx.
            projToImport.UpdateAnimationLength();

            // Number of frames inserted; destination sounds and titles from destIndx on are pushed
            // along by this much, so a source last index of 47 shifts them by 48.
            int endframe = (int)projToImport.LastAnimationFrameIndx + 1;

            // The destination collection just before the insertion point; with destIndx 0 this
            // asks for index -1, finds nothing and returns null, so frames go to the start of each
            // track.
            AnimationFrameCollection insertAfterFrames = GetFramesAtIndex(destIndx - 1);

            // Also true when the destination position is not found; then the first imported frame
            // of each track is added at its start.
            bool noFrames = false;
            if (insertAfterFrames == null)
                noFrames = true;

            // Maps each source clip ID to one new Guid; the dictionary spans all tracks, so a clip
            // ID met again on a later track maps to the same new ID.
            Dictionary<Guid, Guid> clipIDs = new Dictionary<Guid, Guid>();

            // Copy Video Tracks
            for (int i = 0; i < projToImport.VideoTrackCount; i++)
            {
                // Destination tracks are added at the bottom until there are as many as the source
                // has; AddVideoTrackAtBottom also records its own undo entry.
                if (VideoTrackCount < i + 1)
                {
                    // The track list changed, so the cross-track list is rebuilt and the insertion
                    // collection fetched again.
                    AddVideoTrackAtBottom();
                    RebuildAllFramesList(-1, false);
                    if (insertAfterFrames != null)
                        insertAfterFrames = GetFramesAtIndex(destIndx - 1);
                }

                // The frame each newly added frame is inserted after; it advances with every
                // insertion to keep source order.
                AnimationFrame lastFrm = null;
                if (!noFrames)
                {
                    // A dummy insertion point is turned into a real frame by padding the tracks,
                    // so there is a node to insert after.
                    if (insertAfterFrames != null)
                        lastFrm = CheckForVirtualFrameAndExtendTrack(insertAfterFrames[i]);
                }

                // Progress per frame for this track; fcount++ reports the value before
                // incrementing, so progress starts at 0.
                double progesPercPerFrm = 100.00d / (double)projToImport.VideoTracks[i].FrameCount;
                int fcount=0;
                foreach (AnimationFrame frm in projToImport.VideoTracks[i])
                {
                    // The first frame seen with a given source clip ID creates its mapping.
                    if (!clipIDs.ContainsKey(frm.ClipID))
                        clipIDs.Add(frm.ClipID, Guid.NewGuid());
                    // Copies the source frame onto this destination track with the mapped clip ID.
                    AnimationFrame newFrm = new AnimationFrame(frm, VideoTracks[i].VideoTrackID, clipIDs[frm.ClipID], true);

                    // Captured images get a new ImageID one above the largest in
                    // AllTracksFrameList; the rebuild at the end of each iteration adds the new
                    // frame there, so the next call sees its ID.
                    if (frm.HasCapturedImage)
                        newFrm.SetImageID(GetNextImageID());
                    // The overlay image is keyed by the new frame's own FrameID.
                    if (frm.HasDrawingLayer)
                        newFrm.SetOverlayImageID(newFrm.FrameID);

                    // Each image variant is copied only if the source file exists, overwriting any
                    // file already at the new path.
                    string orignalImagePath = projToImport.GetFullImagePathFromFrame(frm);
                    if (File.Exists(orignalImagePath))
                        File.Copy(orignalImagePath, newFrm.FullCapturedImagePath, true);

                    // Preview copy of the captured image, written under the new frame's preview
                    // path.
                    string OrignalPreviewImagePath = projToImport.GetPreviewImagePathFromFrame(frm);
                    if (File.Exists(OrignalPreviewImagePath))
                        File.Copy(OrignalPreviewImagePath, newFrm.PreviewCaptureImagePath, true);

                    // Full drawing overlay image, if the source frame had one on disk.
                    string fullOverlayImagePath = projToImport.GetFullOverlayImagePathFromFrame(frm);
                    if (File.Exists(fullOverlayImagePath))
                        File.Copy(fullOverlayImagePath, newFrm.FullOverlayImagePath, true);

                    string previewOverlayImagePath = projToImport.GetPreviewOverlayImagePathFromFrame(frm);
                    if (File.Exists(previewOverlayImagePath))
                        File.Copy(previewOverlayImagePath, newFrm.PreviewOverlayImagePath, true);

                    // The chroma backup path is derived from the full image path by adding "_bkp"
                    // before the extension, in both projects.
                    string backupChromaPath = projToImport.GetBackupChromaImagePathFromFrame(frm);
                    if (File.Exists(backupChromaPath))
                        File.Copy(backupChromaPath, GetBackupChromaImagePathFromFrame(newFrm), true);

                    // AddNewFrame inserts after lastFrm and returns the frame that becomes the new
                    // insertion point.
                    if (!noFrames)
                        lastFrm = VideoTracks[i].AddNewFrame(newFrm, lastFrm);
                    else
                    {

                        // With no insertion point the first frame goes to the start of the track;
                        // clearing noFrames makes the following frames chain after it.
                        lastFrm = VideoTracks[i].AddFrameFirst(newFrm).Value;
                        VideoTracks[i].RebuildFrameIndexesAndClips();
                        // Only this track's first insertion takes this branch.
                        noFrames = false;
                    }

                    // Reasserts the mapped clip ID on the frame returned by the track.
                    lastFrm.SetClipID(clipIDs[frm.ClipID]);

                    // Empty frames have no image to build a thumbnail from.
                    if (newFrm.IsEmpty == false)                    
                        newFrm.LoadThumbnailImage(true);
                    

                    // Imported frames end up selected so the user sees what was added.
                    newFrm.Selected = true;
                    RebuildAllFramesList(-1, false); // Must rebuild here to ensure clips/frames are reindexed when  AddFrameAfter is called

                    // update the load progress
                    bw.ReportProgress((int)(fcount++*progesPercPerFrm), ZuSharedClasses.Localization.LocalizeTools.GetString("ImportingVideoTrack") + i.ToString());
                }

                // After a track's frames are in, each mapped clip gets its settings from the
                // source clip with the same position in the source track.
                foreach (KeyValuePair<Guid, Guid> entry in clipIDs)
                {
                    // A mapping made on another track finds no clip here and is skipped.
                    ZuVideoClip destClip = VideoTracks[i].ClipFromID(entry.Value);
                    ZuVideoClip sourceClip = projToImport.VideoTracks[i].ClipFromID(entry.Key);
                    if (destClip != null && sourceClip != null)
                    {
                        CopyClipDetails(destClip, sourceClip);
                    }

                    // ensures the clips are updated after the project merge
                    if (destClip != null)
                    {
                        destClip.Selected = true;
                        if (destClip.CapturedImagesAutoGen == true && destClip.AutoGenInfo != null)
                        {
                            destClip.RecreateAutoGenClipImgCache();
                            List<AnimationFrame> theFramesFromClip = theProject.GetFramesFromClip(destClip);
                            foreach (AnimationFrame af in theFramesFromClip)
                            {
                                af.LoadThumbnailImage(true);
                            }
                        }
                    }
                    

                }
            }


            // Add the Sounds
            if (importSounds)
            {
                // Only sound files referenced by the source's active sounds are imported; names
                // are compared lower-cased without directories.
                List<string> srcSndFilesUsed = new List<string>();

                // Collects the file name of every active sound in the source project.
                foreach (ZuSound sound in projToImport.ActiveSounds)
                {                    
                    srcSndFilesUsed.Add(Path.GetFileName(sound.Filename).ToLower());
                }

                
                
                // move source sounds along
                MoveSoundsAlong(destIndx, endframe, splitSounds);

                // import the source project sounds

                double progesPercPerSnd = 100.00d / (double)projToImport.ProjectSounds.Count;
                // Counts processed entries for the progress report.
                int sndCount=0;
                // ProjectSounds is iterated as an ArrayList of SndInfo entries.
                foreach (SndInfo s in (ArrayList)projToImport.ProjectSounds)
                {
                    // only import sounds that are used Active sounds
                    string filename = Path.GetFileName(s.ActiveFilename);

                    filename = filename.ToLower();

                    // Project sounds that no active sound uses are skipped, though they still
                    // advance the progress.
                    if (srcSndFilesUsed.Contains(filename))
                    {
                        // A bare file name means the file lives in the source project's sounds
                        // folder and must be copied.
                        if (string.IsNullOrEmpty(Path.GetDirectoryName(s.ActiveFilename))) // its local to destination project
                        {
                            string fromFile = Path.Combine(projToImport.SoundsPath, s.ActiveFilename);
                            string toFile = Path.Combine(this.SoundsPath, s.ActiveFilename);

                            // Avoids overwriting a destination sound file that already has the
                            // same name.
                            toFile = Utilities.GetUnqiueFilename(toFile);

                            // Overwrite is allowed here because the target name was just made
                            // unique.
                            File.Copy(fromFile, toFile, true);

                            string newName = Path.GetFileName(toFile);

                            // Registered under its possibly changed name as both the original and
                            // active file name.
                            ProjectSounds.Add(newName, newName);

                            // update any newsounds that were imported that we not unique
                            if (newName != s.ActiveFilename)
                            {
                                // Source active sounds using the old name are pointed at the
                                // renamed copy before they are cloned into this project below.
                                var snds = projToImport.ActiveSounds.FindSoundByFilename(s.ActiveFilename);
                                foreach (var snd in snds)
                                {
                                    snd.UpdateFilename(Path.Combine(this.SoundsPath, newName));
                                }
                            }
                        }
                        else
                        {
                            // seems to be a full path so just add the sound. Questionable but ok.
                            ProjectSounds.Add(s.OrignalFileName, s.ActiveFilename);
                        }
                    }
                   
                    // update the load progress
                    bw.ReportProgress((int)(sndCount++*progesPercPerSnd), ZuSharedClasses.Localization.LocalizeTools.GetString("ImportingSounds"));
                }

                // increase the indexes of active sounds from the destination project that are after dest frame

                foreach (ZuSound sndInfo in projToImport.ActiveSounds)
                {
                    // Each source active sound is cloned rather than moved, since the source
                    // project is disposed afterwards.
                    ZuSound newSound = sndInfo.Clone();
                    
                    // The untrimmed start is shifted by the insertion index, so a source sound at
                    // untrimmed frame 3 imported at destIndx 20 starts at 23.
                    ActiveSounds.Add(newSound, newSound.UnTrimmedStartFrame + destIndx);

                    // The sound keeps the same sound track position it had in the source project.
                    int trackIndx = projToImport.SoundTrackIndxFromID(sndInfo.SoundTrackID);

                    // Uses the destination track at that index.
                    newSound.SoundTrack = this.GetSoundTrackAtIndx(trackIndx);
                    
                    // A sound that fails to set up is logged and still left in the active list.
                    try
                    {
                        newSound.SetupSound();
                    }
                    catch (Exception e)
                    {
                        Debug.Write(e.Message);
                        ErrorLog.LogError(e, "Importing Project Sounds");
                    }

                    // Imported sounds are selected along with the imported frames and clips.
                    newSound.Selected = true;
                }
            }

            // Add the Titles
            if (importTitles)
            {
                // Existing titles at or after the insertion point are pushed along, splitting any
                // that span it when splitTitles is set.
                MoveTitlesAlong(destIndx, endframe, splitTitles);

                // Source titles are cloned into this project.
                foreach (ZuTitle title in projToImport.Titles)
                {
                    ZuTitle newTitle = (ZuTitle)title.Clone();

                    // Added before its start is shifted, since Titles holds the object itself.
                    Titles.Add(newTitle);

                    // Same offset as the frames: a title at frame 5 imported at destIndx 20 starts
                    // at 25.
                    newTitle.startFrame = newTitle.startFrame+destIndx;                    
                    newTitle.Selected = true;
                }
            }
            // Indexes and clips are rebuilt once more after all frames, sounds and titles are in.
            RebuildAllFrameIndexesAndClips();


            // The project length now covers imported frames, sounds and titles.
            UpdateAnimationLength();
            
            // Dispose(false) frees the imported instance's tracks and lists but keeps the shared
            // thumbnail cache and the temp undo files that belong to the open project.
            projToImport.Dispose(false); // imported project is no longer required  
        }

        /// <summary>
        /// gets data to display on open project dialog. Subsequent grab of project loses the capture frame
        /// when it first loaded.  Grabing the data separetly gets around this bug
        /// </summary>
        /// <param name="pathandfilename"></param>
        /// <param name="loadFirstFrame"></param>
        /// <returns></returns>
        public static OpenProjectData GetDataProjectData(string pathandfilename, bool loadFirstFrame)
        {
            // Loads into a separate instance, never into theProject, so the open-project dialog
            // can preview a file without replacing the current project.
            PrideNixProject proj = null;

            Stream stream = null;

            // Pridenix File Type of 2+
            try
            {
                // Same two-step strategy as OpenProject: binary format first, old reader on any
                // failure.
                stream = File.Open(pathandfilename, FileMode.Open);
                // The same binder as OpenProject resolves stored type names.
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bformatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter { Binder = new ProjectSerializationBinder() };
                proj = (PrideNixProject)bformatter.Deserialize(stream);
                // Paths come from the file location so image paths can be built for the preview.
                string projectPath = Path.GetDirectoryName(pathandfilename);            
                // Uses the project name stored in the file.
                proj.SetProjectPaths(projectPath, proj.projectName);

                stream.Close();
                stream = null;
            }
            catch (Exception)
            {
                // assume old project format
                if (stream != null)
                {
                    stream.Close();
                }

                // The old reader picks its format from the extension.
                string ext = Path.GetExtension(pathandfilename);
                UMFrameActions.JalsaraProject OldProject = new UMFrameActions.JalsaraProject(ext);
                OldProject.OpenProject(pathandfilename);            

                // Converts the old project just to read its frames.
                proj = new PrideNixProject(OldProject, pathandfilename);
            }


            // The count is the longest track measured in non-hidden frames, not the sum of tracks.
            int frameCount = 0;
            AnimationFrame firstFrameOfAnim = null;
            // Tracks are searched in order, so the first non-empty visible frame comes from the
            // upper-most track that has one.
            foreach (ZuVideoTrack vid in proj.VideoTracks)
            {
                // Each track's cursor is reset to its first frame before counting.
                vid.GotoFirstFrame(true);
                int holdCount = 0;
                foreach (AnimationFrame frm in vid)
                {
                    // Hidden frames count neither toward the length nor as the preview frame.
                    if (!frm.IsHidden)
                    {
                        holdCount++;
                        // Only the first non-empty visible frame found is kept.
                        if (frm.IsEmpty == false&& firstFrameOfAnim==null)
                            firstFrameOfAnim = frm;
                    }
                }
                // With visible lengths of 40 and 55 on two tracks, FrameCount is 55.
                frameCount = Math.Max(holdCount, frameCount);
            }


            // Update info
            OpenProjectData opd = new OpenProjectData();            
            // Set before the images are looked at.
            opd.FrameCount = frameCount;

            // Stays null when the first frame has neither a captured image nor a drawing layer;
            // File.Exists returns false for null.
            string imgPath = null;
            // The saved project thumbnail is preferred for the preview.
            string thumbnailPnFilename = Path.Combine(proj.ProjectPath,Path.Combine(proj.dataFolder,"thumbnail.png"));
                                
            // A project saved with SaveProject has this file, written before every save.
            if (File.Exists(thumbnailPnFilename))
            {
                opd.previewImage = Image.FromFile(thumbnailPnFilename);
            }


            // Without a visible non-empty frame there is no size text and, unless a thumbnail
            // exists, no preview.
            if (firstFrameOfAnim != null)
            {
                // The captured image is preferred; the drawing overlay is used only for frames
                // without a captured image.
                if (firstFrameOfAnim.HasCapturedImage)
                    imgPath = proj.GetFullImagePathFromFrame(firstFrameOfAnim);
                else
                    if (firstFrameOfAnim.HasDrawingLayer)
                        imgPath = proj.GetFullOverlayImagePathFromFrame(firstFrameOfAnim);
                
                // Loaded to read the frame size and as a fallback preview image.
                Image img=null;
                // The frame image is loaded only if it is on disk.
                if (File.Exists(imgPath))
                {
                    img = ZuGraphics.LoadImage(imgPath);
                    opd.FrameSizeText = img.Width.ToString() + " x " + img.Height.ToString();
                }

                // The frame image becomes the preview only when no thumbnail was found; otherwise
                // it is disposed after its size has been read.
                if (opd.previewImage == null)
                    opd.previewImage = img;
                else if (img != null)
                    img.Dispose();
            }



            // The name stored in the file, not the file name.
            opd.ProjectName = proj.ProjectName;

            // Dispose(false) leaves the open project's shared thumbnail cache and temp undo files
            // alone.
            proj.Dispose(false);



            return (opd);
        }

        /// <summary>
        /// Assigns the settings to the static current project rather than to the instance the
        /// method is called on.
        /// </summary>
        public void SetInterfaceSettings(InterfaceSettings interfaceSettings)
        {
            _theProject.theInterfaceSettings = interfaceSettings;
        }
        /// <summary>
        /// Copies a clip's name, fades, speed and a cloned auto-generation setup onto another clip,
        /// used when imported frames have formed new clips.
        /// </summary>
        private void CopyClipDetails(ZuVideoClip destClip, ZuVideoClip sourceClip)
        {
            // Cloned so both clips do not share one settings object.
            destClip.AutoGenInfo = Utilities.Clone<AutoGenerateInformation>(sourceClip.AutoGenInfo);
            destClip.ClipName = sourceClip.ClipName;
            destClip.FadeIn = sourceClip.FadeIn;
            destClip.FadeInColour = sourceClip.FadeInColour;
            destClip.FadeInFrameCount = sourceClip.FadeInFrameCount;
            destClip.FadeInMode = sourceClip.FadeInMode;
            destClip.FadeOut = sourceClip.FadeOut;
            destClip.FadeOutColour = sourceClip.FadeOutColour;
            destClip.FadeOutFrameCount = sourceClip.FadeOutFrameCount;
            destClip.speedAdjust = sourceClip.speedAdjust;
        }

        /// <summary>
        /// Splits a title at Indx into two: a title at 10 with EndFrame 19 split at 15 gives a new
        /// title from 15 with duration 5 and leaves the original at 10 with duration 5.
        /// </summary>
        public void SplitTitle(ZuTitle title, int Indx)
        {
            // The clone gets a new ID so both titles can be told apart in Titles.
            ZuTitle newTitle = Utilities.Clone<ZuTitle>(title);
            newTitle.GenerateNewID();

            Titles.Add(newTitle);

            // The new title runs from Indx up to the original end inclusive.
            UpdateTitlePosition(newTitle, Indx, title.EndFrame - Indx + 1);
            // The original now ends just before Indx.
            UpdateTitlePosition(title, title.StartFrame, Indx - title.StartFrame);
        }

        /// <summary>
        /// Splits a sound at Indx by adding a copy that skips the part before Indx and trimming the
        /// original to end at Indx; with untrimmed start 10, length 30 and Indx 25, the copy's
        /// start offset is 15 and the original's end offset is 15.
        /// </summary>
        public void SplitSound(ZuSound snd, int Indx)
        {
            // AddActiveSound constructs a new sound from snd and adds it to ActiveSounds, updating
            // the length.
            ZuSound newSnd = AddActiveSound(snd);
            newSnd.SetupSound();
            // The copy skips the frames before Indx, measured from the untrimmed start.
            newSnd.StartOffsetFrameCount = Indx - snd.UnTrimmedStartFrame;

            // The copy keeps the original's end trim.
            UpdateSoundEndOffset(newSnd, snd.EndOffsetFrameCount);

            // Trims the original so it stops at Indx.
            UpdateSoundEndOffset(snd, snd.UnTrimmedStartFrame + snd.LengthInFrames - Indx);
            
        }


        /// <summary>
        /// Makes room for Amount frames at StartIndx: sounds playing across StartIndx are split
        /// first when asked, then every sound whose trimmed start is at or after StartIndx moves
        /// forward by Amount.
        /// </summary>
        public void MoveSoundsAlong(int StartIndx, int Amount, bool split)
        {
            // split audio if required
            
            if (split)
            {
                // Sounds to split are gathered first because SplitSound adds to ActiveSounds,
                // which must not change while it is being enumerated.
                List<ZuSound> soundsToDelete = new List<ZuSound>();

                // SoundShouldBePlayingAtFrame selects the sounds heard at the insertion frame.
                foreach (ZuSound sound in ActiveSounds)
                {
                    if (sound.SoundShouldBePlayingAtFrame(StartIndx))
                    {
                        soundsToDelete.Add(sound);
                    }
                }
                foreach ( ZuSound sound in soundsToDelete)
                {
                    // Nothing is split at frame 0, since no part of a sound can lie before it.
                    if (StartIndx != 0)
                    {
                        SplitSound(sound, StartIndx);
                    }
                }
            }

            // Push remaining sounds forward
            foreach (ZuSound sound in ActiveSounds)
            {
                // Compared on the trimmed start but moved on the untrimmed start, which shifts the
                // whole sound including its trimmed part.
                if (sound.TrimmedStartFrame >= StartIndx)
                {
                    sound.UnTrimmedStartFrame += Amount;
                }
            }
            
        }
        /// <summary>
        /// Same idea for titles: titles that start before StartIndx and end after it are split when
        /// asked, then every title starting at or after StartIndx moves forward by Amount.
        /// </summary>
        public void MoveTitlesAlong(int StartIndx, int Amount, bool split)
        {
            // split titles if required
            
            if (split)
            {
                // Collected first because SplitTitle adds to Titles.
                List<ZuTitle> TitlesToDelete = new List<ZuTitle>();
                foreach (ZuTitle title in Titles)
                {
                    // A title at 10 with duration 10 spans StartIndx 15, since 10 < 15 and 10 + 10
                    // > 15; one starting exactly at 15 is only moved.
                    if (title.startFrame < StartIndx && title.startFrame + title.Duration > StartIndx)
                    {
                        TitlesToDelete.Add(title);
                    }
                }

                // The new half made by SplitTitle starts at StartIndx, so the loop below moves it
                // along with later titles.
                foreach (ZuTitle title in TitlesToDelete)
                {
                    SplitTitle(title, StartIndx);
                }
            }

            // Push remaining Titles forward
            foreach (ZuTitle title in Titles)
            {
                // Titles starting exactly at StartIndx are moved too.
                if (title.startFrame >= StartIndx)
                {
                    title.startFrame = title.StartFrame + Amount;
                }
            }
        }

        /// <summary>
        /// Pulls titles starting at or after StartIndx back by Amount; nothing clamps a start at 0.
        /// </summary>
        public void MoveTitlesBack(int StartIndx, int Amount)
        {
            foreach (ZuTitle title in Titles)
            {
                // Same start test as MoveTitlesAlong, so the two reverse each other for titles
                // that were not split.
                if (title.startFrame >= StartIndx)
                {
                    title.startFrame = title.StartFrame - Amount;
                }
            }
        }

        /// <summary>
        /// Decides the layout by which data folder exists beside the project file; for "My Film" it
        /// looks for "_my_film" (Old) and "My Film [data]" (New).
        /// </summary>
        public static ProjectFolderStructure CheckFolderStructureOfProject(string fullpathtoprojectfile)
        {
            string projectPath = Path.GetDirectoryName(fullpathtoprojectfile);
            string projectname = Path.GetFileNameWithoutExtension(fullpathtoprojectfile);

            // Both candidate names are built from the file name, not from anything inside the
            // file.
            string dataFolderOld = GetSafeDataFolderName(projectname, ProjectFolderStructure.Old);
            string dataFolderNew = GetSafeDataFolderName(projectname, ProjectFolderStructure.New);

            string oldPath = Path.Combine(projectPath, dataFolderOld);
            string newPath = Path.Combine(projectPath, dataFolderNew);

            // Old is tested first, so a project with both folders is reported as Old.
            if (Directory.Exists(oldPath))
                return ProjectFolderStructure.Old;
            else if (Directory.Exists(newPath))
                return ProjectFolderStructure.New;
            else
                return ProjectFolderStructure.Unknown;
        }

        /// <summary>
        /// This re-saves an old project to new and updates the submitted path to the versions with the data folder . always return the latest version.
        /// </summary>
        /// <param name="fullpathtoOldprojectfile"></param>
        /// <returns></returns>
        /// 
        public static string ReorganiseOldProjectFolderStructure(string fullpathtoOldprojectfile)
        {
            // Only Old-layout projects are reorganised; other layouts return the path unchanged.
            ProjectFolderStructure pfs = CheckFolderStructureOfProject(fullpathtoOldprojectfile);
            // Old layout means the project file and its "_name" data folder sit side by side.
            if (pfs == ProjectFolderStructure.Old)
            {
                string projectname = Path.GetFileNameWithoutExtension(fullpathtoOldprojectfile);


                string projectPath = Path.GetDirectoryName(fullpathtoOldprojectfile);
                // The project file and data move into a new subfolder named after the project;
                // P\Dog.ext with P\_dog becomes P\Dog\Dog.ext with P\Dog\Dog [data].
                string newpath = Path.Combine(projectPath, projectname);
                // Utilities.GetUnqiueFilename picks another folder name when the chosen one is
                // taken.
                newpath = Utilities.GetUnqiueFilename(newpath);

                // The project file keeps its file name inside the new folder.
                string newProjectFile = Path.Combine(newpath, Path.GetFileName(fullpathtoOldprojectfile));

                string dataFolderOld = GetSafeDataFolderName(projectname, ProjectFolderStructure.Old);
                string olddataFolderPath = Path.Combine(projectPath, dataFolderOld);

                string dataFolderNew = GetSafeDataFolderName(projectname, ProjectFolderStructure.New);
                string newDataFolderPath = Path.Combine(newpath, dataFolderNew);

                // Both the project file and the old data folder must exist; otherwise nothing is
                // moved and the original path is returned.
                if (File.Exists(fullpathtoOldprojectfile) && Directory.Exists(olddataFolderPath))
                {
                    // The target folder must exist before the file and folder are moved into it.
                    Directory.CreateDirectory(newpath);
                    File.Move(fullpathtoOldprojectfile, newProjectFile);
                    // The data folder is renamed to the New naming rule as it moves.
                    Directory.Move(olddataFolderPath, newDataFolderPath);

                    // The Hidden attribute is removed from the moved data folder.
                    DirectoryInfo di = new DirectoryInfo(newDataFolderPath);
                    di.Attributes &= ~FileAttributes.Hidden;

                    return newProjectFile;
                }
            }
            // Returned unchanged when the layout was not Old or the files were missing.
            return fullpathtoOldprojectfile;

        }

        /// <summary>
        /// Loads every track's frame images and collects the images each track reports as problems,
        /// tracks in order.
        /// </summary>
        public System.Collections.ArrayList LoadProjectFrames(BackgroundWorker bwLoadProject, System.ComponentModel.DoWorkEventArgs e, Size previewImageSize)
        {
            System.Collections.ArrayList problemImages = new System.Collections.ArrayList();
            // Each track receives the same worker and event arguments, so cancellation and
            // progress are handled inside the tracks.
            foreach (ZuVideoTrack vt in VideoTracks)
            {
                problemImages.AddRange(vt.LoadFrameImages(bwLoadProject, e, previewImageSize));
            }
            return problemImages;
        }
        /// <summary>
        /// Marks the project as changed; IsDirty reports it.
        /// </summary>
        public void makeDirty()
        {
            bIsDirty = true;
        }

        /// <summary>
        /// Clears the changed flag, for example after the host has saved.
        /// </summary>
        public void clearDirty()
        {
            bIsDirty = false;
        }
        /// <summary>
        /// True when CopyFrames found at least one selected frame.
        /// </summary>
        public bool FramesInClipBoard
        {
            get
            {
                return CopyFramesClipBoard.Count > 0;
            }
        }
        /// <summary>
        /// Replaces the clipboard with the selected frames of every track, in track order.
        /// </summary>
        public void CopyFrames()
        {
            // Frames from an earlier copy are dropped first.
            CopyFramesClipBoard.Clear();
            foreach (ZuVideoTrack t in VideoTracks)
            {
               CopyFramesClipBoard.AddRange(t.GetSelectedFrames());
            }
        }
        /// <summary>
        /// Sets the folder and name and derives the data folder name; it always uses the New naming
        /// rule, whatever folderStructure says.
        /// </summary>
        private void SetProjectPaths(string pathToProjectFile, string projectname)
        {   
            projectPath = pathToProjectFile;
            projectName = projectname;
            // With projectname Dog this gives "Dog [data]".
            dataFolder = GetSafeDataFolderName(projectname);
        }


        #region "project thumbnails"

        /// <summary>
        /// File name of the project thumbnail inside the data folder; GetDataProjectData reads the
        /// same name.
        /// </summary>
        private const string ProjectThumbnailFilename = "thumbnail.png";
        /// <summary>
        /// Full path of the thumbnail in the project's data folder.
        /// </summary>
        string ProjectThumbnailFilenameAndPath
        {
            get
            {
                string projectDataFolder = Path.Combine(projectPath, dataFolder);
                return Path.Combine(projectDataFolder, ProjectThumbnailFilename);
            }
        }

        /// <summary>
        /// Writes a 320 by 240 composite of the collection at index 1, titles included, as the
        /// project thumbnail.
        /// </summary>
        private void SaveProjectThumbnail()
        {
            // When AllTracksFrameList holds one collection or none, GetFramesAtIndex returns a
            // dummy collection and that is composited instead.
            AnimationFrameCollection AFC = GetFramesAtIndex(1);
            if (AFC != null)
            {
                Bitmap thumbnailBitmap;                
                // The out bitmap is a fresh 32bpp image owned here and disposed after saving.
                CreateCompositeFrame(AFC, new Size(320, 240), out thumbnailBitmap, true, true);
                string projectDataFolder = Path.Combine(projectPath, dataFolder);
                
                // Saved in the format Image.Save chooses by default.
                thumbnailBitmap.Save(ProjectThumbnailFilenameAndPath);
                thumbnailBitmap.Dispose();
            }
        }


        #endregion

        /// <summary>
        /// Writes the whole object graph to FullProjectPathandFilename and returns true only when
        /// serialization finishes.
        /// </summary>
        public bool SaveProject()
        {
            // Stamps the current format version before GetObjectData writes it.
            version = pridenixProjectVersion;
            // Written outside the try below, so an exception from it reaches the caller before the
            // project file is touched.
            SaveProjectThumbnail();
            
            bool saved = false;
            // Skips the write when a save is already marked in progress.
            if(!t)
                    try
                    {
                        Stream stream;
                        t = true;
                        // The lock is held while the file is created, serialized and closed.
                        lock (SaveProjectLocker)
                        {

                            // FileMode.Create truncates an existing project file before writing.
                            stream = File.Open(FullProjectPathandFilename, FileMode.Create);
                            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bformatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                            // Invokes GetObjectData on this project and serializes each value it
                            // adds.
                            bformatter.Serialize(stream, this);
                            stream.Close();
                            saved = true;

                        }
                    }
                    catch (Exception er)
                    {
                        // A failed write is logged and reported through the false return rather
                        // than thrown.
                        ErrorLog.LogError(er, "Saving project");
                    }
                    finally
                    {
                        t = false;
                    }

            // False when the write failed or was skipped.
            return saved;
            }

        /// <summary>
        /// Saves under a new name and folder; the data folder name is taken from the caller as
        /// given, and no data files are created, copied or moved.
        /// </summary>
        public void SaveProjectAs(string sProjectName, string sDataFolder, string sProjectPath)
        {
            projectPath = sProjectPath;
            // Image and sound paths built after this point resolve against the new data folder.
            dataFolder = sDataFolder;
            projectName = sProjectName;
            SaveProject();
        }
        #endregion

        #region CleanUp

        /// <summary>
        /// Disposes the current project with Dispose(true) and clears the global reference.
        /// </summary>
        public static void Close()
        {
            if (_theProject != null)
            {
                _theProject.Dispose();
                _theProject = null;
            }
        }
        /// <summary>
        /// Full disposal, including the shared thumbnail cache and the temp undo files.
        /// </summary>
        private void Dispose()
        {
            Dispose(true);
        }
        /// <summary>
        /// Frees tracks, sounds, clipboards and paths; clearStaticStuff decides whether state
        /// shared with other instances, the thumbnail cache and temp undo files, is also cleared.
        /// </summary>
        private void Dispose(bool clearStaticStuff)
        {
            // Only these three UI callbacks are detached here; the other delegate fields keep
            // their handlers.
            UpdateRedoMenuItem = null;
            UpdateUndoMenuItem = null;
            AnimationLengthChanged = null;

            // Each track releases its own frames and images.
            foreach (ZuVideoTrack Vt in VideoTracks)
            {
                Vt.Dispose();

            }
            // The thumbnail cache is static and shared, so temporary instances pass false to keep
            // it for the open project.
            if (clearStaticStuff)
            {
                AnimationFrame.ClearThumbImagesCache();
            }
            // Clears UndoActions and RedoActions.
            ClearUndoRedo();

            // RemoveRange on an empty collection would also be harmless; the check only skips the
            // call.
            if (ActiveSounds.Count > 0)
            {
                ActiveSounds.RemoveRange(0, ActiveSounds.Count);                
            }

            // ProjectSounds can be null only if deserialization left it so before the null check
            // there; other paths always create a list.
            if (ProjectSounds != null)
            {
                if (ProjectSounds.Count > 0)
                    ProjectSounds.RemoveRange(0, ProjectSounds.Count);
            }
            CopyFramesClipBoard.Clear();
            CopyClipFramesClipBoard.Clear();

            // Nulling the paths makes path properties fail fast if the disposed instance is used
            // again.
            projectName = null;
            projectPath = null;
            dataFolder = null;

            // Temp undo file deletion only runs for full disposal.
            if (clearStaticStuff)
            try
            {
                // Deletes every file with the undo extension in the local temp folder, which is
                // where SaveMultiEditStateForUndo and MultFrameImageHolder write their snapshots.
                string[] files = Directory.GetFiles(Utilities.GetLocalTempPath(), "*" + UndoFileExt);

                foreach (string file in files)
                {
                    File.Delete(file);
                }
            }
            catch (Exception er)
            {
                // A failure while deleting is logged and not rethrown, so disposal still
                // completes.
                ErrorLog.LogError(er, "Disposing project");
            }
        }
        /// <summary>
        /// The data folder name only; DataFolderPath combines it with the project path.
        /// </summary>
        public string DataFolder
        {
            get
            {
                return dataFolder;
            }
        }

        /// <summary>
        /// gets the path to the project data folder for any given project
        /// </summary>
        public string DataFolderPath
        {
            get
            {
                // Throws through Path.Combine if the project path is null, as after Dispose.
                string dataFolderPath = Path.Combine(ProjectPath, dataFolder);                
                return dataFolderPath;
            }
        }

        /// <summary>
        /// Reads the shared interface settings, which OpenProject switches off when loading.
        /// </summary>
        public bool ShowHiddenFrames
        {
            get { return theInterfaceSettings.bShowHiddenFrames; }
        }

        /// <summary>
        /// Rebuilds every track's indexes and clips, which reads the hidden-frames setting from the
        /// shared interface settings.
        /// </summary>
        public void EnableHiddenFrames(bool show)
        {
            // rebuild Clip list taking into account any hidden frames which may
            // change Clip indexes

            foreach (ZuVideoTrack vt in VideoTracks)
            {
                // Hidden frames shift indexes, so every track must be rebuilt when the setting
                // changes.
                vt.RebuildFrameIndexesAndClips();
            }
        }

        /// <summary>
        /// Each track holds its selected frames numFrames times; the length is recalculated once at
        /// the end instead of after each track.
        /// </summary>
        public void HoldSelectedFrames(int numFrames)
        {
            // Suspension keeps track edits from triggering repeated UpdateAnimationLength runs.
            SuspendUpdateAnimationLength();
            foreach (ZuVideoTrack vt in VideoTracks)
            {
                vt.HoldSelectedFrames(numFrames);
            }
            // Forced, so the length is recalculated even if no track requested it.
            ResumeUpdateAnimationLength(true);
        }

        /// <summary>
        /// True only when a single track has more than one selected frame; one selected frame on
        /// each of two tracks gives false.
        /// </summary>
        public bool MoreThanOneFrameSelected
        {
            get
            {
                bool more = false;
                foreach (ZuVideoTrack vt in VideoTracks)
                {
                    more = more || vt.MoreThanOneFrameSelected;
                }
                return more;
            }
        }

        /// <summary>
        /// True when any track has a selected frame.
        /// </summary>
        public bool FramesSelected
        {
            get
            {
                bool selected = false;
                foreach (ZuVideoTrack vt in VideoTracks)
                {
                    selected = selected || vt.FramesSelected;
                }
                return selected;
            }
        }

        /// <summary>
        /// Regenerates a blank clip's background image on its first visible frame and points every
        /// frame of the clip at that image; errors are logged, not thrown.
        /// </summary>
        public void ChangeBlankClipImage(ZuVideoClip Clip, AutoGenerateInformation newBkgInfo, Size ProductionFrameSize)
        {
            try
            {
                // The preview and full image files of the first visible frame are overwritten with
                // the new background.
                ReCreateBlankFrameImageFile(Clip.FirstVisibleFrame, newBkgInfo, ProductionFrameSize);

                // Recreate the cached Image for this clip
                Clip.RecreateAutoGenClipImgCache();

                // Chnage all the frames in the Clip to the new ImageId. Otherwise only the first
                // frame will actually be changed.
                VideoTracks.GetTrack(Clip.VideoTrackID).ChangeImageIDForClip((Guid)Clip.ID, Clip.FirstVisibleFrame.ImageID);
            }
            catch (Exception e)
            {
                ErrorLog.LogError(e);
            }

        }

        /// <summary>
        /// Writes the same generated image to both the preview path and the full path, so the
        /// preview file is not reduced in size.
        /// </summary>
        void ReCreateBlankFrameImageFile(AnimationFrame frame, AutoGenerateInformation newBkgInfo, Size ProductionFrameSize)
        {
            // Generated at production frame size from the background settings.
            Image Thumb = ZuVideoClip.CreateBackgroundImage(newBkgInfo, ProductionFrameSize);

            // Saved in the format Image.Save chooses by default.
            Thumb.Save(frame.PreviewCaptureImagePath);
            Thumb.Save(frame.FullCapturedImagePath);

            Thumb.Dispose();
        }
        #endregion 


        #region Frame handling

        // this count includes the hidden frames
        public int FrameCount
        {
            // Number of timeline positions in AllTracksFrameList, not the number of frames summed
            // over tracks.
            get { return AllTracksFrameList.Count; }
        }

        // this count included the hidden frames unless the hidden frame mode is off
        public int VisibleFrameCount
        {
            get
            {
                // Returns the same count as FrameCount.
                return AllTracksFrameList.Count;
            }
        }

        // this is the frame index within the current timeline, including hidden when view hidden is on
        public int CurrentFrameIndex
        {
            get
            {
                // The cursor collection's Index; with no cursor the collection count is returned.
                if (CurrentPlaybackFrames != null)
                {
                    return CurrentPlaybackFrames.Index;
                }
                else return VisibleFrameCount;
            }
        }

        // this is actual indx of  without hidden
        public int CurrentFramePosition
        {
            get
            {
                // The cursor collection's Position; with no cursor the collection count is
                // returned.
                if (CurrentPlaybackFrames != null)
                {
                    return CurrentPlaybackFrames.Position;
                }
                else return FrameCount;
            }
        }

        /// <summary>
        /// Adds a captured image as a new frame on the given track's clip, then recalculates the
        /// length.
        /// </summary>
        public AnimationFrame AddNewFrame(Image dataImage, Guid ClipID, Guid videoTrackID, bool disposeImage)
        {
            AnimationFrame frame = VideoTracks.GetTrack(videoTrackID).AddNewFrame(dataImage, ClipID, disposeImage);
            // The new frame may extend the project, so the length is recalculated.
            UpdateAnimationLength();
            return frame;
        }

        /// <summary>
        /// Imports an image file onto the given track at destFrame; the length is left to the
        /// caller.
        /// </summary>
        public AnimationFrame ImportNewFrame(string orignalFileName, Guid ClipID, Guid videoTrackID, AnimationFrame destFrame)
        {
            AnimationFrame frame = VideoTracks.GetTrack(videoTrackID).ImportNewFrame(orignalFileName, ClipID, destFrame, true);
            return frame;
        }

        /// <summary>
        /// Same as the file overload but takes a bitmap already in memory.
        /// </summary>
        public AnimationFrame ImportNewFrame(Bitmap image, Guid ClipID, Guid videoTrackID, AnimationFrame destFrame)
        {
            AnimationFrame frame = VideoTracks.GetTrack(videoTrackID).ImportNewFrame(image, ClipID, destFrame);
            return frame;
        }

        /// <summary>
        /// Each track hides its own frames of the given clips for a cut.
        /// </summary>
        public void HideClipsForCut(List<TimeLineObject> clips)
        {
            foreach (ZuVideoTrack vt in VideoTracks)
            {
                vt.HideClipsForCut(clips);
            }
        }

        /// <summary>
        /// Marks frames HiddenForCut and rebuilds every track so they drop out of the indexing;
        /// MoveFrames with PasteFromCut makes them visible again where they are pasted.
        /// </summary>
        public void HideFramesForCut(List<AnimationFrame> frames)
        {
            // Only the visibility state changes; the frames stay in their tracks.
            ChangeStateOfFrames(frames, AnimationFrame.FrameVisibleState.HiddenForCut);

            // Rebuilding recomputes indexes without the newly hidden frames.
            foreach (ZuVideoTrack vt in VideoTracks)
                vt.RebuildFrameIndexesAndClips();
        }

        /// <summary>
        /// Sets the same visibility state on every given frame.
        /// </summary>
        static internal void ChangeStateOfFrames(List<AnimationFrame> frames, AnimationFrame.FrameVisibleState state)
        {
            foreach (AnimationFrame f in frames)
            {
                f.FrameState = state;
            }
        }
        /// <summary>
        /// The undo snapshot is taken before any track reverses its selection.
        /// </summary>
        public void ReverseSelectedFrames()
        {
            // EditFrames snapshots the frame lists so the reversal can be undone.
            SaveStateForUndo(UndoActionType.EditFrames, ZuSharedClasses.Localization.LocalizeTools.GetString("urReverseFrames"), null);
            foreach (ZuVideoTrack vt in VideoTracks)
                vt.ReverseSelectedFrames();
        }
        /// <summary>
        /// Selects every frame of the selected clips, then reverses those frames.
        /// </summary>
        public void ReverseSelectedClips()
        {
            // Reverse works on selected frames, so clip selection must first become frame
            // selection.
            this.ReselectFramesInSelectedClips();
            this.ReverseSelectedFrames();
        }
        /// <summary>
        /// Each track selects the frames of its selected clips and returns those clips; the
        /// combined list is returned in track order.
        /// </summary>
        public System.Collections.ArrayList ReselectFramesInSelectedClips()
        {
            System.Collections.ArrayList clips = new System.Collections.ArrayList();
            foreach (ZuVideoTrack vt in VideoTracks)
            {
                clips.AddRange(vt.ReselectFramesInSelectedClips());
            }
            return clips;
        }

        /// <summary>
        /// Deletes the selected frames of every track after one undo snapshot, then tries to keep
        /// the cursor at the same index.
        /// </summary>
        public void DeleteSelectedFrames(bool permanent, bool replaceWithEmpty)
        {
            // An empty project has nothing to delete, and no undo entry is recorded.
            if (FrameCount == 0)
                return;

            // Taken before deletion so undo restores the frames.
            SaveStateForUndo(UndoActionType.EditFrames, ZuSharedClasses.Localization.LocalizeTools.GetString("urDeleteFrames"),null);

            // Store the current index so we can update the currentframe after the deletion if it is in the current track
            int CurrentIndx = CurrentFrameIndex;

            // Each track deletes its own selected frames, permanently or as hidden, replaced with
            // empty frames if asked.
            foreach (ZuVideoTrack vt in VideoTracks)
            {
                vt.DeleteSelectedFrames(permanent, replaceWithEmpty);
            }

            // Select a frame from within the same clip in the current track
            if (!ShowHiddenFrames)
            {
                // When hidden frames are not shown, the first collection with the old index gets
                // its first-track frame selected and the method returns at once, so the length
                // update below runs only when no collection has that index or hidden frames are
                // shown.
                foreach (AnimationFrameCollection af in this)
                {
                    // Compares against the index saved before deletion.
                    if (af.Index == CurrentIndx)
                    {
                        SelectFrame(af[0]);
                        return;
                    }
                }
            }

            // Reached only when the early return above did not happen.
            UpdateAnimationLength();
            
        }

        /// <summary>
        /// Deletes the active frame from the active track after an undo snapshot, then rebuilds
        /// that track and recalculates the length.
        /// </summary>
        public void DeleteCurrentFrame()
        {
            SaveStateForUndo(UndoActionType.EditFrames, ZuSharedClasses.Localization.LocalizeTools.GetString("urDeleteFrames"),null);
            // Works on the active track's frame at the cursor; on a dummy position that frame
            // belongs to no track.
            VideoTracks[ActiveVideoTrackIndex].DeleteFrame(ActivePlaybackFrame);
            VideoTracks[ActiveVideoTrackIndex].RebuildFrameIndexesAndClips();
            UpdateAnimationLength();
        }
        
        /// <summary>
        /// Deletes every selected clip; with saveForUndo, nested undo saves are merged into one
        /// entry labelled with the delete text.
        /// </summary>
        public void DeleteSelectedClips(bool permanent, bool replaceWithEmpty, bool saveForUndo)
        {
            // Nothing happens when no clip is selected.
            int clipsSelected = ClipsSelected;

            if (clipsSelected == 0)                
                return;

            string Text = null;
            
            // While suspended, SaveStateForUndo still snapshots the first time it sees a flag but
            // only records the flags; ResumeUndoStateSaving then stores one entry for all of them.
            if (saveForUndo)
            {
                // Must come before the SaveStateForUndo below so that call only adds pending
                // flags.
                SuspendUndoStateSaving();
            }
            // Track deletions would otherwise trigger many length recalculations.
            SuspendUpdateAnimationLength();


            
            if (saveForUndo)
            {
                Text = ZuSharedClasses.Localization.LocalizeTools.GetString("urDeleteClips");

                // Snapshots frames and clips before any deletion happens.
                SaveStateForUndo(UndoActionType.EditFrames | UndoActionType.EditClips, Text,null);
            }

            // Turns the clip selection into frame selection and returns the clips to delete.
            System.Collections.ArrayList clips = this.ReselectFramesInSelectedClips();
            
            foreach (ZuVideoTrack vt in VideoTracks)
            {                
                vt.DeleteSelectedClips(clips, permanent, replaceWithEmpty);            
            }
            // Stores the single merged undo entry.
            if (saveForUndo)
            {
                // The pending flags are stored with the delete text and then reset.
                ResumeUndoStateSaving(Text);                
            }
            
            // One forced length update covers every track's deletion.
            ResumeUpdateAnimationLength(true);
                       
        }

        /// <summary>
        /// Removes the empty clip containing frame from its track and closes the gap, then
        /// recalculates the length and rebuilds all tracks.
        /// </summary>
        public void RippleDeleteEmptyClips(AnimationFrame frame)
        {
            // An unknown track ID gives null and the deletion is skipped, though the updates below
            // still run.
            ZuVideoTrack vt = VideoTracks.GetTrack(frame.VideoTrackID);
            if (vt != null)
            {
                vt.DeleteEmptyClip(frame);
            }
            UpdateAnimationLength();

            // Indexes and clips of every track are rebuilt after the ripple.
            RebuildAllFrameIndexesAndClips(); 
        }

        /// <summary>
        /// Asks tracks to recover selected frames and returns whether one reported a recovery; the
        /// length is recalculated either way.
        /// </summary>
        public bool RecoverSelectedFrames()
        {
            bool recovered = false;
            foreach (ZuVideoTrack vt in VideoTracks)
            {
                recovered = recovered || vt.RecoverSelectedFrames();
            }

            UpdateAnimationLength();
            return recovered;
        }

        /// <summary>
        /// Converts a timeline index to the first track's frame Position; -1 gives -999, an index
        /// past the real frames gives the first track's frame count, and otherwise the cursor is
        /// moved to the index as a side effect.
        /// </summary>
        public int PositionFromIndex(int indx)
        {
            // -1 is answered with the -999 value without touching the cursor.
            if (indx == -1)
            {
                return -999;
            }

            // Only real positions are navigated to; larger indexes return a count.
            if (indx < VisibleFrameCount)
            {
                // Moves the cursor and may raise frame change events.
                GotoFrameAtIndx(indx, ActiveVideoTrackID);
            }
            else
            {
                // Past the end the first track's frame count serves as the position.
                return VideoTracks[0].FrameCount;
            }

            // Reads the first track's own current frame after the navigation.
            AnimationFrame frm = VideoTracks[0].GetCurrentFrame(true);
            if (frm != null)
            {
                return frm.Position;
            }
            return 0;
        }
        /// <summary>
        /// Moves the cursor to the first collection, or to no node if the list is empty.
        /// </summary>
        public void GotoFirstFrame()
        {
            currentNode = AllTracksFrameList.First;
        }
        /// <summary>
        /// Moves the cursor to the last collection, or to no node if the list is empty.
        /// </summary>
        public void GotoLastFrame()
        {
            currentNode = AllTracksFrameList.Last;
        }
        /// <summary>
        /// Advances the cursor one collection, wrapping to the first when loop is set, and returns
        /// the new collection.
        /// </summary>
        public AnimationFrameCollection GetNextFrames(bool loop)
        {
            MoveForward(loop);
            return CurrentPlaybackFrames;
        }
        /// <summary>
        /// Linear search by the collections' Index values; null when none matches, such as for
        /// negative indexes.
        /// </summary>
        public AnimationFrameCollection GetActualFramesAtIndex(int index)
        {
            foreach (AnimationFrameCollection afc in AllTracksFrameList)
            {
                if (afc.Index == index)
                    return afc;
            }
            
           return null;
        }
        /// <summary>
        /// Indexes below the count are searched for; indexes at or past the count return a dummy
        /// collection with one new frame per track, so that range never gives null.
        /// </summary>
        public AnimationFrameCollection GetFramesAtIndex(int index)
        {
            // An Index that no collection has still returns null from this branch.
            if (index < AllTracksFrameList.Count)
                   return GetActualFramesAtIndex(index);
            else
                   return MakeDummyFrameCollection(index, _activeVideoTrackID);
        }
        /// <summary>
        /// Moves the cursor to the collection with the given Index by walking backwards from the
        /// last; if none matches, the cursor ends on the first node.
        /// </summary>
        public void GotoFrameAtIndxFromBack(int indx)
        {
            int frameIndx = 0;

            // Start the search from the end of the list
            currentNode = AllTracksFrameList.Last;
            // With an empty list the loop below does not run and the cursor stays null.
            if (currentNode != null && currentNode.Value != null)
            {
                frameIndx = currentNode.Value.Index;
            }
            
            // Each step goes through the currentNode setter, so frames passed on the way have
            // their editing modes stopped and events raised.
            while (currentNode != null && currentNode != AllTracksFrameList.First && frameIndx != indx)
            {
                currentNode = currentNode.Previous;
                if (currentNode != null)
                {
                    if (currentNode.Value != null)
                    {
                        frameIndx = currentNode.Value.Index;
                    }
                }
            }
        }
        /// <summary>
        /// Navigates on the active track.
        /// </summary>
        public void GotoFrameAtIndx(int index)
        {
            GotoFrameAtIndx(index, ActiveVideoTrackID);
        }

        /// <summary>
        /// Real positions are found by linear search and the active track is switched; positions at
        /// or past the count put the cursor on a dummy collection for the given track.
        /// </summary>
        public void GotoFrameAtIndx(int index, Guid VideoTrackID)
        {
            // Search in the tracks list for a video frame at this index
            if (index < VisibleFrameCount)
            {
                // If no collection has the index, the cursor stays where it was but the active
                // track is still set.
                foreach (AnimationFrameCollection afc in AllTracksFrameList)
                {
                    if (afc.Index == index)
                    {
                        // Find searches the list again by value to obtain the node.
                        currentNode = AllTracksFrameList.Find(afc);
                        break;
                    }
                }

                // Set after moving so the change notification sees the new collection.
                ActiveVideoTrackID = VideoTrackID;
            }
            else
                SetCurrentNodeToVirtualFrame(index, VideoTrackID);
        }
        /// <summary>
        /// Navigates to the frame's index on the frame's own track.
        /// </summary>
        public void GotoFrame(AnimationFrame frame)
        {
            GotoFrameAtIndx(frame.Index, frame.VideoTrackID);
        }

        /// <summary>
        /// Returns the next node whose frame is not hidden, or null; each run of hidden frames adds
        /// one level of recursion per frame.
        /// </summary>
        internal static LinkedListNode<AnimationFrame> nextVisibleNode(LinkedListNode<AnimationFrame> node)
        {
            if (node == null)
                return null;

            node = node.Next;
            if (node == null)
                return null;

            // Only IsHidden is checked; empty frames count as visible.
            if (node.Value.IsHidden == false)
                return node;

            // Skips a hidden frame and tries the one after it.
            return nextVisibleNode(node);
        }

        /// <summary>
        /// Mirror of nextVisibleNode towards the start of the track.
        /// </summary>
        internal static LinkedListNode<AnimationFrame> prevVisibleNode(LinkedListNode<AnimationFrame> node)
        {
            if (node == null)
                return null;

            node = node.Previous;
            if (node == null)
                return null;

            if (node.Value.IsHidden == false)
                return node;

            return prevVisibleNode(node);
        }

        /// <summary>
        /// Turns a virtual frame, one past the end of its track, into a real one: every track is
        /// padded to Index + 1 frames and the real frame at that index on the original frame's
        /// track is returned; real frames come back unchanged.
        /// </summary>
        public AnimationFrame CheckForVirtualFrameAndExtendTrack(AnimationFrame InsertBeforeFrame)
        {
            if(InsertBeforeFrame == null)
                return null;

            // For a virtual frame at index 40, every track is padded to length 41 below.
            if (InsertBeforeFrame.IsVirtual)
            {
                // All tracks are padded, not just the frame's own, so the cross-track list stays
                // aligned.
                foreach (ZuVideoTrack vt in VideoTracks)
                {
                    vt.UpdateAnimationLength(InsertBeforeFrame.Index + 1);
                }
                // Only the active track rebuilds its clips here; RebuildAllFramesList then
                // rebuilds the shared list.
                VideoTracks[activeVideoTrackIndex].RebuildFrameIndexesAndClips();
                RebuildAllFramesList();
                // Looks the frame up again in the rebuilt list by index and by the original
                // frame's track position.
                InsertBeforeFrame = GetActualFramesAtIndex(InsertBeforeFrame.Index)[VideoTrackIndxFromID(InsertBeforeFrame.VideoTrackID)];

            }
            // For a real frame this is the argument itself.
            return InsertBeforeFrame;
        }

        /// <summary>
        /// One block of frames to move together and the frame they should land at.
        /// </summary>
        private class MoveClipData
        {                        
            public AnimationFrame DestFrame;
            public List<AnimationFrame> FramesToMove;
            /// <summary>
            /// Set by MoveFrames to the destination's Index once virtual destinations are made
            /// real, because removing the moved frames can change which node sits at a position.
            /// </summary>
            public int indx;
            public MoveClipData(AnimationFrame dest, List<AnimationFrame> framToMove)
            {
                DestFrame = dest;
                FramesToMove = framToMove;
            }
        }
        /// <summary>
        /// Move removes the originals and leaves empty frames in their place, PasteFromCut removes
        /// them and makes HiddenForCut frames visible again, and PasteFromCopy leaves the originals
        /// and inserts copies with new clip IDs.
        /// </summary>
        public enum MoveFramesActions
        {
            Move,
            PasteFromCut,
            PasteFromCopy
        }
        /// <summary>
        /// Moves several clips by the same frame and track offset in one MoveFrames call, so all
        /// are lifted before any is placed.
        /// </summary>
        public void MoveClips(List<ZuVideoClip> clips, int FrameOffset, int TrackOffset, MoveFramesActions moveAction)
        {            
            List<MoveClipData> dataToMove = new List<MoveClipData>();

            foreach (ZuVideoClip clip in clips)
            {
                // Empty clips have no frames to move and are skipped.
                if (!clip.IsEmpty)
                {
                    int trackTo = VideoTrackIndxFromID(clip.VideoTrackID) + TrackOffset;
                    // Clips that would move below the last track are skipped.
                    if (trackTo < VideoTrackCount)
                    {
                        // Clips that would start before the first frame are skipped.
                        if (clip.StartFrame + FrameOffset >= 0)
                        {
                            // The destination can be a dummy frame past the end; MoveFrames makes
                            // it real first.
                            AnimationFrame destFrame = GetFramesAtIndex(clip.StartFrame + FrameOffset)[trackTo];
                            
                            List<AnimationFrame> framesToMove = this.GetFramesFromClip(clip);
                            dataToMove.Add(new MoveClipData(destFrame, framesToMove));
                        }
                    }
                }
            }
            // All gathered blocks go through a single MoveFrames call.
            MoveFrames(dataToMove, moveAction);
        }

        /// <summary>
        /// Same checks as MoveClips for a single clip; it returns quietly when the clip is empty or
        /// the target is out of range.
        /// </summary>
        public void MoveClip(ZuVideoClip clip, int FrameOffset, int TrackOffset, MoveFramesActions moveAction)
        {
            if (clip.IsEmpty)
                return;

            int trackTo = VideoTrackIndxFromID(clip.VideoTrackID) + TrackOffset;
            if (trackTo >= VideoTrackCount)
                return;

            if (clip.StartFrame + FrameOffset < 0)
                return;

            // The frame on the target track at the clip's shifted start.
            AnimationFrame destFrame = GetFramesAtIndex(clip.StartFrame + FrameOffset)[trackTo];

            List<AnimationFrame> framesToMove = this.GetFramesFromClip(clip);

            MoveFrames(framesToMove, destFrame, moveAction);
        }

        /// <summary>
        /// Wraps one block of frames and its destination for the general MoveFrames.
        /// </summary>
        public void MoveFrames(List<AnimationFrame> framesToMove, AnimationFrame destFrame, MoveFramesActions moveAction)
        {            
            List<MoveClipData> dataToMove = new List<MoveClipData>();


            dataToMove.Add(new MoveClipData(destFrame, framesToMove));

            MoveFrames(dataToMove, moveAction);
        }

        /// <summary>
        /// Moves or copies blocks of frames in four phases: make destinations real, lift the frames
        /// and back up their clips, insert them after the frame before each destination, then
        /// restore the clips; events and length updates are held off until the end.
        /// </summary>
        private void MoveFrames(List<MoveClipData> FramesToMoveToDestFrame, MoveFramesActions moveAction)
        {
            // Suspended so the many intermediate rebuilds do not stop editing modes or raise
            // events.
            SuspendReportingFrameChanged();
            // Clips of the lifted frames, restored at the end so frames get their clip settings
            // back.
            List<ZuVideoClip> ClipsToBackup = new List<ZuVideoClip>();


            // Create new frames if required
            foreach(MoveClipData dat in FramesToMoveToDestFrame)
            {
                // Phase one: each destination is made real and its index remembered before any
                // frame is removed.
                AnimationFrame frame = dat.DestFrame;
                if (frame != null)
                {
                    // May pad all tracks and rebuild the shared list.
                    frame = CheckForVirtualFrameAndExtendTrack(frame);
                    dat.DestFrame = frame;
                    // The index is kept because the destination frame object can shift while
                    // frames are removed.
                    dat.indx = frame.Index;              
                }              

            }

            // Remove frames and clips from tracks
            Dictionary<Guid, Guid> oldClipToNewClip = new Dictionary<Guid, Guid>();
            // Phase two lifts the frames from their original tracks.
            foreach (MoveClipData dat in FramesToMoveToDestFrame)
            {
                List<AnimationFrame> framesToMove = dat.FramesToMove;

                foreach (AnimationFrame frame in framesToMove)
                {
                    

                    // The track the frame currently sits on.
                    ZuVideoTrack origTrack = VideoTracks.GetTrack(frame.VideoTrackID);
                    // For moves and cut-pastes the original slot is handled; copies leave their
                    // origin untouched.
                    if (moveAction != MoveFramesActions.PasteFromCopy)
                    {
                        // Located before removal, since the empty frame is inserted relative to
                        // this node.
                        LinkedListNode<AnimationFrame> origNode = origTrack.FindFrame(frame);
                        // A visible frame leaving its track is replaced by a new empty frame
                        // through InsertNewEmptyFrame; hidden frames get none.
                        if (!frame.IsHidden) // should not create a new frame if a hidden frame is being moved.
                            origTrack.InsertNewEmptyFrame(origNode);
                    }
                    // The clip is looked up before the frame leaves its track.
                    ZuVideoClip frameClip = origTrack.ClipFromFrame(frame);

                    // Moved frames keep their clip, so the clip itself is remembered once for
                    // restoring.
                    if (moveAction != MoveFramesActions.PasteFromCopy)
                    {
                        if (!ClipsToBackup.Contains(frameClip))
                        {
                            ClipsToBackup.Add(frameClip);
                        }
                    }
                    else // still have to back up the clip
                    {
                        // Copies need a clip of their own: the first frame of each source clip
                        // creates a backup clip with copied data and a mapping from the old to the
                        // new clip ID.
                        if (!oldClipToNewClip.ContainsKey(frameClip.ClipID))
                        {
                            // Created on the same track as the source clip.
                            ZuVideoClip backupClip = new ZuVideoClip(frameClip.VideoTrackID);
                            backupClip.CopyClipData(frameClip, false);
                            ClipsToBackup.Add(backupClip);
                            // The mapping is read when each copy is created in phase three.
                            oldClipToNewClip.Add(frameClip.ClipID, backupClip.ClipID);
                        }
                    }

                    // Copies leave the original frame in place.
                    if (moveAction != MoveFramesActions.PasteFromCopy)
                    {
                        origTrack.RemoveFrame(frame, false);
                    }

                }
            }

            // Rebuild clip Trim frame lists so restoring clips is accurate
            foreach (ZuVideoTrack vt in VideoTracks)
            {
                // Rebuilds every track after removal so clip trim lists are accurate before
                // restoring.
                vt.RebuildFrameIndexesAndClips();
            }
            // Add the frames to the destinations
            foreach (MoveClipData dat2 in FramesToMoveToDestFrame)
            {
                // Phase three inserts each block at its destination.
                AnimationFrame frame = dat2.DestFrame;
                if (frame != null)
                {
                    List<AnimationFrame> framesToMove = dat2.FramesToMove;

                    // The destination frame's track receives the block.
                    ZuVideoTrack destTrack = VideoTracks.GetTrack(frame.VideoTrackID);


                    // Find the node at the destination frame

                    LinkedListNode<AnimationFrame> destNode = null;
                    if (frame != null)
                    {
                        // The remembered index can now lie past the track's end, so the track is
                        // padded to reach it.
                        if (dat2.indx >= destTrack.VisibleFrameCount)
                            destTrack.UpdateAnimationLength(dat2.indx + 1);
                        // Finds the node currently at the remembered index.
                        destNode = destTrack.FindFrame(destTrack.GetFrameAtIndx(dat2.indx));
                    }
                    // Frames are inserted after the node before the destination, so the block
                    // starts at the destination index.
                    LinkedListNode<AnimationFrame> BeforeNode = null;
                    if (destNode != null)
                    {
                        // Hidden nodes are not skipped here.
                        BeforeNode = GetPreviousFrame(destNode, false);
                    }
                    // A destination with nothing before it means inserting at the very start of
                    // the track.
                    bool noFrames = frame != null && BeforeNode == null;

                    // Held for the whole insertion; phase four resumes it with a forced update.
                    SuspendUpdateAnimationLength();

                    // Only a default; it is replaced below by the Index of the frame before the
                    // destination when that frame is visible.
                    int currentTrackFrameCount = 1; // out by one because these are frame indexes
                    AnimationFrame prevFrame = null;
                    // Without a previous node, prevFrame stays null and insertion starts at the
                    // track's head.
                    if (BeforeNode != null)
                    {
                        // A visible previous frame is looked up again by its Index.
                        if (BeforeNode.Value.IsHidden == false)
                        {
                            currentTrackFrameCount = BeforeNode.Value.Index;
                            prevFrame = destTrack.GetFrameAtIndx(currentTrackFrameCount);
                        }
                        else
                        {
                            // A hidden previous frame is used as is, since it has no index of its
                            // own.
                            prevFrame = BeforeNode.Value;
                        }
                    }
                    // The node each new frame is inserted after; it advances with every insertion.
                    LinkedListNode<AnimationFrame> node = null;
                    // Fallback track when there is no previous frame.
                    Guid videoTrackID = ActiveVideoTrackID;
                    // When a previous frame exists, insertion happens on its track.
                    if (prevFrame != null)
                    {
                        node = destTrack.FindFrame(prevFrame);
                        videoTrackID = prevFrame.VideoTrackID;
                    }
                    else
                    {
                        // Paste frames into track when there are no frames in the track.                        
                        if (frame != null)
                            videoTrackID = frame.VideoTrackID;
                    }

                    // Frames are inserted one after another, each after the last inserted node, so
                    // the block keeps its order.
                    foreach (AnimationFrame f in framesToMove)
                    {

                        // Taken before inserting, so it is the frame that currently follows the
                        // insertion point.
                        LinkedListNode<AnimationFrame> nextVisibleFrame = nextVisibleNode(node);
                        

                        // Moves and cut-pastes insert the original object; only copies create a
                        // new frame.
                        AnimationFrame newframe = f;
                        
                        // A cut frame pasted back becomes visible again.
                        if (moveAction == MoveFramesActions.PasteFromCut && f.FrameState == AnimationFrame.FrameVisibleState.HiddenForCut)
                        {
                            newframe.FrameState = AnimationFrame.FrameVisibleState.Visible;
                        }
                        else if(moveAction == MoveFramesActions.PasteFromCopy)
                        {
                            // The clip ID made for this source clip in phase two.
                            Guid newClipID = oldClipToNewClip[f.ClipID];
                            // The copy carries the new clip ID on the source frame's track ID.
                            newframe = new AnimationFrame(f, f.VideoTrackID, newClipID, true);
                        }
                        // Inserted frames end up selected.
                        newframe.Selected = true;

                        
                        // Inserts after the previous node, or at the head of the track when there
                        // is none.
                        if (node != null)
                        {
                            // Returns the inserted node, which becomes the next insertion point.
                            node = VideoTracks.GetTrack(videoTrackID).AddFrameAfter(node, newframe);
                        }
                        else
                        {
                            // Only the first frame of a block into an empty start takes this
                            // branch.
                            node = VideoTracks.GetTrack(videoTrackID).AddFrameFirst(newframe);

                        }
                        // If the frame that followed the insertion point is empty and the inserted
                        // frame is visible, that empty frame is removed, so the block takes the
                        // place of empty slots rather than pushing later frames along.
                        if (nextVisibleFrame != null)
                        {
                            // Hidden inserted frames never displace an empty frame, since they
                            // take no timeline position.
                            if (nextVisibleFrame.Value.IsEmpty && !f.IsHidden)
                            {
                                VideoTracks.GetTrack(nextVisibleFrame.Value.VideoTrackID).RemoveFrame(nextVisibleFrame.Value);
                            }
                        }
                        else
                        {
                            // When insertion began at the head of the track there was no following
                            // frame beforehand, so it is looked up after the first insertion.
                            if (noFrames)
                            {
                                // The frame now following the inserted node.
                                nextVisibleFrame = nextVisibleNode(node);
                                if (nextVisibleFrame != null)
                                {
                                    if (nextVisibleFrame.Value.IsEmpty && !f.IsHidden)
                                    {
                                        VideoTracks.GetTrack(nextVisibleFrame.Value.VideoTrackID).RemoveFrame(nextVisibleFrame.Value);
                                    }
                                }
                            }
                        }

                    }
                    // Indexes and clips are rebuilt after each block so the next block's index
                    // lookups are current.
                    foreach (ZuVideoTrack vt in VideoTracks)
                    {
                        vt.RebuildFrameIndexesAndClips();
                    }
                }
            }

            // Restore the frames to their track videos and Clips
            foreach (ZuVideoClip c in ClipsToBackup)
            {
                // Every track is given every backed-up clip; RestoreBackupClip is passed all clips
                // and all tracks.
                foreach (ZuVideoTrack vt in VideoTracks)
                {                    
                    // Restores the clip's settings onto the frames that carry its ID in that
                    // track.
                    vt.RestoreBackupClip(c);
                }
            }

            // Forced so the length reflects the moved frames even if no update was requested while
            // suspended.
            ResumeUpdateAnimationLength(true);

            // A final rebuild after clip restoration.
            foreach (ZuVideoTrack vt in VideoTracks)
            {
                vt.RebuildFrameIndexesAndClips();
            }
            // Set directly; no undo entry is made here, that is up to the callers.
            bIsDirty = true;
            // Raises CurrentFrameChanging once for the bulk move.
            ResumeReportingFrameChanged();
        }

        private void GenerateNewClipIDs(List<AnimationFrame> frames,List<ZuVideoClip> clips)
        {
        }
        /// <summary>
        /// Steps the cursor one collection forward; at the end without loop the cursor is left with
        /// no node, and with loop it wraps to the first collection.
        /// </summary>
        public void MoveForward(bool loop)
        {
            // From a dummy node, Next is null, so the cursor also ends up with no node or at the
            // first when looping.
            if (currentNode != null)
            {
                currentNode = currentNode.Next;
                // Reached the end of the list.
                if (currentNode == null)
                {
                    if (loop == true)
                    {
                        currentNode = AllTracksFrameList.First;
                    }
                }
            }
            else if (loop == true)
            {
                currentNode = AllTracksFrameList.First;
            }
        }

        // Returns true if it finds a frame while not looping
        public bool MoveToNextSelectedFrame(bool loop)
        {
            // Searches forward from the current cursor index for a selected collection.
            return MoveToNextSelectedFrame(loop, CurrentFrameIndex);
        }

        // Returns true if it finds a frame while not looping. If it hits the the start indx before finding one then return false;
        bool MoveToNextSelectedFrame(bool loop, int startIndx)
        {
            // Each step can wrap when loop is set.
            MoveForward(loop);

            // Without loop the cursor runs off the end and the search fails.
            if (currentNode == null)
            {
                return false;
            }

            if (currentNode.Value == null)
            {
                return false;
            }

            // A collection counts as selected according to its own Selected value.
            if (currentNode.Value.Selected)
            {
                return true;
            }
            else
            {
                // With loop and nothing selected, the search stops after arriving back at the
                // starting index.
                if (currentNode.Value.Index == startIndx)
                {
                    return false;
                }
                else
                {
                    // One level of recursion per collection stepped over.
                    return MoveToNextSelectedFrame(loop, startIndx);
                }
            }
        }

        /// <summary>
        /// Moves the cursor to the first selected collection in timeline order; without one the
        /// cursor stays where it is.
        /// </summary>
        public void GotoFirstSelectedFrame()
        {
            foreach (AnimationFrameCollection EA in AllTracksFrameList)
            {
                if (EA.Selected)
                {
                    // Find searches the list again by value to obtain the node.
                    currentNode = AllTracksFrameList.Find(EA);
                    break;
                }
            }
        }

        /// <summary>
        /// Steps the cursor forward, continuing into virtual space past the last real collection:
        /// from the last real index 30 the cursor goes to a dummy at 31, then 32 and so on.
        /// </summary>
        public void TimelineStepForward(bool loop)
        {
            // With loop, stepping off the end or from a dummy goes back to the first collection.
            if (currentNode == null || currentNode.Next == null)
            {
                if (loop == true)
                {
                    currentNode = AllTracksFrameList.First;
                    return;
                }
            }

            // Default when there is no cursor: the dummy is then created at the collection count
            // plus one.
            int newIndx = AllTracksFrameList.Count;
            Guid vidTrackID = ActiveVideoTrackID;

            // A dummy node has no Next, so this leaves currentNode null and the code below creates
            // a dummy one further on.
            if (currentNode != null)
            {
                newIndx = currentNode.Value.Index;
                vidTrackID = ActiveVideoTrackID;
                currentNode = currentNode.Next;
            }

            // Null here means the step went past the real collections.
            if (currentNode == null)
            {
                // One beyond the index the cursor was on.
                SetCurrentNodeToVirtualFrame(newIndx+1, vidTrackID);
            }
        }
        /// <summary>
        /// Steps back one collection; from the first collection the cursor is left with no node,
        /// and with no cursor and loop it goes to the last.
        /// </summary>
        public void MoveBack(bool loop)
        {
            if (currentNode != null)
            {
                currentNode = currentNode.Previous;
            }
            else
                if (loop == true)
                {
                    currentNode = AllTracksFrameList.Last;
                }
        }

        /// <summary>
        /// Steps back, also from dummy positions: from a dummy at 33 with 30 real collections it
        /// goes to 32, which GotoFrameAtIndx turns into another dummy.
        /// </summary>
        public void TimelineStepBackwards(bool loop)
        {
            // With loop, stepping back from the start or from a dummy goes to the last collection.
            if (currentNode == null || currentNode.Previous == null)
            {
                
                if (loop == true)
                {
                    currentNode = AllTracksFrameList.Last;
                    return;
                }
            }
            // Default used when there is no cursor; then the cursor goes to the first collection
            // below.
            int newIndx = 1;
            Guid vidTrackID = ActiveVideoTrackID;

            // A dummy node has no Previous, so currentNode becomes null and the code below
            // navigates by index.
            if (currentNode != null)
            {
                newIndx = currentNode.Value.Index;
                vidTrackID = ActiveVideoTrackID;
                currentNode = currentNode.Previous;
            }

            // Null means the step left the real list or started from a dummy.
            if (currentNode == null)
            {
                // Indexes above 1 are navigated to by index, which yields a real or a dummy
                // collection.
                if (newIndx > 1)
                {
                    int indxForVirtual = newIndx - 1;
                    // GotoFrameAtIndx chooses real or virtual depending on the collection count.
                    GotoFrameAtIndx(indxForVirtual);
                }
                else
                {
                    // Otherwise the cursor lands on the first collection.
                    currentNode = AllTracksFrameList.First;
                }
            }
        }
        public void ChangeImageID(AnimationFrame frame, int newImageID, bool SetAsCopy, bool setAsAutoGen)
        {
            frame.SetImageID(newImageID);
            // Only true is written through.
            if (SetAsCopy)
            {
                frame.capturedImageIsCopy = SetAsCopy;
            }
            if (setAsAutoGen)
            {
                frame.SetCaptureImageAutoGen(setAsAutoGen);
            }
        }
        /// <summary>
        /// Builds the preview image path: ImageID padded to five digits, "_master" for copied
        /// images, then the extension, so ImageID 42 as a jpg gives 00042.jpg and as a copy
        /// 00042_master.jpg.
        /// </summary>
        internal string GetPreviewImagePathFromFrame(AnimationFrame frame)
        {
            string previewPath = Path.Combine(ProjectPath, dataFolder);
            previewPath = Path.Combine(previewPath, PreviewImagePath);

            // Copied images use a separate "_master" file name.
            string masterTag = "";
            if (frame.CapturedImageIsCopy)
            {
                masterTag = "_master";
            }
            // The format places argument 2, the master tag, before argument 1, the extension.
            string fileName = string.Format("{0:D5}{2}.{1}", frame.ImageID, frame.Ext, masterTag);
            return Path.Combine(previewPath, fileName);
        }
        /// <summary>
        /// Same file name as the preview path but in the images folder.
        /// </summary>
        internal string GetFullImagePathFromFrame(AnimationFrame frame)
        {
            string imagePath = Path.Combine(ProjectPath, dataFolder);
            imagePath = Path.Combine(imagePath, DefaultImagePath);
            string masterTag = "";
            if (frame.CapturedImageIsCopy)
            {
                masterTag = "_master";
            }
            string fileName = string.Format("{0:D5}{2}.{1}", frame.ImageID, frame.Ext,masterTag );
            return Path.Combine(imagePath, fileName);
        }

        /// <summary>
        /// Drawing overlay path in the images folder, named by OverlayImageID: 42 gives
        /// 00042_overlay.png, or 00042_overlay_master.png when the drawing image is a copy.
        /// </summary>
        internal string GetFullOverlayImagePathFromFrame(AnimationFrame frame)
        {
            string imagePath = Path.Combine(ProjectPath, dataFolder);
            imagePath = Path.Combine(imagePath, DefaultImagePath);
            string masterTag = "";
            if (frame.DrawingImageIsCopy)
            {
                masterTag = "_master";
            }
            // Overlays are always PNG.
            string fileName = string.Format("{0:D5}_overlay{2}.{1}", frame.OverlayImageID, "png", masterTag);
            return Path.Combine(imagePath, fileName);
        }

        /// <summary>
        /// Same overlay file name in the preview folder.
        /// </summary>
        internal string GetPreviewOverlayImagePathFromFrame(AnimationFrame frame)
        {
            string imagePath = Path.Combine(ProjectPath, dataFolder);
            imagePath = Path.Combine(imagePath, PreviewImagePath);
            string masterTag = "";
            if (frame.DrawingImageIsCopy)
            {
                masterTag = "_master";
            }
            string fileName = string.Format("{0:D5}_overlay{2}.{1}", frame.OverlayImageID, "png", masterTag);
            return Path.Combine(imagePath, fileName);
        }

        /// <summary>
        /// Chroma backup path: the full image path with "_bkp" inserted before the extension, so
        /// 00042.jpg becomes 00042_bkp.jpg.
        /// </summary>
        internal string GetBackupChromaImagePathFromFrame(AnimationFrame frame)
        {
            string fullFilename = GetFullImagePathFromFrame(frame);
            string ext = System.IO.Path.GetExtension(fullFilename);
            string bkpName = "_bkp" + ext;
            // String.Replace replaces every occurrence of the extension text in the full path.
            return fullFilename.Replace(ext, bkpName);
        }

        /// <summary>
        /// Builds one output bitmap of outputSize for a timeline position: the production composite
        /// of the collection, or a background-colour frame when it is null, then the titles active
        /// at that index and a watermark when unregistered.
        /// </summary>
        public void CreateCompositeFrame(AnimationFrameCollection frames,Size outputSize, out Bitmap resultImage, bool IncludeTitles, bool IncludeFades)
        {
            Bitmap backgroundImage=null;
            Graphics g = null;
            
            // The collection renders all its tracks into one production bitmap.
            if (frames != null)
            {          
                backgroundImage = frames.GetOutputProductionFrameBitmap(outputSize);
            }
            else
            {
                // Without a collection the frame is filled with the default background colour.
                Utilities.DrawBlackFrame(out backgroundImage, DefaultBackgroundColour, outputSize);
            }
            // The result is always 32bpp ARGB at outputSize: anything else is redrawn onto a new
            // bitmap, otherwise the background is cloned.
            if (backgroundImage.Size != outputSize || backgroundImage.PixelFormat != System.Drawing.Imaging.PixelFormat.Format32bppArgb)
            {
                //create a new bitmap
                Graphics gg=null;
                // A fresh bitmap at the requested size in 32bpp ARGB.
                resultImage = new Bitmap(outputSize.Width, outputSize.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

                //draw the original image on it
                gg = Graphics.FromImage(resultImage);

                gg.SmoothingMode = SmoothingMode.HighQuality;
                gg.InterpolationMode = InterpolationMode.HighQualityBicubic;  

                // Stretches the background to the full output size.
                gg.DrawImage(backgroundImage, 0, 0, outputSize.Width, outputSize.Height);
                gg.Dispose();
                backgroundImage.Dispose();
            }
            else
            {
                // Cloned so the result is independent of the background bitmap disposed below.
                resultImage = (Bitmap)backgroundImage.Clone();
            }
            // Titles and watermark are drawn onto the result through this Graphics.
            g = Graphics.FromImage(resultImage);


            // Titles need a frame index, so none are drawn for a null collection.
            if (IncludeTitles && frames != null)
            {
                // Only titles active at this collection's Index are drawn.
                ZuTitleCollection titles = this.Titles.GetTitlesAtFrame(frames.Index);
                if (titles != null)
                {
                    int startFrame;
                    foreach (ZuTitle title in titles)
                    {
                        startFrame = 0;
                        if (frames != null)
                            startFrame = frames.Index - title.StartFrame;

                        // Each title is drawn at its own progress: frame index 25 with a title
                        // starting at 20 draws the title's sixth frame, offset 5.
                        title.CreateTitlesImage(g, outputSize, startFrame);
                    }
                }
            }
            // Unregistered copies get a watermark on every composite.
            if (!Registration.Registered)
            {
                Registration.DrawWaterMark(g, outputSize);
            }
            // The background is no longer needed once the result has been built.
            backgroundImage.Dispose();
            g.Dispose();
        }

        /// <summary>
        /// Sets a track's transparency directly on the track found by ID.
        /// </summary>
        public void SetVideoTrackTransparency(Guid VideoTrackID, float trans)
        {
            VideoTracks.GetTrack(VideoTrackID).transparency = trans;
        }

        public float GetVideoTrackTransparency(int indx)
        {
            return VideoTracks[indx].transparency;
        }

        public float GetVideoTrackTransparency(Guid VideoTrackID)
        {
            return VideoTracks.GetTrack(VideoTrackID).transparency;
        }

        /// <summary>
        /// Fills an UMImageProcessor with a composite frame: the bitmap is flipped vertically,
        /// handed over as a raw pixel buffer, and its alpha layer stripped when the processor holds
        /// 32-bit data.
        /// </summary>
        public void SetupUMImageProcFromCompositeFrame(AnimationFrameCollection frame, Size outputSize, UMFrameActions.UMImageProcessor outputUMImage, bool IncludeTitles, bool IncludeFades)
        {
            Bitmap resultImage;
            // CreateCompositeFrame returns a 32bpp ARGB bitmap in both of its branches, so the
            // depth chosen below is 32.
            CreateCompositeFrame(frame,outputSize,out resultImage, IncludeTitles, IncludeFades);
            
            // Rotate180FlipX equals a vertical flip, so the rows are handed over bottom-up.
            resultImage.RotateFlip(RotateFlipType.Rotate180FlipX);

            // Bits per pixel passed with the buffer.
            int depth;
            if (resultImage.PixelFormat == System.Drawing.Imaging.PixelFormat.Format24bppRgb)
            {
                depth = 24;
            }
            else
            {
                depth = 32;
            }

            // Locked read-only in the bitmap's own pixel format, so SetBuffer receives the rows as
            // stored.
            System.Drawing.Imaging.BitmapData bmData = resultImage.LockBits(new Rectangle(0, 0, resultImage.Width, resultImage.Height), System.Drawing.Imaging.ImageLockMode.ReadOnly, resultImage.PixelFormat);

            // Receives the pointer, width, height and depth of the locked pixels.
            outputUMImage.SetBuffer(bmData.Scan0, resultImage.Width, resultImage.Height, depth);
           
            resultImage.UnlockBits(bmData);
            // The 32-bit output carries an alpha channel that the processor removes.
            if (outputUMImage.GetDepth() == 32)
            {
                outputUMImage.RemoveAlphaLayer();
            }
            resultImage.Dispose();            
        }

        /// <summary>
        /// Draws a frame's clip fade onto a bitmap by wrapping it in a Graphics; a null bitmap is
        /// ignored.
        /// </summary>
        public void ApplyFade(AnimationFrame frame, ref Bitmap frameImg, Size FrameSize, bool preview)
        {
            if (frameImg == null)
                return;

            Graphics g = Graphics.FromImage(frameImg);

            // The frame's own track computes and draws the fade.
            VideoTracks.GetTrack(frame.VideoTrackID).ApplyFade(frame, g, FrameSize, preview);

            g.Dispose();
        }

        /// <summary>
        /// Same as above for an existing Graphics.
        /// </summary>
        public void ApplyFade(AnimationFrame frame, Graphics g, Size FrameSize, bool preview)
        {
            VideoTracks.GetTrack(frame.VideoTrackID).ApplyFade(frame, g, FrameSize, preview);
        }

        /// <summary>
        /// The frame's transparency as computed by its track.
        /// </summary>
        internal float GetFrameTransparencyValue(AnimationFrame frame)
        {
            return VideoTracks.GetTrack(frame.VideoTrackID).GetFrameTransparencyValue(frame);
        }

        /// <summary>
        /// Starts holding off length recalculations; UpdateAnimationLength only records a pending
        /// request until a resume.
        /// </summary>
        public void SuspendUpdateAnimationLength()
        {
            suspendUpdateAnimationlength = true;
        }

        /// <summary>
        /// Ends suspension and recalculates only if a request came in meanwhile.
        /// </summary>
        public bool ResumeUpdateAnimationLength()
        {
            suspendUpdateAnimationlength = false;
            // Set by a suspended UpdateAnimationLength.
            if (updatelengthOnResume)
            {
                return UpdateAnimationLength();
            }
            return false;
        }
        /// <summary>
        /// Same as above, with forceUpdate recalculating even when no request came in.
        /// </summary>
        public bool ResumeUpdateAnimationLength(bool forceUpdate)
        {
            suspendUpdateAnimationlength = false;
            if (updatelengthOnResume || forceUpdate)
            {
                return UpdateAnimationLength();
            }
            return false;
        }

        /// <summary>
        /// Recomputes the project's last frame index as the largest of sound ends, title ends and
        /// each track's last non-empty frame, then pads every track to that index plus one; with a
        /// sound ending at 40, a title at 55 and frames up to 50, every track is asked to be 56
        /// long.
        /// </summary>
        public bool UpdateAnimationLength()
        {
            // While suspended, only records that an update is due and returns false.
            if (suspendUpdateAnimationlength == true)
            {
                updatelengthOnResume = true;
                return false;
            }

            // Reset first so a shortened project can also shrink.
            lastAnimationFrameIndx = 0;

            // Sounds count with their end frame in the animation.
            for (int i = 0; i < ActiveSounds.Count; i++)
            {
                ZuSound sound = (ZuSound)ActiveSounds[i];

                if (sound.AnimationEndFrame > this.lastAnimationFrameIndx)
                {
                    lastAnimationFrameIndx = sound.AnimationEndFrame;
                }
            }

            // Titles count with their EndFrame.
            for (int i = 0; i < Titles.Count; i++)
            {
                ZuTitle title = (ZuTitle)Titles[i];

                if (title.EndFrame > this.lastAnimationFrameIndx)
                {
                    lastAnimationFrameIndx = title.EndFrame;
                }
            }

            // The last non-empty frame of each track, so trailing empty frames do not lengthen the
            // project.
            long maxFrameIndx = 0;
            foreach (ZuVideoTrack vt in VideoTracks)
            {
                if (vt.LastNonEmptyFrameIndx > maxFrameIndx)
                {
                    maxFrameIndx = vt.LastNonEmptyFrameIndx;
                }                
            }

            // The final length is the maximum of the sound, title and frame ends.
            this.lastAnimationFrameIndx = Math.Max(lastAnimationFrameIndx, maxFrameIndx);
            

            bool videoTrackLengthChanged = false;
            bool x;
            // Every track is padded to the same length so the cross-track list stays aligned.
            foreach (ZuVideoTrack vt in VideoTracks)
            {
                
                // Tracks are asked for a length of index plus one.
                x =vt.UpdateAnimationLength(lastAnimationFrameIndx + 1);
                videoTrackLengthChanged = videoTrackLengthChanged ? true : x;
            }

            // Returns true whenever a listener is attached, whether or not any length changed.
            if (AnimationLengthChanged != null)
            {
                AnimationLengthChanged();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Rebuild the anmation list.
        /// </summary>
        public void RebuildFrameIndexesAndClips(Guid VideoTrackID)
        {
            // An ID not found in VideoTracks is ignored.
            if (VideoTracks.GetTrack(VideoTrackID) != null)
            {
                VideoTracks.GetTrack(VideoTrackID).RebuildFrameIndexesAndClips();
            }
        }
        /// <summary>
        /// Lock object held by RebuildAllFrameIndexesAndClips.
        /// </summary>
        public object RebuildClipsLocker
        {
            get
            {
                return rebuildClipsLocker;
            }
        }
        /// <summary>
        /// Rebuilds every track's frame indexes and clips while holding rebuildClipsLocker.
        /// </summary>
        public void RebuildAllFrameIndexesAndClips()
        {
            // Other code taking the same lock cannot run alongside a full rebuild.
            lock (RebuildClipsLocker)
            {
                foreach (ZuVideoTrack vt in VideoTracks)
                {
                    vt.RebuildFrameIndexesAndClips();
                }
            }
        }

        #endregion Frame handling

        #region Drawing Methods

        /// <summary>
        ///  This method converts virtual frames to actual frames. 
        ///  All the called Methods on virtual frame do the Convert.
        /// </summary>
        /// <param name="frame"></param>
        /// <returns></returns>
        /// 

        internal AnimationFrame ConvertVirtualFrameToDrawing(AnimationFrame frame)
        {
            // Pads the frame's track to include its index, so the virtual frame becomes a real
            // frame there.
            ZuVideoTrack vt = VideoTracks.GetTrack(frame.VideoTrackID);
            // After this the track contains a real frame at frame.Index.
            vt.UpdateAnimationLength(frame.Index + 1);
            frame = vt.GetFrameAtIndx(frame.Index);

            // The real frame is marked as carrying a drawing layer, which makes it non-empty.
            frame.HasDrawingLayer = true;
            // Joins the previous frame's clip if that frame also has a drawing, otherwise opens a
            // new clip.
            SetNewDrawingFrameClipID(frame);

            vt.RebuildFrameIndexesAndClips();
            UpdateAnimationLength();
            // Returns the track's last non-empty frame rather than the frame looked up above.
            return vt.LastNonEmptyFrame;
        }

        /// <summary>
        /// Same as ConvertVirtualFrameToDrawing, but marks a vector layer and uses the vector clip
        /// rule.
        /// </summary>
        internal AnimationFrame ConvertVirtualFrameToVector(AnimationFrame frame)
        {
            ZuVideoTrack vt = VideoTracks.GetTrack(frame.VideoTrackID);
            // Pads the track so the virtual frame becomes real.
            vt.UpdateAnimationLength(frame.Index + 1);
            frame = vt.GetFrameAtIndx(frame.Index);

            frame.HasVectorLayer = true;
            SetNewVectorFrameClipID(frame);
            
            vt.RebuildFrameIndexesAndClips();
            UpdateAnimationLength();
            return vt.LastNonEmptyFrame;
        }

        /// <summary>
        /// Assigns the clip for a new drawing frame: if the frame just before it has a drawing
        /// layer the frame joins that clip, so frame 12 after a drawn frame 11 shares 11's clip;
        /// otherwise a new clip is created on the track.
        /// </summary>
        private void SetNewDrawingFrameClipID(AnimationFrame frame)
        {
            ZuVideoTrack vt = VideoTracks.GetTrack(frame.VideoTrackID);
            // Frames are looked up by index; at index 0 there is no previous frame.
            AnimationFrame frameminus1 = vt.GetFrameAtIndx(frame.Index - 1);
            AnimationFrame toFrame = vt.GetFrameAtIndx(frame.Index);
            // Consecutive drawn frames end up in one clip.
            if (frameminus1 != null && frameminus1.HasDrawingLayer)
            {
                toFrame.SetClipID(frameminus1.ClipID);
            }
            else
            {
                // A new clip starts a separate drawing sequence.
                toFrame.SetClipID((Guid)vt.CreateNewClip().ID);
            }

        }
        /// <summary>
        /// Vector counterpart of SetNewDrawingFrameClipID: joins the previous frame's clip if it
        /// has a vector layer, otherwise creates a new clip.
        /// </summary>
        private void SetNewVectorFrameClipID(AnimationFrame frame)
        {
            ZuVideoTrack vt = VideoTracks.GetTrack(frame.VideoTrackID);
            AnimationFrame frameminus1 = vt.GetFrameAtIndx(frame.Index - 1);
            AnimationFrame fra = vt.GetFrameAtIndx(frame.Index);
            if (frameminus1 != null && frameminus1.HasVectorLayer)
            {
                fra.SetClipID(frameminus1.ClipID);
            }
            else
            {
                fra.SetClipID((Guid)vt.CreateNewClip().ID);
            }
        }
        /// <summary>
        /// Returns a drawing editor for frame, first turning a virtual frame into a real one and
        /// giving an empty frame a drawing clip.
        /// </summary>
        public DrawingLayer GetDrawingLayer(AnimationFrame frame, bool loadImages)
        {
            // Records whether a layer existed before the conversions below set the flag, and
            // passes that to the frame.
            bool hasDrawingLayer = false;
            if (frame.HasDrawingLayer)
            {
                hasDrawingLayer = true;                
            }

            // The conversion returns a frame object different from the argument.
            if (frame.IsVirtual)
            {
                frame=ConvertVirtualFrameToDrawing(frame); // this changes the frame position
            }
            // An empty real frame gets a clip and the drawing flag before its layer is opened.
            if (frame.IsEmpty)
            {
                SetNewDrawingFrameClipID(frame);
                frame.HasDrawingLayer = true;

                VideoTracks.GetTrack(frame.VideoTrackID).RebuildFrameIndexesAndClips();
            }

            // Opens the layer, loading images from disk when loadImages is set.
            DrawingLayer drawingLayer = frame.GetDrawingLayer(hasDrawingLayer,loadImages);

            return drawingLayer;
        }

        /// <summary>
        /// Returns a chroma editor for frame, making a virtual frame real and creating a blank
        /// captured image when there is none.
        /// </summary>
        public ChromaEngine GetChromaLayer(AnimationFrame frame, bool loadImages)
        {
                       
            // Virtual frames are made real by padding all tracks.
            if (frame.IsVirtual)
            {
                frame = CheckForVirtualFrameAndExtendTrack(frame); 

            }
            // Chroma editing needs a captured image, so a blank one is created.
            if (!frame.HasCapturedImage)
            {
                frame.CreateBlankCapturedImage();

                // rebuild clips due to the way images are handled
                VideoTracks.GetTrack(frame.VideoTrackID).RebuildFrameIndexesAndClips();
            }

            // Opens the chroma engine on the real frame.
            ChromaEngine chromaLayer = frame.GetChromaEngine(loadImages);

            return chromaLayer;
        }

        /// <summary>
        /// DrawingImage and CapturedImage are aliases with the same values as Drawing and Captured.
        /// </summary>
        public enum ImageType
        {
            None,
            Drawing,
            /// <summary>
            /// The aliases can be used anywhere the short names are.
            /// </summary>
            Captured, DrawingImage = Drawing, CapturedImage = Captured
        }
        
        /// <summary>
        /// Dispatches to the chroma or drawing editor by image type; None returns null.
        /// </summary>
        public IxbeRix.ImageEditorBase GetImageEditor(AnimationFrame frame, ImageType imgType, bool loadimages)
        {
            
            if (imgType == ImageType.Captured)
            {
                return GetChromaLayer(frame, loadimages);
            }
            if (imgType == ImageType.Drawing)
            {
                return GetDrawingLayer(frame, loadimages);
            }
            return null;
        }

        /// <summary>
        /// Same dispatch for the active frame at the cursor; null when there is no cursor.
        /// </summary>
        public IxbeRix.ImageEditorBase GetActiveFrameImageEditor(ImageType imgType, bool loadImages)
        {
            
            // No cursor means no active frame to edit.
            if (ActivePlaybackFrame == null)
                return null;

            if (imgType == ImageType.Drawing)
            {
                return GetDrawingLayer(ActivePlaybackFrame, loadImages);
            }
            if (imgType == ImageType.Captured)
            {
                return GetChromaLayer(ActivePlaybackFrame, loadImages);
            }
            return null;
        }

        /// <summary>
        /// Opens or creates a vector layer.
        /// </summary>
        public IxbeRix.VectorLayer GetVectorLayer(AnimationFrame frame, Size displaySize, bool inResizeMode)
        {
            return GetVectorLayer(frame, displaySize, inResizeMode, false);
        }

        /// <summary>
        /// Returns the frame's vector layer; with dontCreate it returns null unless the frame
        /// already has a vector layer and is in vector mode.
        /// </summary>
        public IxbeRix.VectorLayer GetVectorLayer(AnimationFrame frame,Size displaySize, bool inResizeMode, bool dontCreate)
        {
            if (frame == null)
                return null;

            // The caller only wants an existing, active layer.
            if (dontCreate)
            {
                if (!frame.HasVectorLayer || !frame.InVectorMode)
                {
                    return null;
                }
            }

            // A virtual frame is made real and placed in a vector clip.
            if (frame.IsVirtual)
            {
                frame = ConvertVirtualFrameToVector(frame); // this changes the frame position
            }
            else if (frame.IsEmpty)
            {
                // An empty real frame is assigned a vector clip; the vector flag itself is left to
                // the frame's GetVectorLayer.
                SetNewVectorFrameClipID(frame);
                VideoTracks.GetTrack(frame.VideoTrackID).RebuildFrameIndexesAndClips();
            }

            // The layer is sized for the display.
            IxbeRix.VectorLayer vectorLayer = frame.GetVectorLayer(displaySize, inResizeMode);
            return vectorLayer;
        }

        /// <summary>
        /// Copies the active frame's drawing layer onto the frame at the next index on the active
        /// track, creating that frame if it lies past the end.
        /// </summary>
        public AnimationFrame CopyDrawingLayerToNextFrame()
        {
            AnimationFrame thisFrame = ActivePlaybackFrame;
            // The next position may be past the end and so a dummy collection.
            AnimationFrameCollection nextFrames = GetFramesAtIndex(ActivePlaybackFrame.Index + 1);
            
            // A dummy frame is made real by padding every track.
            AnimationFrame nextFrame = CheckForVirtualFrameAndExtendTrack(nextFrames[ActiveVideoTrackIndex]);
            // Marks the source so the copy is taken from a drawing layer.
            thisFrame.HasDrawingLayer = true;
            nextFrame.CopyDrawingLayer(thisFrame);           
            return nextFrame;
        }

        /// <summary>
        /// Copies the active frame's drawing layer to every frame of its clip on a background
        /// worker, stopping early when cancelled.
        /// </summary>
        public void CopyDrawingLayerToClip(BackgroundWorker bw)
        {
            AnimationFrame thisFrame = ActivePlaybackFrame;

            // Stopping drawing mode commits the current edits before they are copied.
            ActivePlaybackFrame.StopDrawingMode();

            List<AnimationFrame> frames = new List<AnimationFrame>();
            // Scans the whole track for frames with the same clip ID; the source frame itself is
            // included.
            foreach (AnimationFrame frame in VideoTracks.GetTrack(thisFrame.VideoTrackID))
            {
                if (frame.ClipID == thisFrame.ClipID)
                {
                    frames.Add(frame);
                }
            }
            // Progress starts at 0 and rises per frame.
            bw.ReportProgress(0);
            // Percent per frame.
            double percprog = 100.00d / (double)frames.Count;
            int prog = 0;
            foreach (AnimationFrame frame in frames)
            {
                frame.CopyDrawingLayer(thisFrame);
                bw.ReportProgress((int)(prog++*percprog));
                // Cancellation leaves the frames copied so far in place.
                if (bw.CancellationPending)
                    break;
                
            }

        }

        /// <summary>
        /// Copies the chroma layer to the next collection's frame on the same track; nothing
        /// happens at the end or on a dummy position, where NextPlaybackFrame is null.
        /// </summary>
        public void CopyChromaEngineToNextFrame()
        {                
            AnimationFrame thisFrame = ActivePlaybackFrame;
            // Read from the static project.
            AnimationFrameCollection nextFrames = theProject.NextPlaybackFrame;
            if (nextFrames == null)
                return;
            // Picks the frame on the source frame's track.
            AnimationFrame nextFrame = nextFrames[VideoTrackIndxFromID(thisFrame.VideoTrackID)];
            nextFrame.CopyChromaLayer(thisFrame);

        }
        /// <summary>
        /// Chroma counterpart of CopyDrawingLayerToClip; the chroma engine is not stopped first.
        /// </summary>
        public void CopyChromaLayerToClip(BackgroundWorker bw)
        {
            AnimationFrame thisFrame = ActivePlaybackFrame;

            List<AnimationFrame> frames = new List<AnimationFrame>();
            foreach (AnimationFrame frame in VideoTracks.GetTrack(thisFrame.VideoTrackID))
            {
                if (frame.ClipID == thisFrame.ClipID)
                {
                    frames.Add(frame);
                }
            }
            
            bw.ReportProgress(0);
            double percprog = 100.00d / (double)frames.Count;
            int prog = 0;
            foreach (AnimationFrame frame in frames)
            {
                frame.CopyChromaLayer(thisFrame);
                bw.ReportProgress((int)(prog++*percprog));
                if (bw.CancellationPending)
                    break;
            }
        }

        /// <summary>
        /// Copies the vector layer to the next frame; at the end of the list it instead appends a
        /// copy of the whole frame to the track in the same clip.
        /// </summary>
        public void CopyVectorToNextFrame()
        {
            AnimationFrame thisFrame = ActivePlaybackFrame;
            AnimationFrameCollection nextFrames = theProject.NextPlaybackFrame;
            
            // No next collection, at the end or on a dummy position, means a new frame is
            // appended.
            if (nextFrames == null)
            {// add a new frame if none exisits

                // A full copy of the frame keeps the same clip ID.
                AnimationFrame af = new AnimationFrame(thisFrame, thisFrame.VideoTrackID, thisFrame.ClipID, true);
                ZuVideoTrack vt = VideoTracks.GetTrack(af.VideoTrackID);

                // Appended at the end of the frame's own track.
                vt.AddFrameLast(af);
                vt.RebuildFrameIndexesAndClips();
                // The new frame lengthens the project.
                UpdateAnimationLength();
                
                af.LoadThumbnailImage(true);

                return;
            }
            // The next collection's frame on the same track.
            AnimationFrame nextFrame = nextFrames[VideoTrackIndxFromID(thisFrame.VideoTrackID)];
            
            nextFrame.CopyVectorLayer(thisFrame);
                     

        }

        #endregion

        #region Clip Handling
        /// <summary>
        /// Total selected clips over all tracks.
        /// </summary>
        public int ClipsSelected
        {
            get
            {
                int selectedClips = 0;
                foreach (ZuVideoTrack vt in VideoTracks)
                {
                    selectedClips += vt.ClipsSelected;
                }
                return selectedClips;
            }
        }

        /// <summary>
        /// inserts a blank clip at the specifed indx for specified duration using a backgroundImage.
        /// 
        /// VideoTrackID should be the the videotrack of the source clip or the output not whe the blank
        /// frame is inserted. Insertion ables from main videotrack otherwise.
        /// </summary>
        /// <param name="PreviewFrameSize"></param>
        /// <param name="ProductionFrameSize"></param>
        /// <param name="position"></param>
        /// <param name="bkInfo"></param>
        /// <param name="sourceClip"></param>
        /// <returns>The newly inserted Blank Clip</returns>
        public ZuVideoClip InsertBlankClip(Size PreviewFrameSize, Size ProductionFrameSize, int position, AutoGenerateInformation bkInfo, ZuVideoClip sourceClip)
        {
            // The background image is generated at production size from the supplied settings.
            Image bkImg = ZuVideoClip.CreateBackgroundImage(bkInfo, ProductionFrameSize);

            // The caller determines the video track to insert the blank frames
            ZuVideoClip Clip = VideoTracks[0].InsertBlankFrames(PreviewFrameSize, position, bkImg, sourceClip.Duration);

            // The new clip takes a cloned copy of the background settings and the source clip's
            // fade settings.
            Clip.AutoGenInfo = Utilities.Clone<AutoGenerateInformation>(bkInfo);
            Clip.FadeIn = sourceClip.FadeIn;
            Clip.FadeInColour = sourceClip.FadeInColour;
            Clip.FadeInFrameCount = sourceClip.FadeInFrameCount;
            Clip.FadeOut = sourceClip.FadeOut;
            Clip.FadeOutColour = sourceClip.FadeOutColour;
            Clip.FadeOutFrameCount = sourceClip.FadeOutFrameCount;

            // The inserted frames lengthen the project.
            UpdateAnimationLength();
            return Clip;
        }


        #endregion

        #region Sound Handling

        /// <summary>
        /// Loads each active sound, then recomputes their frame timing from the project's frame
        /// rate.
        /// </summary>
        public void LoadAnimationSounds()
        {
            foreach (ZuSound snd in ActiveSounds)
            {
                snd.LoadSound();
            }   
            // May trigger a length update if any sound's frame length changed.
            UpdateActiveSoundsFrameRate();
        }

        /// <summary>
        /// Asks each active sound to recompute its timing for the project's frame rate and
        /// recalculates the length once if any sound reported a change.
        /// </summary>
        private void UpdateActiveSoundsFrameRate()
        {
            if (ActiveSounds != null)
            {
                bool needLenghtUpdate = false;
                foreach (ZuSound snd in ActiveSounds)
                {
                    // The sound is asked first so every sound updates even after one has reported
                    // a change.
                    needLenghtUpdate = snd.UpdateFrameRate() || needLenghtUpdate;
                }

                // Framerate changed so update the sound lengths.
                if (needLenghtUpdate)
                {
                    UpdateAnimationLength();
                }
            }
        }

        /// <summary>
        /// Moves a sound during a drag by offsets from its trimmed start and current track; the
        /// sound handles the preview itself.
        /// </summary>
        public void UpdateDraggingSoundPosition(ZuSound selectedSound, int FrameOffset, int TrackOffset)
        {
            Debug.WriteLine(string.Format("FrameOffset={0:D0}, TrackOffset={1:D0}",FrameOffset,TrackOffset));

            // Trimmed start plus the frame offset, and track index plus the track offset.
            selectedSound.UpdateDraggingSoundPosition(selectedSound.TrimmedStartFrame + FrameOffset , selectedSound.SoundTrackIndx + TrackOffset);
        }

        /// <summary>
        /// Commits a drag: the untrimmed start moves by the same frame offset and the sound goes
        /// onto the offset track.
        /// </summary>
        public void DropDraggedSound(ZuSound snd, int FrameOffset, int TrackOffset)
        {
            // SoundTracks is indexed directly, so the target track index must exist.
            snd.UpdateSoundPosition(snd.UnTrimmedStartFrame + FrameOffset, SoundTracks[snd.SoundTrackIndx + TrackOffset]);
            snd.BeingDragged = false;
        }

        /// <summary>
        /// Places a pasted sound at its offset position, selects it, adds it to the active sounds
        /// and sets it up; the length is not recalculated here.
        /// </summary>
        public void PasteSound(ZuSound snd, int FrameOffset, int TrackOffset)
        {
            snd.UpdateSoundPosition(snd.UnTrimmedStartFrame + FrameOffset, SoundTracks[snd.SoundTrackIndx + TrackOffset]);
            snd.BeingDragged = false;
            snd.Selected = true;
            // Added after positioning so it enters the list at its final place.
            ActiveSounds.Add(snd);
            snd.SetupSound();
        }
        /// <summary>
        /// Converts a drop point to a sound track and start frame; with FrameWidth 10, X 125 gives
        /// frame 12 and a start of 11.
        /// </summary>
        public void UpdateSoundPosition(ZuSound sound, System.Drawing.Point pos, int canvasHeight)
        {
            // The track comes from the vertical position within the sound area.
            int sndTrackIndx = GetSoundTrackIndxFromY(pos.Y, canvasHeight);

            // One is subtracted from the frame under the pointer.
            int startFrame = theProject.FrameIndxFromPixelX(pos.X) - 1;

            UpdateSoundPosition(sound, startFrame, sndTrackIndx);
        }
        /// <summary>
        /// Moves a sound to a start frame and sound track; the length is recalculated only for
        /// sounds already in the active list.
        /// </summary>
        public void UpdateSoundPosition(ZuSound snd, int StartFrame, int sndTrackIndx)
        {
            snd.UpdateSoundPosition(StartFrame, SoundTracks.GetTrackAtIndx(sndTrackIndx));
            // Sounds not yet added do not affect the project length.
            if (ActiveSounds.Contains(snd))
            {
                UpdateAnimationLength();
            }
        }
        /// <summary>
        /// Drops a dragged sound while keeping the point where it was grabbed: the sound moves by
        /// the pointer's change in track and frame from the grab position.
        /// </summary>
        private void UpdateSoundPosition(ZuSound sound, System.Drawing.Point pos,  int seltrack,  int selframe, int nDraggingOffset,int canvasHeight)
        {
            // Track currently under the pointer.
            int curSndTrack = GetSoundTrackIndxFromY(pos.Y, canvasHeight);            
            
            // Frame under the pointer, less one and less the dragging offset.
            int curFrameIndx = theProject.FrameIndxFromPixelX(pos.X) - 1 -  nDraggingOffset;

            // the dragging frame and track take into account
            // where on the sound the dragging took place

            int trackDif = sound.SoundTrackIndx - seltrack;
            // Frame distance between the sound's untrimmed start and the grabbed frame; with start
            // 20 and grab at 24 this is -4, so a pointer at 30 places the sound at 26.
            int frameDif = sound.UnTrimmedStartFrame - selframe;

            // Applies the grab offsets to the pointer position.
            UpdateSoundPosition(sound, curFrameIndx + frameDif, curSndTrack + trackDif);
        }

        /// <summary>
        /// Sets how many frames are cut from the end; active sounds then update the length.
        /// </summary>
        public void UpdateSoundEndOffset(ZuSound snd, int EndOffset)
        {
            snd.EndOffsetFrameCount = EndOffset;
            if (ActiveSounds.Contains(snd))
                UpdateAnimationLength();
        }
        /// <summary>
        /// Applies a saved snapshot to a sound: position, trims, track and fades.
        /// </summary>
        public void UpdateSound(ZuSound snd, ZuSound.UndoableValues sndValues)
        {
            snd.UnTrimmedStartFrame = sndValues.AnimationStartFrame;
            snd.EndOffsetFrameCount = sndValues.EndOffsetFrameCount;
            // The snapshot stores a track index, so the track at that index now is used.
            snd.SoundTrack = SoundTracks[sndValues.SoundTrackIndx];
            snd.StartOffsetFrameCount = sndValues.StartOffsetFrameCount;
            snd.FadeIn = sndValues.FadeIn;
            snd.FadeOut = sndValues.FadeOut;
            snd.FadeInFrameCount = sndValues.FadeInFrameCount;
            snd.FadeOutFrameCount = sndValues.FadeOutFrameCount;
        }

        /// <summary>
        /// Creates a new active sound from a project sound, adds it and recalculates the length.
        /// </summary>
        public ZuSound AddActiveSound(ZuSound projectSound)
        {
            // A new object is built, so the project sound itself is not placed on the timeline.
            ZuSound snd = new ZuSound(projectSound);

            ActiveSounds.Add(snd);

            UpdateAnimationLength();
            return snd;
        }
        /// <summary>
        /// Clears the selection flag of every active sound.
        /// </summary>
        public void DeSelectSounds()
        {
            for (int i = 0; i < ActiveSounds.Count; i++)
            {
                ((ZuSound)ActiveSounds[i]).Selected = false;
            }
        }

        /// <summary>
        /// Removes a sound from the active list and returns UpdateAnimationLength's result.
        /// </summary>
        public bool RemoveActiveSound(ZuSound snd)
        {
            ((System.Collections.ArrayList)ActiveSounds).Remove(snd);
            // True whenever an AnimationLengthChanged handler is attached.
            return UpdateAnimationLength();
        }
        #endregion

        #region Title Handling
        /// <summary>
        /// Clears the selection flag of every title.
        /// </summary>
        public void DeSelectTitles()
        {
            foreach (ZuTitle title in Titles)
            {
                title.Selected = false;

            }

        }

        /// <summary>
        /// Sets a title's start and duration; only titles already in the collection update the
        /// length.
        /// </summary>
        public void UpdateTitlePosition(ZuTitle title, int StartFrame, int Duration)
        {
            title.startFrame = StartFrame;
            title.Duration = Duration;
            // Titles not yet added do not affect the project length.
            if (Titles.Contains(title))
                UpdateAnimationLength();
        }

        /// <summary>
        /// Shifts a title's start; the length is not recalculated.
        /// </summary>
        public void MoveTitle(ZuTitle title, int FrameOffset)
        {
            title.startFrame = title.StartFrame + FrameOffset;            
        }

        /// <summary>
        /// Shifts, selects and adds a pasted title; the length is not recalculated.
        /// </summary>
        public void PasteTitle(ZuTitle title, int FrameOffset)
        {
            title.startFrame = title.StartFrame + FrameOffset;
            title.Selected = true;
            Titles.Add(title);
        }
        #endregion

        #region Project Static Methods
        /// <summary>
        /// Public entry point that always uses the New naming rule.
        /// </summary>
        public static string GetSafeDataFolderName(string projectname)
        {
            return GetSafeDataFolderName(projectname, ProjectFolderStructure.New);
        }
        /// <summary>
        /// Old rule: lower-case, keep a-z, digits, '_' and '-', turn spaces into '_', drop the rest
        /// and prefix '_', so "My Film!" gives "_my_film"; New rule: the name plus " [data]".
        /// </summary>
        private static string GetSafeDataFolderName(string projectname, ProjectFolderStructure folderStructure)
        {
            // Only the Old rule filters characters.
            if (folderStructure == ProjectFolderStructure.Old)
            {
                string safeName = "";
                // Lower-casing first means capital letters survive the a-z test below.
                projectname = projectname.ToLower();

                for (int i = 0; i < projectname.Length; i++)
                {
                    // Character codes 97 to 122 are a to z.
                    if (projectname[i] > 96 && projectname[i] < 123)
                        safeName = safeName + projectname[i];

                    // Codes 48 to 57 are the digits; underscore and hyphen are also kept.
                    if (projectname[i] == '_' || projectname[i] > 47 && projectname[i] < 58 || projectname[i] == '-')
                        safeName = safeName + projectname[i];

                    // Spaces become underscores; every other character is dropped.
                    if (projectname[i]==' ')
                        safeName = safeName + '_';
                }
                // The prefix is added even when nothing else survived, giving "_".
                safeName = '_' + safeName;
                
                return safeName;
            }
            else
            {                

                // New layout folder names keep the project name as typed.
                return projectname+ " [data]";
            }
        }

        [Obsolete("there is no longer a .zif file in version 3 onwards", false)]
        public static string GetProjectInfoFileName(string projectName)
        {
            // The old info file name is the Old safe name without its leading underscores, so "My
            // Film" gives "my_film.zif".
            string ProjectInfoFileName = GetSafeDataFolderName(projectName, ProjectFolderStructure.Old).TrimStart(new char[] { '_' }) + ".zif";

            return ProjectInfoFileName;
        }
        /// <summary>
        /// Deletes a project file and whichever data folders exist for it under both naming rules;
        /// the path is split at the last backslash.
        /// </summary>
        public static void DeleteProjectFiles(string projectfullpathwithname)
        {            
            // The folder part, everything before the last backslash.
            string path = projectfullpathwithname.Substring(0, projectfullpathwithname.LastIndexOf('\\'));
            string filename = projectfullpathwithname.Substring(projectfullpathwithname.LastIndexOf('\\') + 1);

            // A missing project file is not an error; the data folders are still checked.
            if (File.Exists(projectfullpathwithname))
            {
                File.Delete(projectfullpathwithname);
            }
            // The project name is the file name with the branded extension removed.
            string dataFoldername = GetSafeDataFolderName(filename.Replace("." + AppBaseSettings.Branding.Brand.ProjectFileExt, ""),ProjectFolderStructure.Old);

            // Deleted recursively, including all images and sounds.
            if (Directory.Exists(path + "//" + dataFoldername))
            {
                Directory.Delete(path + "//" + dataFoldername, true);
            }
            // Then the same for the New layout folder name.
            dataFoldername = GetSafeDataFolderName(filename.Replace("." + AppBaseSettings.Branding.Brand.ProjectFileExt, ""), ProjectFolderStructure.New);

            if (Directory.Exists(path + "//" + dataFoldername))
            {
                Directory.Delete(path + "//" + dataFoldername, true);
            }
        }
        
        #endregion

        #region Clip picking

        /// <summary>
        /// Splits, at the given frame, each selected clip that lies under the current cursor
        /// position.
        /// </summary>
        public void SplitSelectedClipsAtFrame(AnimationFrame frameToSplitAt)
        {
            // Only clips at the cursor collection are considered, one per track.
            List<ZuVideoClip> ClipList = theProject.ClipsFromFrameCollection(theProject.CurrentPlaybackFrames);
            
            for (int i = 0; i < ClipList.Count; i++)
            {
                // Unselected clips at the cursor are left alone.
                if (ClipList[i].Selected)
                {
                    VideoTracks.GetTrack(ClipList[i].VideoTrackID).SplitClip(frameToSplitAt);
                }
            }
        }

        /// <summary>
        /// Looks up the clip containing a frame in the frame's own track.
        /// </summary>
        public ZuVideoClip ClipFromFrame(AnimationFrame frame)
        {
            
            return VideoTracks.GetTrack(frame.VideoTrackID).ClipFromFrame(frame);
            
        }
        /// <summary>
        /// Returns the clip under each track's frame in a collection; the collection is indexed by
        /// track position, so it must hold one frame per track in track order.
        /// </summary>
        public List<ZuVideoClip> ClipsFromFrameCollection(AnimationFrameCollection frame)
        {
            List<ZuVideoClip> retList = new List<ZuVideoClip>();
            for (int indx = 0; indx < VideoTracks.Count; indx++)
            {
                // Tracks whose frame belongs to no clip are left out of the result.
                ZuVideoClip foundClip = VideoTracks[indx].ClipFromFrame(frame[indx]);
                if (foundClip != null)
                {
                    retList.Add(foundClip);
                }
            }
            return retList;
        }
        
        /// <summary>
        /// True if any track reports consecutively selected clips.
        /// </summary>
        public bool MultipleClipsSelectedConsecutively
        {
            get
            {
                bool selectedClip = false;
                foreach (ZuVideoTrack vt in VideoTracks)
                {
                    selectedClip = selectedClip || vt.MultipleClipsSelectedConsecutively;
                }
                return selectedClip;
            }
        }

        public void StopChangingClipFadeIn()
        {
            foreach (ZuVideoTrack vt in VideoTracks)
            {
                vt.StopChangingClipFadeIn();
            }
        }

        public void StopChangingClipFadeOut()
        {
            foreach (ZuVideoTrack vt in VideoTracks)
            {
                vt.StopChangingClipFadeOut();
            }
        }
        public ZuVideoClip CreateNewClip(int VideoTrackIndx)
        {
            return VideoTracks[VideoTrackIndx].CreateNewClip();
        }

        /// <summary>
        /// Replaces the copied clip list with the selected clip IDs of every track.
        /// </summary>
        public void CopyClips()
        {
            CopiedClipIDs.Clear();
            foreach (ZuVideoTrack vt in VideoTracks)
            {
                CopiedClipIDs.AddRange(vt.GetSelectedClipIDs());
            }
        }

        /// <summary>
        /// Copies the selected clip IDs, then deletes those clips with empty-frame replacement and
        /// one merged undo entry.
        /// </summary>
        public void CutClips()
        {
            CopyClips();
            // Not permanent and replaced with empty frames, so the timeline keeps its length.
            this.DeleteSelectedClips(false, true, true);
        }

        /// <summary>
        /// Gathers from every track the frames of clips whose IDs were copied.
        /// </summary>
        public System.Collections.ArrayList GetCopiedClipFrames()
        {
            System.Collections.ArrayList clips = new System.Collections.ArrayList();
            foreach (ZuVideoTrack vt in VideoTracks)
            {
                clips.AddRange(vt.GetCopiedClipFrames(CopiedClipIDs));
            }
            return clips;
        }

        /// <summary>
        /// Gathers from every track the frames of the given clips.
        /// </summary>
        public System.Collections.ArrayList GetFramesFromClips(List<TimeLineObject> clips)
        {
            System.Collections.ArrayList frames = new System.Collections.ArrayList();

            foreach (ZuVideoTrack vt in VideoTracks)
            {
                frames.AddRange(vt.GetFramesFromClips(clips));
            }
            
            return frames;
        }

        /// <summary>
        /// Null when the clip's track no longer exists.
        /// </summary>
        public List<AnimationFrame> GetFramesFromClip(ZuVideoClip clip)
        {
            ZuVideoTrack vt = VideoTracks.GetTrack(clip.VideoTrackID);
            if (vt != null)
            {
                return vt.GetFramesFromClip(clip);
            }
            return null;
        }
        
        /// <summary>
        /// Applies a trim drag to the selected clip, reselects frames in selected clips and
        /// recalculates the length once.
        /// </summary>
        public void UpdateTrimmingClips(ZuVideoClip selectedClip, ZuVideoClip trimmingClip)
        {
            // Suspended so the trim and reselection cause one length update.
            SuspendUpdateAnimationLength();
            VideoTracks.GetTrack(selectedClip.VideoTrackID).UpdateTrimmmingClip2(selectedClip, trimmingClip);

            
            // Frame selection follows the clip's new extent.
            ReselectFramesInSelectedClips();
            ResumeUpdateAnimationLength(true);

        }
        /// <summary>
        /// Trims the given number of frames off a clip's end on its track; the length is not
        /// recalculated here.
        /// </summary>
        public void TrimClipEnd(ZuVideoClip clip, int trimAmount)
        {
            VideoTracks.GetTrack(clip.VideoTrackID).TrimClipEnd(clip, trimAmount);
            
        }
        /// <summary>
        /// Returns the first and last frame of a clip through its track.
        /// </summary>
        public void GetFirstFrameOfClip(ZuVideoClip Clip, out AnimationFrame firstFrameOfClip, out AnimationFrame lastFrameOfClip)
        {
            VideoTracks.GetTrack(Clip.VideoTrackID).GetFirstFrameOfClip((Guid)Clip.ID, out firstFrameOfClip, out lastFrameOfClip);
        }
        public void StartTrimmingClips(ZuVideoClip trimmingClip, ZuVideoClip selectedClip)
        {
        }

        /// <summary>
        /// Selected clips of all tracks, in track order.
        /// </summary>
        public List<TimeLineObject> GetSelectedClips()
        {
            List<TimeLineObject> clips = new List<TimeLineObject>();
            foreach (ZuVideoTrack vt in VideoTracks)
            {
                clips.AddRange(vt.GetSelectedClips());
            }
            return clips;
        }

        /// <summary>
        /// Selected frames of all tracks, in track order.
        /// </summary>
        public List<AnimationFrame> GetSelectedFrames()
        {
            List<AnimationFrame> sframes = new List<AnimationFrame>();
            foreach (ZuVideoTrack vt in VideoTracks)
            {
                sframes.AddRange(vt.GetSelectedFrames());
            }
            return sframes;
        }

        /// <summary>
        /// Selected frames of the active track only, or null if the active ID is not found.
        /// </summary>
        public List<AnimationFrame> GetSelectedFramesOnCurrentTrack()
        {
            if (VideoTracks.GetTrack(ActiveVideoTrackID) != null)
            {
                return VideoTracks.GetTrack(ActiveVideoTrackID).GetSelectedFrames();
            }
            return null;
        }

        /// <summary>
        /// Returns the first fade action any track reports at the location, checking tracks
        /// top-down; None when no track does.
        /// </summary>
        public TimelineMouseMoveAction CheckForClipFadeChangeStarting(Point Location)
        {

            TimelineMouseMoveAction retAction;

            foreach (ZuVideoTrack vt in VideoTracks)
            {
                // The first track that reports something wins.
                retAction = vt.CheckForClipFadeChangeStarting(Location);
                if (retAction != TimelineMouseMoveAction.None)
                    return retAction;
            }

            return TimelineMouseMoveAction.None;
        }

        /// <summary>
        /// Updates fade-in on clips being dragged; the pixel is converted to the frame whose centre
        /// it has passed.
        /// </summary>
        public bool UpdateClipFadeIn(int PixelX)
        {
            // Centred conversion changes frame halfway across a frame rather than at its left
            // edge.
            int FrameIndx = FrameIndxFromPixelXCentered(PixelX);
            
            bool res = false;
            foreach (ZuVideoTrack vt in VideoTracks)
            {
                res =res || vt.UpdateClipFadeIn(FrameIndx);
            }
            return res;
        }
        /// <summary>
        /// Fade-out counterpart of UpdateClipFadeIn.
        /// </summary>
        public bool UpdateClipsFadeOut(int PixelX)
        {
            int FrameIndx = FrameIndxFromPixelXCentered(PixelX);

            bool res = false;
            foreach (ZuVideoTrack vt in VideoTracks)
            {
                res =  res || vt.UpdateClipsFadeOut(FrameIndx);
            }
            return res;
        }

        /// <summary>
        /// Returns the invalidation rectangles from the first track that reports the cursor over a
        /// clip fade, along with whether a grab handle is hit; otherwise an empty array and false.
        /// </summary>
        public System.Drawing.Rectangle[] CheckCursorOverClipFade(out bool overGrabRect, Point Location)
        {

            Rectangle[] invalidRects;

            for (int indx = 0; indx < VideoTracks.Count; indx++)
            {
                // Each track sets overGrabRect for itself.
                invalidRects = VideoTracks[indx].CheckCursorOverClipFade(out overGrabRect, Location); 
                if (invalidRects.Length > 0)
                {                    
                    return invalidRects;
                }
            }
            // No track reported a fade under the cursor.
            overGrabRect = false;
            return new Rectangle[] {};
        }
        /// <summary>
        /// Lets the given track update the shared draggingFade state while a fade is dragged over
        /// its clips.
        /// </summary>
        public bool DragFadeObjectOverClips(int curFrmIndx, Guid VideoTrack)
        {
            // Passed by reference so the track can change the field.
            return VideoTracks.GetTrack(VideoTrack).DragFadeObjectOverClips(curFrmIndx, ref draggingFade);
        }
        /// <summary>
        /// Every track is offered the dropped fade.
        /// </summary>
        public void DropFadeOnClips(FadeDrag draggingFade)
        {
            foreach (ZuVideoTrack vt in VideoTracks)
            {
                vt.DropFadeOnClips(draggingFade);
            }
        }
        /// <summary>
        /// Current fade drag state, shared with the track methods above.
        /// </summary>
        public FadeDrag draggingFade;
        /// <summary>
        /// Snaps an index to a clip boundary on the given track; negative index or track returns
        /// the index unchanged.
        /// </summary>
        public int SnapToClipStartOrEnd(int index, int videoTrackIndx, List<TimeLineObject> draggingObjects)
        {
            // The track decides the snap against its clips, ignoring the objects being dragged.
            if (index >= 0 && videoTrackIndx >= 0)
                return VideoTracks[videoTrackIndx].SnapToClipStartOrEnd(index, draggingObjects);
            else
                return index;
        }


        /// <summary>
        /// Clears clip selection on every track.
        /// </summary>
        public void DeselectClips()
        {
            foreach (ZuVideoTrack vt in VideoTracks)
            {
                vt.DeselectClips();
            }
        }

        /// <summary>
        /// Returns the first clip, checking tracks top-down, whose start or end handle is at p,
        /// with clipEnd telling which; null and false when none.
        /// </summary>
        public ZuVideoClip FindClipGrabEndorStart(Point p, out bool clipEnd)
        {
            for (int i = 0; i < VideoTracks.Count; i++)
            {

                // The track index is passed so the track can locate its own row.
                ZuVideoClip clip = VideoTracks[i].FindClipGrabEndorStart(p, out clipEnd, i);
                if (clip != null)
                {                    
                    return clip;
                }
            }
            // No handle found on any track.
            clipEnd = false;
            return null;
        }

        /// <summary>
        /// Every track draws its clip fades for the visible area.
        /// </summary>
        public void DrawClipFades(Graphics g, Rectangle VisibleArea, Point curMousePos, TimelineMouseMoveAction curMouseMoveAction, FadeDrag fadeDrag)
        {
            foreach (ZuVideoTrack vt in VideoTracks)
            {
                vt.DrawClipFades(g, VisibleArea, curMousePos, curMouseMoveAction, fadeDrag);
            }
        }

        /// <summary>
        /// True if any track allows a split at the frame.
        /// </summary>
        public bool CheckClipSplittingAllowed(AnimationFrame frame)
        {
            foreach (ZuVideoTrack vt in VideoTracks)
            {
                if (vt.CheckClipSplittingAllowed(frame))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Selects the clip under a frame, moving the cursor there and allowing deselection of
        /// other items.
        /// </summary>
        public ZuVideoClip SelectClip(AnimationFrame selectedFrame, bool onRightClick, Keys ModifierKeys)
        {
            return SelectClip(selectedFrame, onRightClick, ModifierKeys, false, true);
        }

        /// <summary>
        /// Optionally moves the cursor to the frame, then selects the clip that contains it; null
        /// when the frame is in no clip.
        /// </summary>
        public ZuVideoClip SelectClip(AnimationFrame selectedFrame, bool onRightClick, Keys ModifierKeys, bool dontDeselect, bool GoToFrame)
        {
            // The cursor move happens before the selection so the clip's frame is current.
            if (GoToFrame)
            {
                GotoFrame(selectedFrame);
            }

            // Frames without a clip return null without changing any selection.
            ZuVideoClip selectedClip = ClipFromFrame(selectedFrame);
            if (selectedClip == null)
                return null;

            return SelectClip(selectedClip, onRightClick, ModifierKeys, dontDeselect);
        }

        public ZuVideoClip SelectClip(ZuVideoClip theClip, bool onRightClick, Keys ModifierKeys)
        {
            return SelectClip(theClip, onRightClick, ModifierKeys, false);
        }
        /// <summary>
        /// Selects a clip through its track; when the clip was already selected or is empty, and
        /// deselection is allowed, sounds, titles and clips on other tracks are deselected.
        /// </summary>
        public ZuVideoClip SelectClip(ZuVideoClip theClip, bool onRightClick, Keys ModifierKeys, bool dontDeselect)
        {
            bool clipWasAlreadySelected;
            // The track reports whether the clip was already selected before this call.
            ZuVideoClip selectedClip = VideoTracks.GetTrack(theClip.VideoTrackID).SelectClip(theClip, onRightClick, ModifierKeys, out clipWasAlreadySelected, dontDeselect);

   
            // Callers building up a multi-selection pass true to keep other items selected.
            if (dontDeselect == false)
            {
                // Clicking an already selected or empty clip narrows the selection to this track.
                if (clipWasAlreadySelected || theClip.IsEmpty)
                {
                    DeSelectSounds();
                    DeSelectTitles();
                    foreach (ZuVideoTrack vt in VideoTracks)
                    {
                        if (vt.VideoTrackID != theClip.VideoTrackID)
                        {
                            vt.DeselectClips();
                        }
                    }
                }
            }
            return selectedClip;
        }

        /// <summary>
        /// Records one undo entry, then lets each track join its selected clips.
        /// </summary>
        public void JoinSelectedClips(string UndoText)
        {           
            SaveStateForUndo(UndoActionType.EditFrames, UndoText,null);

            foreach (ZuVideoTrack vt in VideoTracks)
            {
                vt.JoinSelectedClips();
            }
        }


        /// <summary>
        /// Inserts numFrames at index on every track: a blank clip on the chosen track and empty
        /// frames on the others, so positions stay aligned across tracks.
        /// </summary>
        public ZuVideoClip InsertBlankFrames(Size PreviewFrameSize,  int index, System.Drawing.Image blankFrame, int numFrames, Guid VideoTrackID)
        {
            // All tracks change here, so the length update waits until the end.
            SuspendUpdateAnimationLength();
            ZuVideoClip newClip = null;
            foreach (ZuVideoTrack vt in VideoTracks)
            {
                // Only the chosen track gets the blank image frames and a new clip.
                if (vt.VideoTrackID == VideoTrackID)
                {
                    newClip = vt.InsertBlankFrames(PreviewFrameSize, index, blankFrame, numFrames);

                }
                else
                {
                    // Other tracks get the same number of empty frames at the same index.
                    vt.InsertEmptyFrames(index, numFrames);
                }
            }
            // Indexes and clips are rebuilt after all tracks have grown.
            RebuildAllFrameIndexesAndClips();
            ResumeUpdateAnimationLength(true);
            return newClip;
        }

        /// <summary>
        /// Clears fade highlights on clips, sounds and titles and returns the rectangles that need
        /// repainting.
        /// </summary>
        public System.Drawing.Rectangle[] ResetFadeHoverEffects()
        {
            System.Collections.ArrayList rects = new System.Collections.ArrayList();
            foreach (ZuVideoTrack vt in VideoTracks)
            {
                rects.AddRange(vt.ResetFadeHoverEffects());
            }

            // Each highlighted sound fade is cleared and its rectangle collected.
            foreach (ZuSound snd in ActiveSounds)
            {
                if (snd.FadeInHighLighted)
                {
                    snd.FadeInHighLighted = false;
                    rects.Add(snd.FadeInInvalidateRect);
                }
                if (snd.FadeOutHighLighted)
                {
                    snd.FadeOutHighLighted = false;
                    rects.Add(snd.FadeOutInvalidateRect);
                }
            }

            // Same for title fades.
            foreach (ZuTitle title in Titles)
            {
                if (title.FadeInHighLighted)
                {
                    title.FadeInHighLighted = false;
                    rects.Add(title.FadeInInvalidateRect);
                }
                if (title.FadeOutHighLighted)
                {
                    title.FadeOutHighLighted = false;
                    rects.Add(title.FadeOutInvalidateRect);
                }
            }

            // Converts the collected rectangles to an array.
            return Utilities.FillRectArray(rects);            
        }

        #endregion

        #region Undo & Redo

        /// <summary>
        /// Set between SuspendUndoStateSaving and ResumeUndoStateSaving; in that time snapshots are
        /// taken once per flag but no undo entry is stored.
        /// </summary>
        private bool UndoStateSavingSuspended = false;
        /// <summary>
        /// Flags whose snapshots were taken while suspended; ResumeUndoStateSaving stores them as
        /// one entry.
        /// </summary>
        private UndoActionType pendingUndoActions = UndoActionType.None;
        /// <summary>
        /// One undo step: which snapshots were taken, its label and the cursor position to return
        /// to afterwards.
        /// </summary>
        private struct UndoInfo
        {
            public UndoActionType Action;
            public string description;
            /// <summary>
            /// The cursor index when the snapshots were taken.
            /// </summary>
            public int CurrentIndx;
            public System.Guid CurrentVideoTrackID;
        }


        /// <summary>
        /// The same cap is used for every undo and redo store.
        /// </summary>
        public int MaxUndos
        {
            get { return maxUndos; }
        }
        /// <summary>
        /// Starts merging SaveStateForUndo calls into one entry.
        /// </summary>
        public void SuspendUndoStateSaving()
        {
            UndoStateSavingSuspended = true;
        }
        /// <summary>
        /// Ends merging and stores one entry with all pending flags and the given text, then clears
        /// the pending flags.
        /// </summary>
        public void ResumeUndoStateSaving(string UndoText)
        {
            UndoStateSavingSuspended = false;
            // The cursor saved in the entry is the one at resume time.
            StoreUndoSate(pendingUndoActions, UndoText);

            pendingUndoActions = UndoActionType.None;
        }
        
        /// <summary>
        /// Pushes an undo entry for the snapshots just taken, notifies the menu, trims to MaxUndos
        /// and clears the redo stack; a 26th entry drops the oldest.
        /// </summary>
        void StoreUndoSate(UndoActionType undoAction, string Text)
        {
            UndoInfo undo = new UndoInfo();
            undo.Action = undoAction;
            undo.description = Text;
            // Recorded so undo and redo can put the cursor back here.
            undo.CurrentIndx=CurrentFrameIndex;
            undo.CurrentVideoTrackID = ActiveVideoTrackID;

            // Newest entries sit at index 0.
            UndoActions.Insert(0, undo);
            if (UpdateUndoMenuItem != null)
            {
                UpdateUndoMenuItem(Text, true);
            }
            // With 26 entries, RemoveRange(25, 1) drops the oldest.
            if (UndoActions.Count > MaxUndos)
            {
                UndoActions.RemoveRange(MaxUndos, UndoActions.Count - MaxUndos);
            }
            // A new edit invalidates every redo entry.
            RedoActions.Clear();
            if (UpdateRedoMenuItem != null)
            {
                UpdateRedoMenuItem("", false);
            }
        }

        /// <summary>
        /// This saves the state of the animation frames or the sound and title lists to an undo list.
        /// </summary>
        /// <param name="undoAction">Saves the undo information, as they were before the action</param>
        /// <param name="Text">The text identifiying the action. Intended for infomation and debugging.</param>
        public void SaveStateForUndo(UndoActionType undoAction , string Text, DoWorkEventArgs e)
        {
            // Convenience overload without a background worker.
            SaveStateForUndo(undoAction, Text, null, e);
        }

        /// <summary>
        /// Takes the snapshots that undoAction's flags call for, each pushing onto its own store,
        /// then records an UndoInfo unless saving is suspended or the worker was cancelled.
        /// </summary>
        public void SaveStateForUndo(UndoActionType undoAction, string Text, BackgroundWorker bw, DoWorkEventArgs e)
        {
            // While suspended, a flag whose snapshot was already taken is not snapshotted again,
            // so the oldest state is what undo restores.
            if (UndoStateSavingSuspended == true)
            { // if it is already in the pending list then just exit
                // All requested flags are already pending.
                if ((pendingUndoActions & undoAction) == undoAction)
                    return;

                // New flags join the pending set, and their snapshots are taken below.
                pendingUndoActions |= undoAction;
            }

            // The drawing selection is saved through the host callback.
            if (((undoAction & UndoActionType.Selection) == UndoActionType.Selection) && SaveDrawingSelectionStateForUndo != null)
            {
                SaveDrawingSelectionStateForUndo();
            }
            // Any frame-related flag also snapshots the frame lists, since image edits can change
            // frames.
            if ((undoAction & UndoActionType.EditFrames) == UndoActionType.EditFrames || (undoAction & UndoActionType.DrawingMultiEdit) == UndoActionType.DrawingMultiEdit || (undoAction & UndoActionType.Drawing) == UndoActionType.Drawing || (undoAction & UndoActionType.CapturedImageMultiEdit) == UndoActionType.CapturedImageMultiEdit || (undoAction & UndoActionType.CapturedImage) == UndoActionType.CapturedImage)
            {
                // Each flag's snapshot goes onto its own store; Undo pops the stores for the flags
                // in the entry.
                VideoTracks.SaveFrameListsForUndo();
            }

            // Sound positions and trims go onto the sound undo stack.
            if ((undoAction & UndoActionType.EditSounds) == UndoActionType.EditSounds)
            {
                SaveSoundsState(true);
            }

            if ((undoAction & UndoActionType.EditTitles) == UndoActionType.EditTitles)
            {
                Titles.SaveStateForUndo();
            }

            // Clip data of every track is snapshotted.
            if ((undoAction & UndoActionType.EditClips) == UndoActionType.EditClips)
            {
                VideoTracks.SaveClipsForUndo();
            }

            // The current frame's drawing files are copied to temp.
            if ((undoAction & UndoActionType.Drawing) == UndoActionType.Drawing)
            {
                SaveMultiEditStateForUndo(true, MuliEditUndoMode.CurrentFrame, ImageType.Drawing, bw, e);
            }

            
            if ((undoAction & UndoActionType.DrawingMultiEdit) == UndoActionType.DrawingMultiEdit)
            {
                SaveMultiEditStateForUndo(true, MuliEditUndoMode.SelectedFrames, ImageType.Drawing, bw, e);
            }

            // The current and previous frames' drawing files are copied.
            if ((undoAction & UndoActionType.DrawingLayerCopy) == UndoActionType.DrawingLayerCopy)
            {
                SaveMultiEditStateForUndo(true, MuliEditUndoMode.CurrentAndPreviousFrames, ImageType.Drawing, bw, e);
            }
            // The track list itself, for adding, removing or moving tracks.
            if ((undoAction & UndoActionType.VideoTracks) == UndoActionType.VideoTracks)
            {
                VideoTracks.SaveVideoTrackListForUndo();
            }

            if ((undoAction & UndoActionType.CapturedImageMultiEdit) == UndoActionType.CapturedImageMultiEdit)
            {
                SaveMultiEditStateForUndo(true, MuliEditUndoMode.SelectedFrames, ImageType.Captured, bw, e);
            }

            if ((undoAction & UndoActionType.CapturedImage) == UndoActionType.CapturedImage)
            {
                SaveMultiEditStateForUndo(true, MuliEditUndoMode.CurrentFrame, ImageType.Captured, bw, e);
            }
            
            // something has changed
            if (undoAction != UndoActionType.None) 
                this.makeDirty();


            // Only an unsuspended call stores an UndoInfo; suspended calls leave that to
            // ResumeUndoStateSaving.
            if (UndoStateSavingSuspended == false)
            {
                // A cancelled worker means the snapshot may be incomplete, so no entry is stored
                // for it.
                if (bw == null || !bw.CancellationPending)
                {
                    StoreUndoSate(undoAction, Text);
                }
                
               
            }
        }

        // specific action types required background thread support. Needed for UI updates while undoing large
        // number of frames/all the project capture frames

        public bool PendingUndoActionShouldRunOnBW
        {
            get
            {
                // Only an entry whose flags equal exactly one of the multi-edit values is
                // reported; combined flags return false.
                if (UndoActions.Count > 0)
                {
                    // These two replay many frame images and report progress.
                    if (UndoActions[0].Action == UndoActionType.CapturedImageMultiEdit ||
                        UndoActions[0].Action == UndoActionType.DrawingMultiEdit)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// Same test for the newest redo entry.
        /// </summary>
        public bool PendingRedoActionShouldRunOnBW
        {
            get
            {
                if (RedoActions.Count > 0)
                {
                    if (RedoActions[0].Action == UndoActionType.CapturedImageMultiEdit ||
                        RedoActions[0].Action == UndoActionType.DrawingMultiEdit)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Undoes with redo saving on, discarding the description.
        /// </summary>
        public bool Undo()
        {                        
            string descrip;
            return Undo(out descrip);
        }
        /// <summary>
        /// Undoes with redo saving on.
        /// </summary>
        public bool Undo(out string descrip)
        {
            return Undo(out descrip, true);
        }
        /// <summary>
        /// Undoes without a background worker.
        /// </summary>
        public bool Undo(out string descrip, bool saveStateForRedo)
        {
            return Undo(out descrip, saveStateForRedo, null, null);
        }
        /// <summary>
        /// Restores every store named in the newest entry's flags, moves the cursor back and shifts
        /// the entry to the redo stack; returns false when there is nothing to undo or a restore
        /// step returned false.
        /// </summary>
        public bool Undo(out string descrip, bool saveStateForRedo, BackgroundWorker bw, DoWorkEventArgs e)
        {
            descrip = null;
            // An empty stack returns false and changes nothing.
            if (UndoActions.Count > 0)
            {
                // Once a step returns false, && short-circuits, so the remaining restore steps in
                // this call are not run.
                bool canRedo = true;
                // The newest entry; it is removed only after the steps below finish.
                UndoInfo info = UndoActions[0];
                UndoActionType action= info.Action;
                
                // Any frame-related flag restores the frame lists first, before image files are
                // restored.
                if ((action & UndoActionType.EditFrames) == UndoActionType.EditFrames || (action & UndoActionType.DrawingMultiEdit) == UndoActionType.DrawingMultiEdit ||
                    (action & UndoActionType.Drawing) == UndoActionType.Drawing || (action & UndoActionType.CapturedImageMultiEdit) == UndoActionType.CapturedImageMultiEdit
                    || (action & UndoActionType.CapturedImage) == UndoActionType.CapturedImage)
                {
                    // The track list pops its saved frame lists.
                    canRedo = canRedo && VideoTracks.UndoFrameLists();
                }

                if ((action & UndoActionType.EditSounds)== UndoActionType.EditSounds)
                {
                    canRedo = canRedo && ChangeSoundState(true);
                }

                if ((action & UndoActionType.EditTitles)== UndoActionType.EditTitles)
                {
                    canRedo = canRedo && Titles.Undo();
                }

                if ((action & UndoActionType.EditClips)== UndoActionType.EditClips)
                {
                    canRedo = canRedo && UndoClipAction();
                }

                if ((action & UndoActionType.Drawing) == UndoActionType.Drawing)
                {
                    canRedo = canRedo && UndoDrawingMultiSelectState(ImageType.Drawing, MuliEditUndoMode.CurrentFrame, bw, e);
                }

                if ((action & UndoActionType.DrawingMultiEdit) == UndoActionType.DrawingMultiEdit)
                {
                    canRedo = canRedo && UndoDrawingMultiSelectState(ImageType.Drawing,MuliEditUndoMode.SelectedFrames, bw, e);
                }


                if ((action & UndoActionType.DrawingLayerCopy) == UndoActionType.DrawingLayerCopy)
                {
                    canRedo = canRedo && UndoDrawingMultiSelectState(ImageType.Drawing, MuliEditUndoMode.CurrentAndPreviousFrames, bw, e);
                }

                if ((action & UndoActionType.VideoTracks) == UndoActionType.VideoTracks)
                {
                    canRedo = canRedo && VideoTracks.UndoVideoTrackState();
                }

                if ((action & UndoActionType.CapturedImageMultiEdit) == UndoActionType.CapturedImageMultiEdit)
                {
                    canRedo = canRedo && UndoDrawingMultiSelectState(ImageType.Captured, MuliEditUndoMode.SelectedFrames, bw,e);
                }

                if ((action & UndoActionType.CapturedImage) == UndoActionType.CapturedImage)
                {
                    canRedo = canRedo && UndoDrawingMultiSelectState(ImageType.Captured, MuliEditUndoMode.CurrentFrame, bw,e);
                }

                // The selection is restored through the host callback, if one is set.
                if ((action & UndoActionType.Selection) == UndoActionType.Selection && UndoDrawingSelection != null)
                {                    
                    canRedo = canRedo && UndoDrawingSelection();
                }


                // After the stores are restored the length and every track's indexes are brought
                // up to date.
                UpdateAnimationLength();
                // Rebuilds every track under the clips lock.
                RebuildAllFrameIndexesAndClips();

                // The first track is the fallback when the saved track no longer exists.
                Guid vidtrackid= VideoTracks[0].VideoTrackID;

                // A track removed since the entry was made is not navigated to.
                if (VideoTracks.GetTrack(info.CurrentVideoTrackID) != null)
                {
                    vidtrackid = info.CurrentVideoTrackID;
                }
                
                // Puts the cursor back where it was when the snapshot was taken.
                GotoFrameAtIndx(info.CurrentIndx,vidtrackid);
                // Shapes taken away during the undo are put back.
                RestoreUndoneShapes();

                //////////////////////////// Below here can be canceled by the background worker.
                if (bw == null || !bw.CancellationPending)
                {

                    // With redo saving on, the entry moves to the redo stack, trimmed to MaxUndos.
                    if (saveStateForRedo)
                    {
                        // Newest redo entry at index 0.
                        RedoActions.Insert(0, info);
                        if (RedoActions.Count > MaxUndos)
                        {
                            RedoActions.RemoveRange(MaxUndos, RedoActions.Count - MaxUndos);
                        }
                        if (UpdateRedoMenuItem != null)
                        {
                            UpdateRedoMenuItem(info.description, true);
                        }
                    }

                    // Returned to the caller for display.
                    descrip = info.description;
                    // The entry leaves the undo stack only when the worker was not cancelled.
                    UndoActions.RemoveAt(0);
                    if (UndoActions.Count > 0)
                    {
                        info = (UndoInfo)UndoActions[0];
                        if (UpdateUndoMenuItem != null)
                        {
                            UpdateUndoMenuItem(info.description, true);
                        }
                    }
                    else
                    {
                        if (UpdateUndoMenuItem != null)
                        {
                            UpdateUndoMenuItem("", false);
                        }
                    }
                }
                // True when every step that ran returned true.
                return canRedo;
            }
            // Nothing to undo.
            return false;
        }
        /// <summary>
        /// Redoes without a worker and discards the description.
        /// </summary>
        public bool Redo()
        {
            string Key;

            return Redo(out Key, null,null);
        }

        public bool Redo(out string descip)
        {
            return Redo(out descip, null, null);
        }

        /// <summary>
        /// Mirror of Undo: re-applies the newest redo entry's stores, moves the cursor and moves
        /// the entry back to the undo stack.
        /// </summary>
        public bool Redo(out string descip, BackgroundWorker bw, DoWorkEventArgs e)
        {
            descip = null;

            // An empty redo stack returns false.
            if (RedoActions.Count > 0)
            {
                bool canUndo = true;
                UndoInfo info = (UndoInfo)RedoActions[0];
                UndoActionType action = info.Action;
                
                // Frame lists are re-applied first, as in Undo.
                if ((action & UndoActionType.EditFrames) == UndoActionType.EditFrames  || (action & UndoActionType.DrawingMultiEdit) == UndoActionType.DrawingMultiEdit 
                    || (action & UndoActionType.Drawing) == UndoActionType.Drawing || (action & UndoActionType.CapturedImageMultiEdit) == UndoActionType.CapturedImageMultiEdit 
                    || (action & UndoActionType.CapturedImage) == UndoActionType.CapturedImage)
                {
                    canUndo = canUndo && VideoTracks.RedoFrameLists();
                }

                if ((action & UndoActionType.EditSounds) == UndoActionType.EditSounds)
                {
                    canUndo = canUndo && ChangeSoundState(false);
                }

                if ((action & UndoActionType.EditClips) == UndoActionType.EditClips)
                {
                    canUndo = canUndo && RedoClipAction();
                }
                // before draing frames in case it resets the drawing layer
                if ((action & UndoActionType.EditTitles) == UndoActionType.EditTitles)
                {
                    canUndo = canUndo && Titles.Redo();
                }

                if ((action & UndoActionType.Drawing) == UndoActionType.Drawing)
                {
                    canUndo = canUndo && RedoDrawingMultiSelectState(ImageType.Drawing, MuliEditUndoMode.CurrentFrame, bw,e);
                }

                if ((action & UndoActionType.DrawingLayerCopy) == UndoActionType.DrawingLayerCopy)
                {
                    canUndo = canUndo && RedoDrawingMultiSelectState(ImageType.Drawing, MuliEditUndoMode.CurrentAndPreviousFrames, bw,e);
                }
                
                if ((action & UndoActionType.DrawingMultiEdit) == UndoActionType.DrawingMultiEdit)
                {
                    canUndo = canUndo && RedoDrawingMultiSelectState(ImageType.Drawing,MuliEditUndoMode.SelectedFrames, bw,e);
                }

                if ((action & UndoActionType.VideoTracks) == UndoActionType.VideoTracks)
                {
                    canUndo = canUndo && VideoTracks.RedoVideoTrackState();
                }

                if ((action & UndoActionType.CapturedImageMultiEdit) == UndoActionType.CapturedImageMultiEdit)
                {
                    canUndo = canUndo && RedoDrawingMultiSelectState(ImageType.Captured, MuliEditUndoMode.SelectedFrames, bw,e);
                }

                if ((action & UndoActionType.CapturedImage) == UndoActionType.CapturedImage)
                {
                    canUndo = canUndo && RedoDrawingMultiSelectState(ImageType.Captured, MuliEditUndoMode.CurrentFrame, bw,e);
                }

                if ((action & UndoActionType.Selection) == UndoActionType.Selection && RedoDrawingSelection!=null)
                {
                    canUndo = canUndo && RedoDrawingSelection();
                }

                // Indexes are rebuilt before the length is recalculated, in the reverse order from
                // Undo.
                RebuildAllFrameIndexesAndClips();
                UpdateAnimationLength();
                // The cursor saved with the entry.
                int newIndx = info.CurrentIndx;
                // If the frames no longer reach the saved index, the cursor goes to the project's
                // last frame index instead.
                if (LastNonEmptyFrameIndx < info.CurrentIndx)
                {
                    // LastAnimationFrameIndx also covers sounds and titles past the last frame.
                    newIndx = (int)LastAnimationFrameIndx;
                }

                // The first track is the fallback when the saved track is gone.
                Guid vidtrackid = VideoTracks[0].VideoTrackID;

                if (VideoTracks.GetTrack(info.CurrentVideoTrackID) != null)
                {
                    vidtrackid = info.CurrentVideoTrackID;
                }

                // Moves the cursor once the state has been restored.
                GotoFrameAtIndx(newIndx, vidtrackid);
                RestoreUndoneShapes();

                //////////////////////////// Below here can be canceled by the background worker.
                if (bw == null || !bw.CancellationPending)
                {
                    // The entry returns to the undo stack, trimmed to MaxUndos.
                    UndoActions.Insert(0, info);

                    if (UndoActions.Count > MaxUndos)
                    {
                        UndoActions.RemoveRange(MaxUndos, UndoActions.Count - MaxUndos);
                    }
                    if (UpdateUndoMenuItem != null)
                    {
                        UpdateUndoMenuItem(info.description, true);
                    }


                    descip = info.description;

                    // Removed from the redo stack only when not cancelled.
                    RedoActions.RemoveAt(0);
                    if (RedoActions.Count > 0)
                    {
                        UndoInfo nxtInfo = (UndoInfo)RedoActions[0];
                        if (UpdateRedoMenuItem != null)
                        {
                            UpdateRedoMenuItem(nxtInfo.description, true);
                        }
                    }
                    else
                    {
                        if (UpdateRedoMenuItem != null)
                        {
                            UpdateRedoMenuItem("", false);
                        }
                    }
                }
                // True when every step that ran returned true.
                return canUndo;
            }
            return false;
        }
        /// <summary>
        /// Asks every track to undo its clip changes; true if any track did.
        /// </summary>
        private bool UndoClipAction()
        {
            bool ret =false;
            foreach (ZuVideoTrack vt in VideoTracks)
            {
                // The track is called before ret is read, so every track runs.
                ret = vt.UndoClipAction() || ret;
            }
            return ret;
        }
        /// <summary>
        /// Redo counterpart; every track runs.
        /// </summary>
        private bool RedoClipAction()
        {
            bool ret = false;
            foreach (ZuVideoTrack vt in VideoTracks)
            {
                ret = vt.RedoClipAction() || ret;
            }
            return ret;
        }

        /// <summary>
        /// specifiy ti save from all selected frames or the current active frame
        /// </summary>
        public enum MuliEditUndoMode
        {
            /// <summary>
            /// Only the active frame.
            /// </summary>
            CurrentFrame,
            /// <summary>
            /// Every selected frame on every track.
            /// </summary>
            SelectedFrames,
            /// <summary>
            /// The active frame and the previous collection's frame on the active track.
            /// </summary>
            CurrentAndPreviousFrames
        }

        /// <summary>
        /// One frame's image state for undo and redo: project file paths and their temp copies,
        /// plus selection and pre-rotation images held in memory until saved; serialized as the
        /// values of a snapshot dictionary keyed by frame.
        /// </summary>
        [Serializable()]
        public class MultFrameImageHolder : ISerializable
        {
            public string MainImageProjectFilename; // this is it the location of the drawing layer or vector layer - NOT THE FRAME THUMBNAIL FOR THE VECTOR LAYER
            /// <summary>
            /// Temp copy of the main image, written by SaveImagesToDisk.
            /// </summary>
            public string MainImageUndoFilename; 
            public string ChromaBackupImageProjectFilename; // the chromalayer never gets a new image when changing the chromasettings
            public string ChromaBackupImageUndoFilename;

            /// <summary>
            /// Temp file holding the selection image, set only when one existed.
            /// </summary>
            public string SelectionImageUndoFilename;
            public string PreRotImageUndoFilename;

            /// <summary>
            /// In memory only until SaveImagesToDisk writes and releases it.
            /// </summary>
            public System.Drawing.Image SelectionImage;
            public System.Drawing.Image PreRotImage;
            /// <summary>
            /// A new ID per holder names its temp files and links it to shapes kept by
            /// KeepShapesForUndo.
            /// </summary>
            private Guid id = System.Guid.NewGuid();

            public Guid ID
            {
                get { return id; }
            }
            /// <summary>
            /// Tells ApplyUndoRedoChanges whether the drawing or the captured image is restored.
            /// </summary>
            public ImageType ImageType;

            /// <summary>
            /// Starts with only the image type; paths and images are filled in by
            /// SaveMultiEditStateForUndo.
            /// </summary>
            public MultFrameImageHolder(ImageType imgType)
            {
                this.ImageType = imgType;
            }

            /// <summary>
            /// Restores the paths, ID and type; the in-memory images are reloaded later by
            /// LoadSelectionAndPreRotUndoImages.
            /// </summary>
            private MultFrameImageHolder(SerializationInfo info, StreamingContext ctxt)
            {
                MainImageUndoFilename = (string)info.GetValue("MainImageUndoFilename", typeof(string));
                MainImageProjectFilename = (string)info.GetValue("MainImageProjectFilename", typeof(string));

                ChromaBackupImageUndoFilename = (string)info.GetValue("ChromaBackupImageUndoFilename", typeof(string));
                ChromaBackupImageProjectFilename = (string)info.GetValue("ChromaBackupImageProjectFilename", typeof(string));

                SelectionImageUndoFilename = (string)info.GetValue("SelectionImageUndoFilename", typeof(string));
                PreRotImageUndoFilename = (string)info.GetValue("PreRotImageUndoFilename", typeof(string));
                // The ID read back keeps shapes and temp files linked to this holder.
                id = (Guid)info.GetValue("ID", typeof(Guid));

                ImageType = (ImageType)info.GetValue("ImageType", typeof(ImageType));
            }

            /// <summary>
            /// Writes the paths, ID and image type; the images are not serialized, only their temp
            /// file names.
            /// </summary>
            public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
            {
                info.AddValue("MainImageUndoFilename", MainImageUndoFilename);
                info.AddValue("MainImageProjectFilename", MainImageProjectFilename);

                info.AddValue("ChromaBackupImageProjectFilename", ChromaBackupImageProjectFilename);
                info.AddValue("ChromaBackupImageUndoFilename", ChromaBackupImageUndoFilename);

                info.AddValue("SelectionImageUndoFilename", SelectionImageUndoFilename);
                info.AddValue("PreRotImageUndoFilename", PreRotImageUndoFilename);

                info.AddValue("ID", ID);
                info.AddValue("ImageType", ImageType);
            }

            /// <summary>
            /// Copies the project files and saves the in-memory images into path as
            /// "&lt;ID&gt;_main.zud", "&lt;ID&gt;_bkp.zud", "&lt;ID&gt;_selImage.zud" and
            /// "&lt;ID&gt;_preRot.zud", then releases the images.
            /// </summary>
            public void SaveImagesToDisk(string path)
            {
                // The undo file name is set even when there is no source file; readers check
                // File.Exists before using it.
                MainImageUndoFilename = Path.Combine(path, this.ID.ToString() + "_main.zud");
                if (File.Exists(MainImageProjectFilename))
                {
                    // Copied without overwrite; the name comes from a new ID.
                    File.Copy(MainImageProjectFilename, MainImageUndoFilename);
                }

                // The chroma backup copy follows the same rule.
                ChromaBackupImageUndoFilename = Path.Combine(path, this.ID.ToString() + "_bkp.zud");
                if (File.Exists(ChromaBackupImageProjectFilename))
                {
                    File.Copy(ChromaBackupImageProjectFilename, ChromaBackupImageUndoFilename);
                }

                // Selection and pre-rotation images are saved only when present.
                if (SelectionImage != null)
                {
                    SelectionImageUndoFilename = Path.Combine(path, this.ID.ToString() + "_selImage.zud");
                    SelectionImage.Save(SelectionImageUndoFilename);
                }

                if (PreRotImage != null)
                {
                    PreRotImageUndoFilename = Path.Combine(path, this.ID.ToString() + "_preRot.zud");
                    PreRotImage.Save(PreRotImageUndoFilename);
                }

                // The images are now on disk, so the memory copies are released.
                this.Dispose();

            }

            /// <summary>
            /// Reloads the selection and pre-rotation images from their temp files when they exist.
            /// </summary>
            public void LoadSelectionAndPreRotUndoImages()
            {
                // A holder without a saved selection keeps SelectionImage null.
                if (SelectionImageUndoFilename != null && File.Exists(SelectionImageUndoFilename))
                {
                    SelectionImage = ZuGraphics.LoadImage(SelectionImageUndoFilename);
                }
                if (PreRotImageUndoFilename != null && File.Exists(PreRotImageUndoFilename))
                {
                    PreRotImage = ZuGraphics.LoadImage(PreRotImageUndoFilename);
                }
            }
            /// <summary>
            /// Disposes and nulls both in-memory images; safe to call more than once.
            /// </summary>
            public void Dispose()
            {
                if (PreRotImage != null)
                {
                    PreRotImage.Dispose();
                }
                if (SelectionImage != null)
                {
                    SelectionImage.Dispose();
                }
                PreRotImage = null;
                SelectionImage = null;
            }
        }
        /// <summary>
        /// Restores drawing or captured images from the newest snapshot file: the current state is
        /// first saved to the redo list, then the file's images are copied back; returns false when
        /// the undo list is empty.
        /// </summary>
        private bool UndoDrawingMultiSelectState(ImageType imageType, MuliEditUndoMode mode, BackgroundWorker bw, DoWorkEventArgs e)
        {
            // Nothing to restore without a snapshot file.
            if (DrawingMultiSelectUndoList.Count > 0)
            {
                // Newest snapshot file.
                string file = (string)DrawingMultiSelectUndoList[0];
                // Save the current state
                SaveMultiEditStateForUndo(false, mode, imageType, bw, e);

                // Replaced by the deserialized snapshot below.
                Dictionary<AnimationFrame, MultFrameImageHolder> clipImages= new Dictionary<AnimationFrame,MultFrameImageHolder>();
                // The snapshot is read back with a plain formatter.
                BinaryFormatter binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                
                // If the file is missing, no images are restored and the entry is left in the
                // list, but true is still returned.
                if (File.Exists(file))
                {
                    using (Stream stream2 = File.Open(file, FileMode.Open))
                    {
                        // Frames and holders come back as new objects, separate from the live
                        // frames.
                        clipImages = (Dictionary<AnimationFrame, MultFrameImageHolder>)binaryFormatter.Deserialize(stream2);
                    }

                    // Matches each saved frame to the live frame with the same FrameID and
                    // restores its files.
                    ApplyUndoRedoChanges(clipImages, imageType,bw);
                   
                    // The deserialized frames and holders are disposed after use.
                    foreach (KeyValuePair<AnimationFrame, MultFrameImageHolder> entry in clipImages)
                    {  
                        entry.Value.Dispose();
                        entry.Key.Dispose(true);

                    }
                    // Removed only after a successful restore.
                    DrawingMultiSelectUndoList.RemoveAt(0);
                }
                // True whenever a snapshot entry existed.
                return true;
            }
            // No snapshot to restore.
            return false;
        }

        /// <summary>
        /// Restores each saved frame's images onto the live frame with the same FrameID, reporting
        /// progress per saved frame through the optional worker.
        /// </summary>
        private void ApplyUndoRedoChanges(Dictionary<AnimationFrame, MultFrameImageHolder> clipImages, ImageType imageType,BackgroundWorker bw)
        {
            // Percent per saved frame.
            double percprog=100.00d/(double)clipImages.Count;
            int prog=0;

            // One pass per saved frame.
            foreach (KeyValuePair<AnimationFrame, MultFrameImageHolder> entry in clipImages)
            {

                // if there are multiple frames being edited over the loaded frame should be cleared
                if (imageType == ImageType.Drawing && !entry.Key.DrawingImageIsCopy && File.Exists(entry.Key.FullOverlayImagePath))
                {
                    // The current overlay file is removed so a frame without a saved image ends up
                    // without one.
                    File.Delete(entry.Key.FullOverlayImagePath);                   
                }

                // Selection and pre-rotation images come back into memory for copying below.
                entry.Value.LoadSelectionAndPreRotUndoImages();
                MultFrameImageHolder loadedImages = entry.Value;


                // Live frames are found by scanning every frame of every track.
                foreach (ZuVideoTrack vt in VideoTracks)
                {
                    foreach (AnimationFrame frame in vt)
                    {
                        // skip frames other than the one that was saved
                        if (frame.FrameID != entry.Key.FrameID)
                        {
                            continue;
                        }

                        // Drawing restore: frames whose drawing image is a copy are not written
                        // to.
                        if (imageType == ImageType.Drawing)
                        {
                            // Copied drawing images are shared, so they are left untouched.
                            if (!frame.DrawingImageIsCopy)
                            {
                                

                                // A frame in drawing mode gets the image straight into its open
                                // layer.
                                if (frame.InDrawingMode)
                                {
                                    // Opens the layer without loading images, since the saved one
                                    // replaces them.
                                    DrawingLayer drawLayer = GetDrawingLayer(frame, false);

                                    // With a saved main image, it becomes the layer's image.
                                    if (loadedImages.MainImageUndoFilename != null && File.Exists(loadedImages.MainImageUndoFilename))
                                    {
                                        
                                        // Loaded from the temp copy.
                                        Image ba = ZuGraphics.LoadImage(loadedImages.MainImageUndoFilename);
                                        
                                        // The loaded image becomes the layer's drawing.
                                        drawLayer.SetDrawingImage((Bitmap)ba);

                                        // With more than one saved frame, each frame's drawing
                                        // mode is stopped, keeping the change, before moving on.
                                        if (clipImages.Count > 1) // commit what has been done so far in multi edit mode
                                        {
                                            frame.StopDrawingMode(false,true);
                                        }
                                    }
                                    else
                                    {
                                        // No saved image and no selection means the frame had no
                                        // drawing; the layer is cleared.
                                        if (loadedImages.SelectionImage == null)
                                        {
                                            frame.ClearDrawingLayer();
                                        }
                                    }

                                }
                                else
                                {
                                    // Outside drawing mode the saved file is copied over the
                                    // project file.
                                    if (loadedImages.MainImageUndoFilename != null && File.Exists(loadedImages.MainImageUndoFilename))
                                    {
                                        // Overwrites the project image with the saved copy.
                                        File.Copy(loadedImages.MainImageUndoFilename, loadedImages.MainImageProjectFilename, true);
                                        // Opening the layer with images loads the restored file.
                                        GetDrawingLayer(frame, true); 
                                        frame.StopDrawingMode(); // Make sure it is committed to changes.
                                     }
                                    else
                                    {
                                        // Same clearing rule as in drawing mode.
                                        if(loadedImages.SelectionImage==null)
                                        {
                                            frame.ClearDrawingLayer();
                                        }
                                    }
                                }
                            }
                            // Shapes kept under this holder's ID are given back to the frame.
                            TakeShapesFromUndo(frame, entry.Value.ID);

                            // The timeline thumbnail shows the restored drawing.
                            frame.LoadThumbnailImage(true);
                        }
                        else if (imageType == ImageType.Captured)
                        {
                            // Captured restore: copied captured images are not written to.
                            if (!frame.capturedImageIsCopy)
                            {
                                // The chroma engine is stopped first so its open image does not
                                // overwrite the restored file.
                                if (frame.InChromaMode)
                                {
                                    frame.StopChromaEngine();
                                }

                                
                                    // The captured image file is restored and its preview rebuilt
                                    // at preview size.
                                    if (loadedImages.MainImageUndoFilename != null && File.Exists(loadedImages.MainImageUndoFilename))
                                    {
                                        // Overwrites the project image with the saved copy.
                                        File.Copy(loadedImages.MainImageUndoFilename, loadedImages.MainImageProjectFilename, true);
                                        // The preview file is regenerated from the restored full
                                        // image.
                                        frame.RecreateCapturePreviewImage(theInterfaceSettings.PreviewFrameSize);                                    
                                    }
                                    // The chroma backup file is restored as well.
                                    if (loadedImages.ChromaBackupImageUndoFilename != null && File.Exists(loadedImages.ChromaBackupImageUndoFilename))
                                    {
                                        File.Copy(loadedImages.ChromaBackupImageUndoFilename, loadedImages.ChromaBackupImageProjectFilename, true);
                                    }                            

                            }

                            // Load the chrma settings too
                            frame.CopyChromaSettings(entry.Key);// must not reference loadedImages, as the chroma settings are static
                        }

                        // The selection image is copied into a new bitmap, so the holder's image
                        // can be disposed independently.
                        if (loadedImages.SelectionImage != null)
                        {
                            // Set on the layer matching the image type being restored.
                            if (imageType == ImageType.Captured)
                                frame.SetSelectionImage(new System.Drawing.Bitmap(loadedImages.SelectionImage), ImageType.Captured);
                            else
                                frame.SetSelectionImage(new System.Drawing.Bitmap(loadedImages.SelectionImage), ImageType.Drawing);
                        }
                        else
                        {
                            // No saved selection clears the frame's selection.
                            frame.ClearSelectionImage();
                        }

                        // Same copying rule for the pre-rotation image.
                        if (loadedImages.PreRotImage != null)
                        {
                            frame.SetPreRotImag(new System.Drawing.Bitmap(loadedImages.PreRotImage));
                        }
                        else
                        {
                            frame.ClearPreRotImag();
                        }

                        // Caches may still hold the image from before the restore.
                        frame.ClearImageCaches(); // clear again as may have reloaded the image

                        // Only one live frame matches a FrameID, so the scan stops.
                        break;
                    }
                }
                // Progress counts saved frames, not scanned frames.
                prog++;
                if(bw!=null)
                bw.ReportProgress((int)(prog*percprog));
            }

        }
        /// <summary>
        /// Mirror of UndoDrawingMultiSelectState: saves the current state onto the undo list, then
        /// applies the newest redo file.
        /// </summary>
        private bool RedoDrawingMultiSelectState(ImageType imageType, MuliEditUndoMode mode, BackgroundWorker bw, DoWorkEventArgs e)
        {
            // An empty redo list returns false.
            if (DrawingMultiSelectRedoList.Count > 0)
            {
                string file = (string)DrawingMultiSelectRedoList[0];

                // The current images become the next undo step.
                SaveMultiEditStateForUndo(true, mode, imageType, bw,e); // Save the current state

                Dictionary<AnimationFrame, MultFrameImageHolder> clipImages = new Dictionary<AnimationFrame, MultFrameImageHolder>();
                BinaryFormatter binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

                // The file is opened without an existence check.
                using (Stream stream2 = File.Open(file, FileMode.Open))
                {
                        clipImages = (Dictionary<AnimationFrame, MultFrameImageHolder>)binaryFormatter.Deserialize(stream2);
                    }

                // Same restore routine as undo.
                ApplyUndoRedoChanges(clipImages, imageType, bw);

                foreach (KeyValuePair<AnimationFrame, MultFrameImageHolder> entry in clipImages)
                {
                    entry.Value.Dispose();
                    entry.Key.Dispose(true);

                }
                // The used redo file entry is dropped.
                DrawingMultiSelectRedoList.RemoveAt(0);
                
                return true;
            }
            return false;
        }

        /// <summary>
        /// Copies the image files of the chosen frames to temp, serializes the frame-to-holder
        /// dictionary into a new "&lt;ticks&gt;_undo.zud" file and pushes its path onto the undo or
        /// redo list, trimming to MaxUndos and deleting trimmed files; a cancelled worker stops it
        /// and sets e.Cancel.
        /// </summary>
        private void SaveMultiEditStateForUndo(bool ForUndo, MuliEditUndoMode mode, ImageType imageType, BackgroundWorker bw, DoWorkEventArgs e)
        {

            // Filled according to mode.
            List<AnimationFrame> framesToSave = null;

            // Selected frames from every track.
            if (mode == MuliEditUndoMode.SelectedFrames)
            {
                framesToSave = GetSelectedFrames();
            }
            else if (mode == MuliEditUndoMode.CurrentFrame )
            {
                // Only the active frame, if any.
                framesToSave = new List<AnimationFrame>();
                if (ActivePlaybackFrame != null)
                {
                    framesToSave.Add(ActivePlaybackFrame);
                }
            }
            else if (mode == MuliEditUndoMode.CurrentAndPreviousFrames)
            {
                // The active frame plus the previous collection's frame on the active track.
                framesToSave = new List<AnimationFrame>();
                if (ActivePlaybackFrame != null)
                {
                    framesToSave.Add(ActivePlaybackFrame);
                }
                // The previous collection can be a dummy, whose frame is saved as well.
                if (PreviousPlaybackFrame != null)
                {
                    // Read once into a local for the two uses below.
                    AnimationFrameCollection previousFrames=PreviousPlaybackFrame;
                    if (previousFrames[activeVideoTrackIndex] != null)
                    {
                        framesToSave.Add(previousFrames[activeVideoTrackIndex]);
                    }
                }
            }


            // Keyed by the live frame so the snapshot carries the frame's IDs and settings.
            Dictionary<AnimationFrame, MultFrameImageHolder> clipImages = new Dictionary<AnimationFrame, MultFrameImageHolder>();
            
                
                // Percent per frame.
                float percentProgress = 100f / (float)framesToSave.Count;
                int prog = 0;

                // All snapshot files go to the local temp folder, which Dispose(true) clears of
                // files with this extension.
                string SpecialPath=Utilities.GetLocalTempPath();
                // One holder per frame.
                foreach (AnimationFrame curFrame in framesToSave)
                {
                    // Each holder gets a new ID that names its temp files.
                    MultFrameImageHolder img = new MultFrameImageHolder(imageType);
                    // Drawing snapshots record the overlay file; captured snapshots record the
                    // captured image and its chroma backup.
                    if (imageType == ImageType.Drawing)
                    {
                        // commit the current stroke not to be undone
                        if (curFrame.InDrawingMode)
                        {
                            // In multi-frame mode drawing mode is stopped; for a single frame the
                            // layer is only committed so the user stays in drawing mode.
                            if (mode == MuliEditUndoMode.SelectedFrames)
                                curFrame.StopDrawingMode();
                            else
                                curFrame.CommitDrawingLayer(); // dont stop drawing mode if not in multiframe edit
                        }
                        // Shapes are kept under the holder's ID and restored by
                        // TakeShapesFromUndo.
                        KeepShapesForUndo(curFrame, img.ID);
                        // Save the projects Image before we overwrite it
                        if (System.IO.File.Exists(curFrame.FullOverlayImagePath))
                        {
                            // Recorded only when the overlay file exists, so a frame without a
                            // drawing restores to none.
                            img.MainImageProjectFilename = curFrame.FullOverlayImagePath;
                        }
                    }
                    else
                    {
                        // commit the current stroke not to be undone
                        if (curFrame.InChromaMode)
                        {
                            // Same rule for the chroma engine: stopped in multi-frame mode,
                            // committed to disk otherwise.
                            if (mode == MuliEditUndoMode.SelectedFrames)
                                curFrame.StopChromaEngine();
                            else
                                curFrame.GetChromaEngine(false).CommitImageToDisk(); // dont stop chroma mode if not in multiframe edit

                        }
                        // Frames without a captured image record no paths.
                        if (curFrame.HasCapturedImage)
                        {
                            // The full captured image file.
                            img.MainImageProjectFilename = curFrame.FullCapturedImagePath;
                            // The chroma backup path derived from the full image path.
                            img.ChromaBackupImageProjectFilename = theProject.GetBackupChromaImagePathFromFrame(curFrame);
                        }

                    }

                    // Copied so later edits to the frame's selection do not change the snapshot.
                    if (curFrame.SelectionImage != null)
                    {
                        // A new bitmap copy.
                        img.SelectionImage = new Bitmap(curFrame.SelectionImage);
                    }
                    if(curFrame.PreRotImage!=null)
                    {
                        img.PreRotImage = new Bitmap(curFrame.PreRotImage);
                    }
                    // Copies the files and saves the images to temp, then releases the images.
                    img.SaveImagesToDisk(SpecialPath);
                    // Keyed by the live frame object.
                    clipImages.Add(curFrame, img);
                    // Releases the holder's in-memory images.
                    img.Dispose(); // un-loads the images and dispose them in memory again

                    // Progress and cancellation are only checked with a worker.
                    if (bw != null)
                    {
                        bw.ReportProgress((int)(prog++ * percentProgress));

                        // Cancelling stops collecting; the partial dictionary is not written
                        // below.
                        if (bw.CancellationPending)
                        {
                            break;
                        }
                    }
                }
            // Stays null if the worker was cancelled.
            string UndoFileName = null;
            
                    // The dictionary is serialized only when not cancelled.
                    if (bw == null || !bw.CancellationPending)
                    {
                        // Save the drawingLayer settings and roations
                        UndoFileName = Path.Combine(SpecialPath, DateTime.Now.Ticks.ToString() + "_undo.zud");

                        // A plain formatter, read back the same way by undo and redo.
                        BinaryFormatter binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

                        // A new file per snapshot.
                        using (FileStream stream = File.Create(UndoFileName ))
                        {
                            binaryFormatter.Serialize(stream, clipImages);
                        }
                    }

                    // dispose all images to prevent memory hog
                    foreach (KeyValuePair<AnimationFrame, MultFrameImageHolder> entry in clipImages)
                    {
                        // Calls Dispose(true) on each frame used as a key.
                        entry.Key.Dispose(true);
                    }

                    // The file path is recorded only when it was written.
                    if (bw == null || !bw.CancellationPending)
                    {
                        // ForUndo decides which list receives the path.
                        if (ForUndo)
                        {
                            // Newest path at index 0.
                            DrawingMultiSelectUndoList.Insert(0, UndoFileName);
                            // Beyond MaxUndos the oldest files are deleted from disk and their
                            // entries removed.
                            if (DrawingMultiSelectUndoList.Count > MaxUndos)
                            {
                                // Deletes every file past the cap.
                                for (int i = MaxUndos; i < DrawingMultiSelectUndoList.Count; i++)
                                {
                                    if (File.Exists(DrawingMultiSelectUndoList[i]))
                                    {
                                        File.Delete(DrawingMultiSelectUndoList[i]);
                                    }
                                }
                                // Then drops their entries.
                                DrawingMultiSelectUndoList.RemoveRange(MaxUndos, DrawingMultiSelectUndoList.Count - MaxUndos);
                            }
                        }
                        else
                        {
                            // Same trimming for the redo list.
                            DrawingMultiSelectRedoList.Insert(0, UndoFileName);
                            if (DrawingMultiSelectRedoList.Count > MaxUndos)
                            {
                                for (int i = MaxUndos; i < DrawingMultiSelectRedoList.Count; i++)
                                {
                                    if (File.Exists(DrawingMultiSelectRedoList[i]))
                                    {
                                        File.Delete(DrawingMultiSelectRedoList[i]);
                                    }
                                }
                                DrawingMultiSelectRedoList.RemoveRange(MaxUndos, DrawingMultiSelectRedoList.Count - MaxUndos);
                            }
                        }
                    }

                    // Tells the background operation it was cancelled.
                    if (bw != null && bw.CancellationPending && e != null)
                    {
                        e.Cancel = true;
                    }
                                    
        }

        /// <summary>
        /// Snapshots every active sound's ID, start, trims, track index, file name and fades as one
        /// ArrayList and pushes it onto the undo or redo sound stack, trimmed to MaxUndos.
        /// </summary>
        private void SaveSoundsState(bool ForUndo)
        {
            // One list covering all active sounds at this moment.
            ArrayList state = new ArrayList();

            // Every active sound is recorded, selected or not.
            foreach (ZuSound snd in ActiveSounds)
            {
                ZuSound.UndoableValues undoSnd = new ZuSound.UndoableValues();
                undoSnd.SoundID = (Guid)snd.ID;
                undoSnd.AnimationStartFrame = snd.UnTrimmedStartFrame;
                undoSnd.EndOffsetFrameCount = snd.EndOffsetFrameCount;
                undoSnd.SoundTrackIndx = snd.SoundTrackIndx;
                undoSnd.StartOffsetFrameCount = snd.StartOffsetFrameCount;
                undoSnd.filename = snd.Filename;
                undoSnd.FadeIn = snd.FadeIn;
                undoSnd.FadeOut = snd.FadeOut;
                undoSnd.FadeInFrameCount = snd.FadeInFrameCount;
                undoSnd.FadeOutFrameCount = snd.FadeOutFrameCount;
                state.Add(undoSnd);
            }
            // Newest snapshot at index 0 of the chosen stack.
            if (ForUndo)
            {
                SoundUndoActions.Insert(0, state);
                // Stacks longer than MaxUndos lose their oldest snapshots.
                if (SoundUndoActions.Count > MaxUndos)
                {
                    SoundUndoActions.RemoveRange(MaxUndos, SoundUndoActions.Count - MaxUndos);
                }
            }
            else
            {
                SoundRedoActions.Insert(0, state);
                if (SoundRedoActions.Count > MaxUndos)
                {
                    SoundRedoActions.RemoveRange(MaxUndos, SoundRedoActions.Count - MaxUndos);
                }
            }
        }

        /// <summary>
        /// Restores the newest sound snapshot from the undo or redo stack after saving the current
        /// state onto the opposite stack; sounds missing from the snapshot are removed, and sounds
        /// in it but no longer active are recreated from their files.
        /// </summary>
        private bool ChangeSoundState(bool Undo)
        {
            ArrayList ActionList;

            // Undo takes from the undo stack, redo from the redo stack.
            if (Undo)
            {
                ActionList = SoundUndoActions;
            }
            else
            {
                ActionList = SoundRedoActions;
            }
            // An empty stack returns false.
            if (ActionList.Count > 0)
            {
                // The current state goes to the opposite stack so the change can be reversed
                // again.
                SaveSoundsState(!Undo);

                // Newest snapshot.
                ArrayList state = (ArrayList)ActionList[0];

                // Each saved sound is matched by ID.
                foreach (ZuSound.UndoableValues undoSnd in state)
                {
                    // Searches the active sounds by saved ID.
                    ZuSound snd = ActiveSounds.FindSoundByID(undoSnd.SoundID);
                    // A deleted sound comes back only if its file still exists.
                    if (snd == null && File.Exists(undoSnd.filename))
                    {
                        // Recreated with its original ID so later snapshots still match it.
                        snd = new ZuSound(undoSnd.filename, undoSnd.SoundID);
                        ActiveSounds.Add(snd);
                    }
                    // Sounds that could not be found or recreated are skipped.
                    if (snd != null)
                    {
                        UpdateSound(snd, undoSnd);
                    }
                }


                // If there are some sounds not included then they were deleted so remove them too
                if (ActiveSounds.Count > state.Count)
                {
                    // Collected first because ActiveSounds cannot change while being enumerated.
                    ZuSoundCollection deletedSounds = new ZuSoundCollection(this);

                    // With snapshot sounds A and B and active sounds A, B and C, C is removed.
                    foreach (ZuSound soundToKeep in ActiveSounds)
                    {
                        bool found = false;
                        foreach(ZuSound.UndoableValues undoSnd in state)
                        {
                            if (undoSnd.SoundID == (Guid)soundToKeep.ID)
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            deletedSounds.Add(soundToKeep);
                        }

                    }
                    // Deleted only after the scan.
                    if (deletedSounds.Count > 0)
                    {
                        foreach (ZuSound soundToDelete in deletedSounds)
                        {
                            ((System.Collections.ArrayList)ActiveSounds).Remove(soundToDelete);
                        }
                    }
                }

                // The opposite stack, which just received a snapshot.
                ArrayList list;
                if (!Undo)
                {
                    list = SoundUndoActions;
                }
                else
                {
                    list = SoundRedoActions;
                }
                // Trimmed to MaxUndos.
                if (list.Count > MaxUndos)
                {
                    list.RemoveRange(MaxUndos, list.Count - MaxUndos);
                }

                // The applied snapshot leaves its stack.
                ActionList.RemoveAt(0);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Clears the undo and redo entry lists.
        /// </summary>
        public void ClearUndoRedo()
        {
            UndoActions.Clear();
            RedoActions.Clear();
            
        }
        

        #endregion

        #region Frame Selecting
        /// <summary>
        /// Clears frame selection on every track.
        /// </summary>
        public void DeselectFrames()
        {
            foreach (ZuVideoTrack vt in VideoTracks)
            {
                vt.DeselectFrames();
            }
        }
        /// <summary>
        /// Selects every frame on every track.
        /// </summary>
        public void SelectAllFrames()
        {
            foreach (ZuVideoTrack vt in VideoTracks)
            {
                vt.SelectAllFrames();
            }
        }

        /// <summary>
        /// Selects a frame as if clicked with no mouse button or modifier.
        /// </summary>
        public void SelectFrame(AnimationFrame frame)
        {
            SelectFrame(frame, MouseButtons.None, Keys.None);
        }
        /// <summary>
        /// Selects a real frame through its track and moves the cursor to the index the track
        /// returns; selecting a virtual frame clears every selection and puts the cursor on a dummy
        /// at its index.
        /// </summary>
        public void SelectFrame(AnimationFrame frame, MouseButtons btns, Keys ModifierKeys)
        {
            // Virtual frames belong to no track, so they are handled separately.
            if (!frame.IsVirtual)
            {
                bool WasAlreadySelected;
                ZuVideoTrack vt = VideoTracks.GetTrack(frame.VideoTrackID);
                // The track applies the button and modifier rules and returns the index to move
                // to, or -1.
                int indx = vt.SelectFrame(frame, btns, ModifierKeys, out WasAlreadySelected);

                // Clicking an already selected frame leaves only this track's selection, with
                // titles and sounds also cleared.
                if (WasAlreadySelected)
                {
                    foreach (ZuVideoTrack selVT in VideoTracks)
                    {
                        if (selVT != vt)
                        {
                            selVT.DeselectFrames();
                        }
                    }

                    DeSelectTitles();
                    DeSelectSounds();
                }

                // -1 means the cursor stays put.
                if (indx != -1)
                {
                    GotoFrameAtIndx(indx, frame.VideoTrackID);
                }
            }
            else
            {
                // Selecting past the end clears all selections.
                DeselectAll();
                // The cursor moves to a dummy position for the frame's track.
                SetCurrentNodeToVirtualFrame(frame.Index, frame.VideoTrackID);
            }

        }

        /// <summary>
        /// Puts the cursor on a detached node wrapping a dummy collection at Index and makes
        /// VideoTrackID active.
        /// </summary>
        private void SetCurrentNodeToVirtualFrame(int Index, Guid VideoTrackID)// create an empty dummy Collection for the other Video tracks
        {
            // One dummy frame per track, the chosen track's marked selected.
            AnimationFrameCollection dummy = MakeDummyFrameCollection(Index, VideoTrackID);                        
            
            // Detached from AllTracksFrameList, so Next and Previous are null and the stepping
            // methods treat it as past the end.
            currentNode = new LinkedListNode<AnimationFrameCollection>(dummy);
            // Set after the node so the change notification sees the dummy collection.
            ActiveVideoTrackID = VideoTrackID;
        }

        /// <summary>
        /// Builds a collection with one new frame per track at index, created by
        /// AnimationFrame(index, trackID); the frame of VideoTrackID is marked selected.
        /// </summary>
        public AnimationFrameCollection MakeDummyFrameCollection(int index, Guid VideoTrackID)
        {
            // The frames belong to no track until a method such as
            // CheckForVirtualFrameAndExtendTrack pads the tracks.
            AnimationFrameCollection dummy = new AnimationFrameCollection();
            
            foreach (ZuVideoTrack vt in VideoTracks)
            {
                // Tracks are walked in order, so the collection matches track positions.
                AnimationFrame frame = new AnimationFrame(index, vt.VideoTrackID);
                // Marks which track the dummy position was made for.
                if (vt.VideoTrackID == VideoTrackID)
                {
                    frame.Selected = true;
                }
                dummy.Add(frame);
            }
            return dummy;
        }
        #endregion

        #region Frame inserting for dragging

        /// <summary>
        /// Draws each dragged frame's drag image at its index plus the frame offset on its track
        /// plus the track offset; with FrameWidth 10, index 4 and offset 3 the image starts at x
        /// 70.
        /// </summary>
        private void DrawDraggingFrames(List<AnimationFrame> DraggedFrames, int FrameOffset, int TrackOffset, Graphics g)
        {
            if (DraggedFrames == null)
                return;

            if (DraggedFrames.Count == 0)
                return;

            // Each frame is drawn independently, so frames from different tracks move together.
            for (int i = 0; i < DraggedFrames.Count; i++)
            {
                AnimationFrame curFrame = DraggedFrames[i];
                Bitmap img = curFrame.DraggingImage;
                // Frame index times the frame width, truncated to whole pixels.
                int PixelX = (int)((curFrame.Index + FrameOffset) * AnimationFrame.FrameWidth);
                // The target track is the frame's own track shifted by the drag offset.
                int vTrackIndx = VideoTrackIndxFromID(curFrame.VideoTrackID) + TrackOffset;
                // Drawn SoundTrackSpacing pixels above the target track's top, one frame wide and
                // as high as that track.
                Rectangle img_rect = new Rectangle(PixelX, TopOfVideoTrack(vTrackIndx) - SoundTrackSpacing, (int)AnimationFrame.FrameWidth, HeightOfVideoTrack(vTrackIndx));
                g.DrawImage(img, img_rect);
                g.DrawRectangle(Pens.Black, img_rect);
            }
        }

        /// <summary>
        /// Each track returns its frames that start dragging; the results are joined in track
        /// order.
        /// </summary>
        public List<AnimationFrame> StartDraggingFrames()
        {
            List<AnimationFrame> retList = new List<AnimationFrame>();

            foreach (ZuVideoTrack vt in VideoTracks)
            {
                retList.AddRange(vt.StartDraggingFrames());
            }

            return retList;
        }

        /// <summary>
        /// Updates the fade-in of the first sound whose fade-in is being dragged: frames from the
        /// trimmed start to the centred pointer frame plus 2, floored at 0, so pointer frame 14
        /// with start 10 gives 6.
        /// </summary>
        public bool UpdateSoundsFadeIn(int PixelX, out int SoundTrackIndx)
        {
            SoundTrackIndx = -1;
            
            // Only one sound is expected to be changing its fade-in at a time; the first found is
            // used.
            foreach (ZuSound snd in ActiveSounds)
            {
                if (snd.FadeInChanging == true)
                {
                    // Plus 2 is added to the distance from the sound's trimmed start.
                    snd.FadeInFrameCount = FrameIndxFromPixelXCentered(PixelX) - snd.TrimmedStartFrame + 2;
                    // A pointer before the sound's start gives no fade rather than a negative one.
                    if (snd.FadeInFrameCount < 0)
                        snd.FadeInFrameCount = 0;
                    SoundTrackIndx = snd.SoundTrackIndx;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Fade-out counterpart: the sound's end frame minus the centred pointer frame minus 2,
        /// floored at 0, so end 50 and pointer frame 45 give 3.
        /// </summary>
        public bool UpdateSoundsFadeOut(int PixelX, out int SoundTrackIndx)
        {
            SoundTrackIndx = -1;

            foreach (ZuSound snd in ActiveSounds)
            {
                if (snd.FadeOutChanging == true)
                {
                    // Measured back from the sound's end.
                    snd.FadeOutFrameCount = snd.AnimationEndFrame - FrameIndxFromPixelXCentered(PixelX) - 2;
                    if (snd.FadeOutFrameCount < 0)
                        snd.FadeOutFrameCount = 0;
                    SoundTrackIndx = snd.SoundTrackIndx;
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region Drawing Related Routines

        /// <summary>
        /// Draws dragged clips one after another starting at Index on the given track, each as a
        /// dashed red outline with a translucent red fill.
        /// </summary>
        public void DrawDraggingClips(ArrayList draggingClips, int Index, int VideoTrackIndx,  Graphics g)
        {
            if (draggingClips != null)
            {
                // The first list entry's start is the anchor that Index replaces.
                int clipPosition = ((ZuVideoClip)draggingClips[0]).StartFrame;
                // Shift applied to every clip.
                int frameDif = Index - clipPosition;

                // Sorted so the clips are laid out in their natural order.
                draggingClips.Sort();

                // Clips are drawn back to back, each starting where the previous one ended.
                foreach (ZuVideoClip clip in draggingClips)
                {
                    int startFrame = clipPosition;
                    int endFrame = clip.EndFrame;
                    int duration = clip.Duration;

                    // Empty clips only advance the position.
                    if (!clip.IsEmpty)
                    {
                        // Left edge of this clip at its shifted position.
                        int PixelX = (int)((startFrame + frameDif) * AnimationFrame.FrameWidth);
                        // Width is the clip's frames minus 2 pixels; height follows the clip's own
                        // track.
                        Rectangle rect = new Rectangle(PixelX, TopOfVideoTrack(VideoTrackIndx), (int)(AnimationFrame.FrameWidth * duration - 2), HeightOfVideoTrackByID(clip.VideoTrackID));
                        Pen dashedPen = new Pen(Color.Red, 1);
                        dashedPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;

                        g.DrawRectangle(dashedPen, rect);
                        dashedPen.Dispose();

                        // Alpha 70 lets the track show through the red fill.
                        SolidBrush br = new SolidBrush(Color.FromArgb(70, 255, 0, 0));
                        g.FillRectangle(br, rect);
                        br.Dispose();
                    }
                    // The next clip starts after this one's duration.
                    clipPosition += clip.Duration;
                }
            }
        }


        /// <summary>
        /// Draws every object being dragged according to its type: sounds at their drag position,
        /// titles as floating titles, clips as red rectangles and frame selections as frame images.
        /// </summary>
        public void DrawDraggingTimeLineObjects(Graphics g, Rectangle VisibleArea, List<TimeLineObject> DraggingObjects, int FrameOffset, int TrackOffset, Point draggingPos)
        {
            if (DraggingObjects != null)
            {
                foreach (TimeLineObject tObj in DraggingObjects)
                {
                    // Draw sounds
                    ZuSound snd = tObj as ZuSound;
                    // Sounds already hold their drag position and draw themselves.
                    if (snd != null)
                    {
                        // DrawSounds skips sounds flagged as dragged, so they appear only here.
                        snd.DrawSound(g, VisibleArea);
                    }

                    // Titles are offset by the frame offset only.
                    ZuTitle title = tObj as ZuTitle;
                    if (title != null)
                    {
                        // The start and end frame are shifted together.
                        ZuTitle.DrawFloatingTitle(g, title.StartFrame + FrameOffset, title.EndFrame + FrameOffset, 0, 0);
                    }

                    // Clips are drawn as in DrawDraggingClips, moved by both offsets.
                    ZuVideoClip clip = tObj as ZuVideoClip;
                    if (clip != null)
                    {
                        if (!clip.IsEmpty)
                        {
                            // Shifted start in pixels.
                            int PixelX = (int)((clip.StartFrame + FrameOffset) * AnimationFrame.FrameWidth);
                            // Track shifted by the drag offset.
                            int vtrackIndx = VideoTrackIndxFromID(clip.VideoTrackID) + TrackOffset;

                            // Height follows the clip's original track.
                            Rectangle rect = new Rectangle(PixelX, TopOfVideoTrack(vtrackIndx), (int)(AnimationFrame.FrameWidth * clip.Duration - 2), HeightOfVideoTrackByID(clip.VideoTrackID));

                            Pen dashedPen = new Pen(Color.Red, 1);
                            try
                            {
                                dashedPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                                g.DrawRectangle(dashedPen, rect);
                            }
                            finally
                            {
                                dashedPen.Dispose();
                            }
                            SolidBrush br = new SolidBrush(Color.FromArgb(70, 255, 0, 0));
                            try
                            {
                                g.FillRectangle(br, rect);
                            }
                            finally
                            {
                                br.Dispose();
                            }
                        }
                    }

                    // A frame selection draws each of its frames.
                    ZuFrameSelection Frm = tObj as ZuFrameSelection;
                    if (Frm != null)
                    {
                        // Frames use the same offsets as clips.
                        DrawDraggingFrames(Frm.FrameList, FrameOffset, TrackOffset, g);
                    }


                }
            }
        }

        /// <summary>
        /// Draws dragged titles relative to the pointer, keeping each title's distance from the
        /// title that was grabbed.
        /// </summary>
        public void DrawDraggingTitles(ArrayList draggingTitles, Point draggingPos, int DragTitleStartFrame, Graphics g)
        {
            if (draggingTitles != null)
            {
                Point draggingLocation = draggingPos;

                // Shifted half a frame left so the pointer falls in the middle of a frame.
                draggingLocation.X -= (int)(AnimationFrame.FrameWidth / 2);

                foreach (ZuTitle title in draggingTitles)
                {
                    // Each title keeps its frame distance from the grabbed title's start.
                    int x = draggingLocation.X - (int)((DragTitleStartFrame - title.StartFrame) * AnimationFrame.FrameWidth);
                    // PixelX1 and PixelX2 hold frame indexes, not pixels, and are passed as the
                    // title's start and end frames.
                    int PixelX1 = FrameIndxFromPixelX(x);
                    int PixelX2 = PixelX1 + title.Duration;
                    // Drawn as a floating title over that frame range.
                    ZuTitle.DrawFloatingTitle(g, PixelX1, PixelX2, 0, 0);
                }
            }
        }

        // This method will need to deal with the fade in and out frames too
        public void StopDraggingFrames(List<AnimationFrame> DraggedFrames, int FrameOffset, int TrackOffset, MoveFramesActions action)
        {
            // Groups the dragged frames into runs of consecutive indexes on one track, points each
            // run at the frame its first frame lands on, and moves all runs in one MoveFrames
            // call.
            if (DraggedFrames.Count > 0)
            {
                List<MoveClipData> dataToMove = new List<MoveClipData>();
                
                // The run being built.
                List<AnimationFrame> curMovedFramesinTrack = new List<AnimationFrame>();
                AnimationFrame newFrame = null;
                // Frames 3, 4, 5 and 9 on one track dragged by 2 form runs 3 to 5 landing at 5 and
                // 9 landing at 11; runs only form if the list is ordered by track and index.
                for (int i = 0; i < DraggedFrames.Count; i++)
                {
                    AnimationFrame curFrame = DraggedFrames[i];

                    // A gap in indexes or a change of track starts a new run.
                    if (i == 0 || DraggedFrames[i].Index != DraggedFrames[i - 1].Index + 1 || DraggedFrames[i].VideoTrackID != DraggedFrames[i - 1].VideoTrackID)
                    {
                        // The finished run is added with its destination.
                        if (curMovedFramesinTrack.Count > 0)
                        {
                            dataToMove.Add(new MoveClipData(newFrame, curMovedFramesinTrack));
                            curMovedFramesinTrack = new List<AnimationFrame>();
                        }
                        // The track shifted by the drag offset.
                        int vTrackIndx = VideoTrackIndxFromID(curFrame.VideoTrackID) + TrackOffset;

                        // May be a dummy frame past the end; MoveFrames makes it real.
                        newFrame = GetFramesAtIndex(curFrame.Index + FrameOffset)[vTrackIndx];
                    }
                    curMovedFramesinTrack.Add(curFrame);
                }

                // The last run still needs to be added.
                if (curMovedFramesinTrack.Count > 0)
                {
                    dataToMove.Add(new MoveClipData(newFrame, curMovedFramesinTrack));
                }

                // One call so every run is lifted before any is placed.
                MoveFrames(dataToMove, action);

                // The caller's list is emptied once the move is done.
                DraggedFrames.Clear();
            }
        }

        #endregion

        #region Mouse Position Helper Methods

        /// <summary>
        /// Routes to the video or sound track lookup by track type; titles have a single track,
        /// index 0.
        /// </summary>
        public int GetTrackIndexFromY(TimelineTrackType trackType, int Y, int maxHeight)
        {
            switch (trackType)
            {
                case TimelineTrackType.Video:
                    return VideoTrackIndxFromMouseY(Y);
                case TimelineTrackType.Audio:
                    return SoundTrackFromMouseY(Y,maxHeight);
                case TimelineTrackType.Titles:
                    return 0;
            }
            return 0;           
        }
        /// <summary>
        /// Returns the video track whose bottom edge is first below y; above the first bottom gives
        /// 0 and anything below all tracks gives the last track, so with bottoms 120 and 200, y 150
        /// gives 1 and y 500 gives 1.
        /// </summary>
        public int VideoTrackIndxFromMouseY(int y)
        {
            // Includes the title and top areas above the first track.
            if (y < BottomOfVideoTrack(0))
                return 0;

            // Each track is tested between the previous bottom and its own bottom.
            int i = 1;
            do
            {
                // The index bound keeps the test within real tracks.
                if (y >= BottomOfVideoTrack(i - 1) && y < BottomOfVideoTrack(i) && i<VideoTrackCount)
                {
                    return i;
                }
                i++;
            }
            while (i < VideoTrackCount);
            // After the loop i equals the track count, so the last track is returned.
            if (i < VideoTrackCount)
            {            
                return i;
            }
            else
            {
                // Positions below every track map to the last one.
                return VideoTrackCount-1;
            }

            
            
        }
        /// <summary>
        /// Like VideoTrackIndxFromMouseY, but the boundaries sit at each track's middle; with
        /// tracks 80 high whose bottoms are 140 and 220, the boundaries are 100 and 180, so y 150
        /// gives 1.
        /// </summary>
        public int VideoTrackIndxFromMouseYCentred(int y)
        {
            // Above the first track's middle counts as track 0.
            if (y < BottomOfVideoTrack(0) - HeightOfVideoTrack(0) / 2)
                return 0;

            int i = 1;
            do
            {
                // Between the previous track's middle and this track's middle.
                if (y >= BottomOfVideoTrack(i - 1) - HeightOfVideoTrack(i - 1) / 2 && y < BottomOfVideoTrack(i) - HeightOfVideoTrack(i) / 2)
                {
                    return i;
                }
                i++;
            }
            while (i < VideoTrackCount);
            // Below the last middle, the last track tested.
            return i - 1;
        }


        /// <summary>
        /// Same lookup without the below flag.
        /// </summary>
        public int SoundTrackFromMouseY(int y,  int maxHeight)
        {
            bool below;
            return SoundTrackFromMouseY(y, out below, maxHeight);
        }
        /// <summary>
        /// Returns the sound track under y like GetSoundTrackIndxFromY, and sets below when y is in
        /// the lower half measured from the previous slot's bottom; for track 0 below stays false.
        /// </summary>
        public int SoundTrackFromMouseY(int y, out bool below, int maxHeight)
        {
            below = false;
            // Above the first slot's bottom, including the video area, gives track 0.
            if (y < BottomOfSoundTrack(0))
                return 0;

            int i = 1;
            do
            {
                if (y >= BottomOfSoundTrack(i - 1) && y < BottomOfSoundTrack(i))
                {

                    // With the previous bottom at 230 and a height of 30, y 250 is at or past 245,
                    // so below is true.
                    if (y >= BottomOfSoundTrack(i - 1) + theProject.HeightOfSoundTrack(i) / 2)
                    {
                        below = true;
                        
                    }
                    else
                    {
                        below = false;
                    }
                    return i;
                }
               
                i++;
            }
            while (theProject.BottomOfSoundTrack(i) < maxHeight);
            // When the next slot would reach maxHeight, the last slot tested is returned.
            return i - 1;
        }

        /// <summary>
        /// Converts a timeline x to a frame index by truncating division by the static frame width.
        /// </summary>
        public int FrameIndxFromPixelX(int x)
        {
            
           // With FrameWidth 10, x 37 gives frame 3.
           return (int)(x / AnimationFrame.FrameWidth);
            
        }
        /// <summary>
        /// Converts x to a frame index that changes at frame centres: with FrameWidth 10, x 44
        /// gives 3 and x 46 gives 4.
        /// </summary>
        public int FrameIndxFromPixelXCentered(int x)
        {
            // Half a frame is subtracted first; truncation toward zero also maps x from 0 to 4 to
            // 0.
            return (int)((x - AnimationFrame.FrameWidth / 2) / AnimationFrame.FrameWidth);
        }

        #endregion
        /// <summary>
        /// Asks each track, top-down, for a clip serving as the title's background; null when none
        /// has one.
        /// </summary>
        public ZuVideoClip GetTitleBackgroundClip(ZuTitle theTitle)
        {
            foreach (ZuVideoTrack vt in VideoTracks)
            {
                ZuVideoClip clip = vt.GetTitleBackgroundClip(theTitle);
                if (clip != null)
                {
                    return clip;
                }
            }

            return null;

        }

        #region Video Track handling
        /// <summary>
        /// Imports video frames into a track under one undo entry and one length update.
        /// </summary>
        public ZuVideoTrack.ImportVideoInfo ImportVideo2(ZuVideoTrack.ImportVideoInfo info, string sourceImagesPath, BackgroundWorker bw, System.ComponentModel.DoWorkEventArgs e, Guid VideoTrack)
        {
            // Length updates wait until the import finishes.
            SuspendUpdateAnimationLength();
            // Undo saves inside the import merge into the single entry stored at resume.
            SuspendUndoStateSaving();

            // Frame lists are snapshotted before the import starts.
            SaveStateForUndo(UndoActionType.EditFrames, ZuSharedClasses.Localization.LocalizeTools.GetString("ImportVideo"),null);

            // The track does the import and reports progress through the worker.
            ZuVideoTrack.ImportVideoInfo newIndx = VideoTracks.GetTrack(VideoTrack).ImportVideo2(info, sourceImagesPath, bw, e);

            // Stores one undo entry labelled for the import.
            ResumeUndoStateSaving(ZuSharedClasses.Localization.LocalizeTools.GetString("ImportVideo"));

            // One forced length update covers all imported frames.
            ResumeUpdateAnimationLength(true);

            return newIndx;
        }

        /// <summary>
        /// Returns one more than the largest ImageID in AllTracksFrameList, or 1 when it holds
        /// none; frames not yet in the list are not counted.
        /// </summary>
        internal int GetNextImageID()
        {
            int MaxFrameID=0;

            // foreach over the project walks AllTracksFrameList.
            foreach (AnimationFrameCollection frm in this)
            {
                foreach (AnimationFrame frmA in frm)
                {
                    MaxFrameID = Math.Max(MaxFrameID, frmA.ImageID);
                }

            }
            
            // With a largest ID of 41 this gives 42.
            return MaxFrameID+1;
        }

        /// <summary>
        /// Increments and returns the static counter shared by all projects.
        /// </summary>
        internal static int GetNextFrameID()
        {
            // The first ID after a reset to 0 is 1.
            PrideNixProject.nxtFrameId = PrideNixProject.nxtFrameId + 1;
            return PrideNixProject.nxtFrameId;
        }
        #endregion
        #region Camera Capturing

        /// <summary>
        /// Captures into the chosen track with the project's preview size, jumping the cursor to
        /// the capture track's last frame and updating the length.
        /// </summary>
        public AnimationFrame CaptureNewImage(int nFrameHold, bool StartNewClip, bool jumpToCaptureFrame)
        {            
            return CaptureNewImage(nFrameHold, StartNewClip, PreviewFrameSize, jumpToCaptureFrame, true, null);
        }

        /// <summary>
        /// Picks the capture target from the capture mode: the first track, the active track, the
        /// track at CaptureTrackIndx (or the first track when that index is out of range), or the
        /// active track when capturing at the play cursor.
        /// </summary>
        ZuVideoTrack GetCurrentCaptureTrack()
        {
            // The active track is the default when the mode matches no case.
            ZuVideoTrack videoTrackToCaptureTo = VideoTracks.GetTrack(ActiveVideoTrackID); 

            // The mode comes from the shared interface settings.
            switch (theInterfaceSettings.CaptureMode)
            {
                case InterfaceSettings.CaptureImageMode.EndOfFirstVideoTrack:
                    videoTrackToCaptureTo = VideoTracks[0];
                    break;

                case InterfaceSettings.CaptureImageMode.EndOfSelectedVideoTrack:
                    videoTrackToCaptureTo = VideoTracks.GetTrack(ActiveVideoTrackID);
                    break;

                case InterfaceSettings.CaptureImageMode.EndOfSpecifiedVideoTrack:
                    // An index past the last track falls back to the first track.
                    if (theInterfaceSettings.CaptureTrackIndx < VideoTracks.Count)
                    {
                        videoTrackToCaptureTo = VideoTracks[theInterfaceSettings.CaptureTrackIndx];
                    }
                    else
                    {
                        videoTrackToCaptureTo = VideoTracks[0];
                    }
                    break;

                // Capturing at the play cursor uses the active track.
                case InterfaceSettings.CaptureImageMode.PositionOfPlayCursor:
                    videoTrackToCaptureTo = VideoTracks.GetTrack(ActiveVideoTrackID);
                    break;
            }

            return videoTrackToCaptureTo;
        }

        /// <summary>
        /// Position of the capture target in VideoTracks.
        /// </summary>
        internal int CurrentCaptureTrackIndx
        {
            get 
            {
                return VideoTrackIndxFromID(GetCurrentCaptureTrack().VideoTrackID);                    
            }
        }
        /// <summary>
        /// Captures nFrameHold frames into the chosen track; an explicit destFrame also chooses the
        /// track, the play-cursor mode uses the active frame, and otherwise the track decides where
        /// the frames go.
        /// </summary>
        public AnimationFrame CaptureNewImage(int nFrameHold, bool StartNewClip, Size PreviewFrameSize, bool jumpToCaptureFrame, bool updateAnimationLength, AnimationFrame destFrame)
        {
            // Default target from the capture mode.
            ZuVideoTrack videoTrackToCaptureTo = GetCurrentCaptureTrack();

            // Without a destination, only the play-cursor mode sets one.
            if (destFrame == null)
            {

                // Capture goes to the cursor's frame.
                if (theInterfaceSettings.CaptureMode == InterfaceSettings.CaptureImageMode.PositionOfPlayCursor)
                {
                    destFrame = this.ActivePlaybackFrame;
                }
            }
            else
            {
                // An explicit destination overrides the capture mode's track.
                videoTrackToCaptureTo = VideoTracks.GetTrack(destFrame.VideoTrackID);
            }

            // A virtual destination is made real by padding all tracks; null stays null.
            destFrame = CheckForVirtualFrameAndExtendTrack(destFrame);

            // The cursor moves to the track's last non-empty frame before capturing.
            if (jumpToCaptureFrame) // otherwise new frame gets added at end of the filled in tracks
            {
                // Navigates on the capture track.
                GotoFrameAtIndx(videoTrackToCaptureTo.LastNonEmptyFrameIndx, videoTrackToCaptureTo.VideoTrackID);
            }

            // The track performs the capture and returns the resulting frame.
            AnimationFrame frameReturn = videoTrackToCaptureTo.CaptureNewImage(nFrameHold, StartNewClip, destFrame);

            // Resuming with force also ends any suspension, such as the one StartLiveRecording
            // begins.
            if (updateAnimationLength == true)
            {
                ResumeUpdateAnimationLength(true);
            }
            // Capturing always marks the project changed.
            makeDirty();
            return frameReturn;
        }

        /// <summary>
        /// The frame just before the given one on its own track, hidden frames included; null at
        /// the track start or for null.
        /// </summary>
        public AnimationFrame GetPreviousFrame(AnimationFrame frame)
        {
            if (frame != null)
            {
                ZuVideoTrack vidtrack = VideoTracks.GetTrack(frame.VideoTrackID);

                // Found by searching the track.
                LinkedListNode<AnimationFrame> node = vidtrack.FindFrame(frame);
                if (node != null && node.Previous != null)
                    return node.Previous.Value;
            }
            return null;
        }

        /// <summary>
        /// Selected video track will be you current frame
        /// </summary>
        /// <param name="n"></param>
        /// <param name="skiphidden"></param>
        /// <returns></returns>
        public LinkedListNode<AnimationFrame> GetPreviousFrame(LinkedListNode<AnimationFrame> n, bool skiphidden)
        {
            
            // Returns the node before n, passing over hidden frames when skiphidden is set; if
            // every earlier frame is hidden, the result is null.
            if (n != null && n != null && n.Previous != null)
            {
                // Hidden previous frames are only skipped when asked.
                if (n.Previous.Value.IsHidden)
                {
                    if (skiphidden)
                    {
                        // One level of recursion per hidden frame skipped.
                        return GetPreviousFrame(n.Previous, skiphidden);
                    }
                }
                // Without skiphidden, the immediate previous node even if hidden.
                return n.Previous;
            }
            // n is null or the first node.
            return null;

        }
        #endregion

        #region Painting

        /// <summary>
        /// Draws one video track without trimming or selected clip highlights.
        /// </summary>
        public void DrawVideoTrack(int firstVisibleIndx, int lastVisibleIndx, Graphics g, int TrackIndx)
        {
            VideoTracks[TrackIndx].DrawVideoTrack(firstVisibleIndx, lastVisibleIndx, null, null, g, TrackIndx);
        }
        /// <summary>
        /// Draws every track for the visible index range, passing the trimming and selected clips
        /// for highlighting.
        /// </summary>
        public void DrawVideoTracks(int firstVisibleIndx, int lastVisibleIndx, ZuVideoClip trimmingClip, ZuVideoClip selectedClip, Graphics g)
        {
            for (int i = 0; i < VideoTracks.Count; i++)
            {
                VideoTracks[i].DrawVideoTrack(firstVisibleIndx, lastVisibleIndx, trimmingClip,selectedClip, g, i);
            }
        }

        /// <summary>
        /// Draws every active sound except those being dragged, which DrawDraggingTimeLineObjects
        /// draws.
        /// </summary>
        public void DrawSounds(Graphics g, Rectangle VisibleArea)
        {
            for (int i = 0; i < ActiveSounds.Count; i++)
            {
                ZuSound snd = (ZuSound)ActiveSounds[i];
                // Dragged sounds are drawn with the drag overlay instead.
                if (!snd.BeingDragged)
                {

                    snd.DrawSound(g, VisibleArea);

                }

            }
        }

        /// <summary>
        /// Same as DrawSounds for a single sound track index.
        /// </summary>
        public void DrawSoundsOnTrack(int SoundTrackIndx,Graphics g, Rectangle VisibleArea)
        {
            for (int i = 0; i < ActiveSounds.Count; i++)
            {
                ZuSound snd = (ZuSound)ActiveSounds[i];
                if (snd.SoundTrackIndx == SoundTrackIndx)
                {
                    if (!snd.BeingDragged)
                        snd.DrawSound(g, VisibleArea);
                }

            }
        }
        /// <summary>
        /// Each track draws its clip outlines for the index range.
        /// </summary>
        private void DrawFrameClips(Graphics g, int StartIndx, int EndIndx, ZuVideoClip trimmingClip, ZuVideoClip selectedClip)
        {
            for (int i = 0; i < VideoTracks.Count; i++)
            {
                VideoTracks[i].DrawFrameClips(g, trimmingClip, selectedClip, StartIndx, EndIndx, i);
            }
        }
        /// <summary>
        /// Rebuilds the cross-track list at the current index, forcing tracks to equal length.
        /// </summary>
        internal void RebuildAllFramesList()
        {
            RebuildAllFramesList(-1, true);
        }
        /// <summary>
        /// Rebuilds and puts the cursor at curIndex.
        /// </summary>
        internal void RebuildAllFramesList(int curIndex)
        {
            RebuildAllFramesList(curIndex, true);
        }
        /// <summary>
        /// Refills AllTracksFrameList by stepping every track's own cursor forward together and
        /// taking one frame from each track per step, then restores the active track and puts the
        /// cursor at curIndex.
        /// </summary>
        internal void RebuildAllFramesList(int curIndex, bool forceTracksToBeSameLength)
        {
            // Set when the stepping should stop.
            bool finishedBuilding = false;
            // -1 means keep the current index.
            if (curIndex == -1)
                curIndex = this.CurrentFrameIndex;

            // If the current index is still -1, the active track's previous frame supplies one.
            if (curIndex == -1)
            {
                // The previous frame's index is used when there is one.
                AnimationFrame prev = VideoTracks.GetTrack(ActiveVideoTrackID).GetPreviousFrame(false, false, true);
                if (prev != null)
                    curIndex = prev.Index;
            }

            // Saved because the rebuild may move the active track through the cursor.
            Guid videoTrackID = ActiveVideoTrackID;

            // Emptied before refilling; the old nodes are discarded.
            AllTracksFrameList.Clear();

            // Every track restarts at its first frame, honouring the hidden-frames setting.
            foreach (ZuVideoTrack vt in VideoTracks)
            {
                vt.GotoFirstFrame(ShowHiddenFrames, true);
            }

            bool x;

            // Each pass builds one collection with one frame from each track.
            do
            {
                bool CurrentFrameSequenceFinished = false;
                // A new collection for this position.
                AnimationFrameCollection frames = new AnimationFrameCollection();

                // Tracks are visited in order, so collection positions match track positions.
                foreach (ZuVideoTrack vt in VideoTracks)
                {
                    // The track's current frame at this step.
                    frames.Add(vt.GetCurrentFrame(true));
                    // Advances the track; the result feeds the test of whether any track is still
                    // moving.
                    x = vt.MoveForward(false, this.ShowHiddenFrames, true);
                    // True once any track in this pass has advanced.
                    CurrentFrameSequenceFinished = CurrentFrameSequenceFinished ? true : x;

                }
                // With equal lengths forced, a collection is added only when it has one frame per
                // track.
                if (forceTracksToBeSameLength)
                {
                    // A collection short of frames marks the last pass.
                    if (frames.Count == VideoTrackCount)
                    {
                        AllTracksFrameList.AddLast(frames);
                    }
                    else // all the tracks have the same length so this must be the last run
                    {
                        finishedBuilding = true;
                    }
                }
                else
                {
                    // Without forcing, every collection is added and building stops after a pass
                    // in which no track advanced.
                    AllTracksFrameList.AddLast(frames);
                    // No track moved, so this was the last position.
                    if (!CurrentFrameSequenceFinished)
                    {
                        finishedBuilding = true;
                    }
                }


            } while (!finishedBuilding);


            // Reassigning refreshes the cached index against the rebuilt list.
            ActiveVideoTrackID = videoTrackID;
            // The cursor goes back to the saved index in the new list.
            GotoFrameAtIndx(curIndex);
        }
        #endregion

        #region Animation Tracks

        /// <summary>
        /// Adds a track below the others after recording an undo entry for the track list, then
        /// pads tracks to the project length.
        /// </summary>
        public void AddVideoTrackAtBottom()
        {
            // Saved before the track is created so undo removes it.
            SaveStateForUndo(UndoActionType.VideoTracks, ZuSharedClasses.Localization.LocalizeTools.GetString("urAddVideoTrack"),null);
            VideoTracks.CreateNewVideoTrack();
            UpdateAnimationLength();
        }

        /// <summary>
        /// Same as AddVideoTrackAtBottom but the new track goes above the others.
        /// </summary>
        public void AddVideoTrackAtTop()
        {
            SaveStateForUndo(UndoActionType.VideoTracks, ZuSharedClasses.Localization.LocalizeTools.GetString("urAddVideoTrack"),null);
            VideoTracks.CreateNewVideoTrackAbove();
            UpdateAnimationLength();
        }

        /// <summary>
        /// Removes a track after an undo snapshot; the last remaining track is never removed, and
        /// out-of-range indexes are ignored.
        /// </summary>
        public void DeleteVideoTrack(int indx)
        {
            // At least one track must stay.
            if (VideoTracks.Count > 1 && indx < VideoTrackCount)
            {
                SaveStateForUndo(UndoActionType.VideoTracks, ZuSharedClasses.Localization.LocalizeTools.GetString("urDeleteVideoTrack"),null);

                // The track leaves the list; the undo snapshot can bring it back.
                VideoTracks.RemoveAt(indx);

                // If the active track's index is now past the end, the last track becomes active.
                if (VideoTrackIndxFromID(ActiveVideoTrackID) >= VideoTrackCount)
                {
                    ActiveVideoTrackID = VideoTracks[VideoTrackCount - 1].VideoTrackID;
                }

                // The tracks below moved up, so all frame rectangles are recomputed.
                UpdateFrameRectangles();

                UpdateAnimationLength();
                // The cross-track list is rebuilt without the removed track.
                RebuildAllFramesList();
            }
        }

        /// <summary>
        /// Flips the track's hidden flag.
        /// </summary>
        public void ToggleHideVideoTrack(int indx)
        {
            VideoTracks[indx].Hidden = !VideoTracks[indx].Hidden;
        }

        /// <summary>
        /// Flips the track's reference-only flag.
        /// </summary>
        public void ToggleVideoReferenceOnly(int indx)
        {
            VideoTracks[indx].ReferenceOnly = !VideoTracks[indx].ReferenceOnly;
        }

        public bool IsVideoTrackHidden(int indx)
        {
            return VideoTracks[indx].Hidden;            
        }
        /// <summary>
        /// Slots beyond the real sound tracks count as not muted.
        /// </summary>
        public bool IsAudioTrackMuted(int indx)
        {
            if (indx < SoundTracks.Count)
            {
                return SoundTracks[indx].Muted;
            }
            return false;
        }
        public bool IsVideoReferenceOnly(int indx)
        {
            return VideoTracks[indx].ReferenceOnly;
        }
        /// <summary>
        /// Picks the track under y using the same clamping as VideoTrackIndxFromMouseY.
        /// </summary>
        public Guid VideoTrackIDFromMouseY(int Y)
        {
            return VideoTracks[VideoTrackIndxFromMouseY(Y)].VideoTrackID;
        }
        public Guid VideoTrackIDFromIndx(int indx)
        {
            return VideoTracks[indx].VideoTrackID;
        }
        /// <summary>
        /// Delegates to the track list; the result is used as an index everywhere else.
        /// </summary>
        public int VideoTrackIndxFromID(Guid id)
        {
            return VideoTracks.GetTrackIndx(id);
        }

        /// <summary>
        /// Sound tracks are identified by integer IDs.
        /// </summary>
        public int SoundTrackIndxFromID(int id)
        {
            return SoundTracks.GetTrackIndx(id);
        }
        internal ZuSoundTrack GetSoundTrackFromID(int id)
        {
            return SoundTracks.GetTrack(id);
        }

        internal ZuSoundTrack GetSoundTrackAtIndx(int indx)
        {
            return SoundTracks.GetTrackAtIndx(indx);
        }

        /// <summary>
        /// Moves a track up one place after an undo snapshot; reassigning the active ID afterwards
        /// recomputes the cached index after the reorder without raising a change, since the ID is
        /// the same.
        /// </summary>
        public void MoveVideoTrackUp(int indx)
        {
                SaveStateForUndo(UndoActionType.VideoTracks, ZuSharedClasses.Localization.LocalizeTools.GetString("urMoveVideoTrack"),null);
                VideoTracks.MoveVideoTrack(indx, indx - 1, false);
                UpdateAnimationLength();
                // move the clips so that the clipindx are correct
                // these must be in this order, because updtefoo resets the active track id
                RebuildAllFrameIndexesAndClips(); 
                // Same ID, so only activeVideoTrackIndex is refreshed.
                ActiveVideoTrackID = _activeVideoTrackID;
        }

        /// <summary>
        /// Moves a track down one place; the target and below arguments are passed to
        /// MoveVideoTrack as shown.
        /// </summary>
        public void MoveVideoTrackDown(int indx)
        {
                SaveStateForUndo(UndoActionType.VideoTracks, ZuSharedClasses.Localization.LocalizeTools.GetString("urMoveVideoTrack"),null);
                VideoTracks.MoveVideoTrack(indx, indx + 2, true);
                UpdateAnimationLength();
                // move the clips so that the clipindx are correct
                // these must be in this order, because updtefoo resets the active track id
                RebuildAllFrameIndexesAndClips();
                ActiveVideoTrackID = _activeVideoTrackID;
        }

        /// <summary>
        /// Moves a track from startindx to endIndx, above or below it, with the same undo and index
        /// refresh as the one-step moves.
        /// </summary>
        public void MoveVideoTrack(int startindx, int endIndx, bool below)
        {
            SaveStateForUndo(UndoActionType.VideoTracks, ZuSharedClasses.Localization.LocalizeTools.GetString("urMoveVideoTrack"), null);
                VideoTracks.MoveVideoTrack(startindx, endIndx, below);
                UpdateAnimationLength();
                // move the clips so that the clipindx are correct
                // these must be in this order, because updtefoo resets the active track id
                RebuildAllFrameIndexesAndClips();
                ActiveVideoTrackID = _activeVideoTrackID;
        }

        /// <summary>
        /// Reorders sound tracks without an undo entry, then recalculates the length.
        /// </summary>
        public void MoveSoundTrack(int startindx, int endIndx, bool below)
        {
                SoundTracks.MoveSoundTrack(startindx, endIndx, below);
                UpdateAnimationLength();
        }

        /// <summary>
        /// Moves a sound track up one place; no undo or length update.
        /// </summary>
        public void MoveSoundTrackUp(int indx)
        {
            SoundTracks.MoveSoundTrack(indx, indx - 1,false);
        }

        public void MoveSoundTrackDown(int indx)
        {
            SoundTracks.MoveSoundTrack(indx, indx + 1,true);
        }

        /// <summary>
        /// Flips the mute flag of the sound track at indx.
        /// </summary>
        public void ToggleAudioTrackMute(int indx)
        {
            ZuSoundTrack trk = SoundTracks.GetTrackAtIndx(indx);
            trk.Muted = !trk.Muted;
        }

        /// <summary>
        /// Sets a track's height; values of 5 or less are ignored, and this track and those below
        /// recompute their frame rectangles because their tops move.
        /// </summary>
        public void SetVideoTrackHeight(int TrackIndx, int newHeight)
        {
            // Keeps tracks tall enough to be grabbed again.
            if (newHeight > 5)
            {
                VideoTracks[TrackIndx].Height = newHeight;

                // Tracks above keep their positions, so only this and later tracks update.
                for (int i = TrackIndx; i < VideoTrackCount; i++)
                {
                    VideoTracks[i].UpdateFrameRectangles();
                }
            }
        }

        /// <summary>
        /// Sets a sound track's height with the same minimum as video tracks.
        /// </summary>
        public void SetAudioTrackHeight(int TrackIndx, int newHeight)
        {
            if (newHeight > 5)
            {

                SoundTracks.GetTrackAtIndx(TrackIndx).Height = newHeight;
            }
        }

        /// <summary>
        /// Active sounds whose track index equals trackIndx.
        /// </summary>
        public List<ZuSound> GetSoundsOnTrack(int trackIndx)
        {
            List<ZuSound> soundsOnTrack = new List<ZuSound>();
            foreach (ZuSound snd in ActiveSounds)
            {
                if (snd.SoundTrackIndx == trackIndx)
                {
                    soundsOnTrack.Add(snd);
                }
            }

            return soundsOnTrack;
        }

        #endregion

        #region Selection

        /// <summary>
        /// Clears clips, frames, sounds and titles.
        /// </summary>
        public void DeselectAll()
        {
            DeselectClips();
            DeselectFrames();
            DeSelectSounds();
            DeSelectTitles();
        }
        /// <summary>
        /// Rubber-band selection: clears everything, selects clips when zoomed out or frames
        /// otherwise, then sounds and titles whose display rectangles intersect rect.
        /// </summary>
        public void SelectItemsViaRectangle(Rectangle rect)
        {
            // A new rectangle replaces the previous selection.
            DeselectAll();
            // Zoomed out, the timeline shows whole clips, so clips are selected.
            if (AnimationFrame.TimeLineZoom == AnimationFrame.TimeLineState.ZoomedOut)
            {
                foreach (ZuVideoTrack vt in VideoTracks)
                {
                    vt.SelectClipsViaRectangle(rect);
                }
            }
            else
            {
                // Frame index at the rectangle's right edge.
                int newLastVisibleFrameIndx = theProject.FrameIndxFromPixelX(rect.Right);

                // Tracks are padded so frames exist under the whole rectangle.
                foreach (ZuVideoTrack vt in VideoTracks)
                {
                    vt.UpdateAnimationLength(newLastVisibleFrameIndx);
                }
                // Each track selects its frames inside the rectangle.
                foreach (ZuVideoTrack vt in VideoTracks)
                {
                    vt.SelectFramesViaRectangle(rect);
                }
                // The cursor then moves to the earliest selected frame.
                List<AnimationFrame> selectedFrames = GetSelectedFrames();
                

                // Nothing selected leaves the cursor alone.
                if (selectedFrames.Count > 0)
                {
                    // Sorted with the frames' default ordering before the first one is taken.
                    selectedFrames.Sort();
                    GotoFrame(selectedFrames[0]);
                }
            }
            // Select Sounds
            foreach (ZuSound snd in ActiveSounds)
            {
                // Sounds are selected by display rectangle in either zoom state.
                RectangleF r = snd.DisplayRect;
                if (r.IntersectsWith(rect))
                {
                    snd.Selected = true;
                }
            }
            // select Titles
            foreach (ZuTitle title in Titles)
            {
                // Same for titles.
                RectangleF r = title.DisplayRect;
                if (r.IntersectsWith(rect))
                {
                    title.Selected = true;
                }
            }
        }

        /// <summary>
        /// Describes what lies under a timeline point: its frame index, and a track type and index
        /// chosen by vertical band.
        /// </summary>
        public TimelineCursorInfo GetCurrentCursorInfo(Point Location, int maxHeight)
        {
            TimelineCursorInfo info;
            info = new TimelineCursorInfo();
            // The frame index comes straight from x.
            info.FrameIndx = FrameIndxFromPixelX(Location.X);
            
            // The title band exists only while there are titles; without them that area counts as
            // video.
            if (Location.Y < TopOfVideoTrack(0) && Titles.Count > 0)
            {
                info.TrackType = TimelineTrackType.Titles;
                info.TrackIndx = 0;
            }
            else if (Location.Y < TopOfSoundTrack(0))
            {
                // Between the title band and the first sound track.
                info.TrackType = TimelineTrackType.Video;
                info.TrackIndx = VideoTrackIndxFromMouseY(Location.Y);
            }
            else
            {
                // Everything below the video tracks is sound.
                info.TrackType = TimelineTrackType.Audio;
                info.TrackIndx = SoundTrackFromMouseY(Location.Y, maxHeight);
                
            }
            return info;
        }

        /// <summary>
        /// Fills FramesToEdit: with multi-frame editing, every selected frame after turning clip
        /// selection into frame selection; otherwise only the active frame, or nothing.
        /// </summary>
        public void LoadFramesToEdit()
        {
            // The setting comes from the shared interface settings.
            if (theInterfaceSettings.EditMultipleFrames)
            {
                // Frames inside selected clips become selected first.
                ReselectFramesInSelectedClips();
                FramesToEdit = theProject.GetSelectedFrames();
                return;
            }
            else
            {
                // A fresh list holding at most the active frame.
                FramesToEdit = new List<AnimationFrame>();

                if (theProject.ActivePlaybackFrame != null)
                {
                    FramesToEdit.Add(theProject.ActivePlaybackFrame);

                }
            }
        }
        /// <summary>
        /// Applies curFrame's chroma keys and smoothing to every other frame in FramesToEdit that
        /// has a captured image, refreshing previews and thumbnails; bw and e must be given.
        /// </summary>
        public void ApplyBluescreeningToOtherSelectedFrames(AnimationFrame curFrame, BackgroundWorker bw, DoWorkEventArgs e)
        {
            // Chooses the frames from the current editing mode.
            LoadFramesToEdit();

            List<AnimationFrame> framesToAddBluescreento = FramesToEdit;

            int totalFrames = FramesToEdit.Count;
            // Percent per frame.
            float percProg = (100.00f / totalFrames);
            int prog = 0;
            // The source frame itself is skipped.
            foreach (AnimationFrame frame in framesToAddBluescreento)
            {
                // Frames without a captured image have nothing to key.
                if (frame != curFrame && frame.HasCapturedImage)
                {
                    // Opens the chroma engine with images loaded.
                    ChromaEngine ce = frame.GetChromaEngine(true);
                    // The key colours are copied from the source frame.
                    ce.SetChromaSettings(curFrame.ChromaKeys.ToArray(), curFrame.SmoothChroma);
                    ce.ApplyChroma();
                    // Stopping the engine ends its session on this frame.
                    frame.StopChromaEngine();
                    frame.ClearImageCaches();

                    // The preview file is regenerated from the keyed image.
                    frame.RecreateCapturePreviewImage(theProject.PreviewFrameSize);

                    frame.LoadThumbnailImage(true);
                }

                // Progress is reported before the counter advances.
                bw.ReportProgress((int)(percProg * prog));
                prog++;

                // Cancelling marks the work cancelled and leaves the frames already done as they
                // are.
                if (bw.CancellationPending)
                {
                    e.Cancel = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Finds where a copy of the current clip should go on the track below: the frame at the
        /// clip's first visible index (or the cursor's index when there is no clip) on the next
        /// track, adding a track at the bottom if needed.
        /// </summary>
        public AnimationFrame GetDestinationFrameBelowCurrentFirstClip()
        {
            // The active frame's own track.
            int currentVideoTrackIndx = VideoTrackIndxFromID(theProject.ActivePlaybackFrame.VideoTrackID);
            // On the last track a new one is added below it.
            if (currentVideoTrackIndx == VideoTrackCount - 1)
            {
                AddVideoTrackAtBottom();
            }
            // The track below.
            int newVidTrackIndx = currentVideoTrackIndx + 1;


            // The clip under the active frame on the current track.
            ZuVideoClip clip = VideoTracks[currentVideoTrackIndx].ClipFromFrame(this.ActivePlaybackFrame);
            
            AnimationFrame firstFrm=null;
            AnimationFrame lastFrm=null;

            // Without a clip, the cursor frame itself sets the index, made real if virtual.
            if (clip == null || clip.IsEmpty)
            {
                firstFrm = CheckForVirtualFrameAndExtendTrack(theProject.ActivePlaybackFrame); // extends the track if required
            }
            else
            {
                // The clip's first visible frame sets the index.
                VideoTracks[currentVideoTrackIndx].GetFirstLastVisbleFrameOfClip((Guid)clip.ID, out firstFrm, out lastFrm);
            }

            // The position may be past the end, giving a dummy collection.
            AnimationFrameCollection destFrm = GetFramesAtIndex(firstFrm.Index);
            // The frame on the track below at that position.
            return destFrm[newVidTrackIndx];
        }
        /// <summary>
        /// Counterpart for the track above; on the top track a new track is added above, which
        /// shifts the current track down by one.
        /// </summary>
        public AnimationFrame GetDestinationFrameAboveCurrentFirstClip()
        {            
            int newIndx=0;
            int currentVideoTrackIndx = VideoTrackIndxFromID(theProject.ActivePlaybackFrame.VideoTrackID);
            
            // The top track has nothing above it.
            if (currentVideoTrackIndx == 0)
            {
                // The new track takes position 0.
                AddVideoTrackAtTop();
                newIndx = currentVideoTrackIndx;
                // The current track is now one further down.
                currentVideoTrackIndx++;
            }
            else
            {
                // The track above.
                newIndx = currentVideoTrackIndx-1;
            }
                    
            // Looks up the clip on the current track at its possibly shifted index.
            ZuVideoClip clip = VideoTracks[currentVideoTrackIndx].ClipFromFrame(this.ActivePlaybackFrame);
            
            AnimationFrame firstFrm=null;
            AnimationFrame lastFrm=null;


            if (clip == null || clip.IsEmpty)
            {
                firstFrm = CheckForVirtualFrameAndExtendTrack(theProject.ActivePlaybackFrame); // extends the track if required
            }
            else
            {
                VideoTracks[currentVideoTrackIndx].GetFirstLastVisbleFrameOfClip((Guid)clip.ID, out firstFrm, out lastFrm);
            }

            // The position may be past the end, giving a dummy collection.
            AnimationFrameCollection destFrm = GetFramesAtIndex(firstFrm.Index);
            return destFrm[newIndx];
        }


        #endregion

        #region Titles Related
        /// <summary>
        /// Removes and disposes a title, optionally moving the others; when the last title goes,
        /// the title track's height drops to 0 so every track recomputes its frame rectangles.
        /// </summary>
        public void RemoveAndDisposeTitle(ZuTitle title, bool moveOtherTitles)
        {
            Titles.RemoveAndDispose(title, moveOtherTitles);
            // With no titles every track moves up by the title track height.
            if (Titles.Count == 0)
            {
                foreach (ZuVideoTrack vt in VideoTracks)
                {
                    vt.UpdateFrameRectangles();
                }
            }
        }

        /// <summary>
        /// Recomputes frame rectangles on every track after a layout change.
        /// </summary>
        internal void UpdateFrameRectangles()
        {
            foreach (ZuVideoTrack vt in VideoTracks)
            {
                vt.UpdateFrameRectangles();
            }
        }
        #endregion

        #region Clip Speed Methods

        /// <summary>
        /// Changes a clip's speed on its track; the clip's frame count can change, so the length is
        /// recalculated.
        /// </summary>
        public void ChangeSpeedOfClip(ZuVideoClip clip, double changeAmount)
        {
            VideoTracks.GetTrack(clip.VideoTrackID).ChangeSpeedOfClip(clip, changeAmount);
            UpdateAnimationLength();
        }

        #endregion

        /// <summary>
        /// Suspends length updates for the whole live recording; StopLiveRecording resumes them.
        /// </summary>
        public AnimationFrame StartLiveRecording(AnimationFrame destFrame)
        {
            // Frames added during recording do not trigger length recalculations.
            SuspendUpdateAnimationLength();
            return ZuLiveImage.Instance.StartLiveRecord(destFrame);
        }

        /// <summary>
        /// Stops live recording and recalculates the length once.
        /// </summary>
        public void StopLiveRecording()
        {
            ZuLiveImage.Instance.StopLiveRecord();
            // Forced so the recorded frames are counted even if no update was requested meanwhile.
            ResumeUpdateAnimationLength(true);
        }
    }
}
