using System;
using System.Collections;
using System.Collections.Generic;

using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.IO;                    // For FileStream, Path, etc.
using System.Runtime.Serialization;

using System.Windows.Forms;

namespace ZuiOSLib
{
    // ==========================================================
    // Info class to allow serialization of the video track lists
    // ==========================================================
    [Serializable()]
    public class VidTrackInfo : ISerializable
    {
        public Guid TrackID;

        public VidTrackInfo()
        {
        }

        private VidTrackInfo(SerializationInfo info, StreamingContext ctxt)
        {
            // A missing or unreadable entry leaves TrackID at its default value instead of failing
            // the load.
            try { TrackID = (Guid)info.GetValue("TrackID", typeof(Guid)); }
            catch { }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("TrackID", TrackID);
        }
    }

    //==========================================================
    // class to contain a list of video tracks
    //==========================================================
    [Serializable()]
    class ZuVideoTrackList : ISerializable, IEnumerable
    {
        /// <summary>
        /// theList keeps every track ever created, including those marked Deleted. VideoTracksInfo
        /// keeps the IDs of live tracks in display order, and only it is swapped by undo and redo.
        /// </summary>
        List<ZuVideoTrack> theList = new List<ZuVideoTrack>();
        List<VidTrackInfo> VideoTracksInfo = new List<VidTrackInfo>();

        /// <summary>
        /// Each entry is a List&lt;VidTrackInfo&gt; snapshot. Index 0 is the most recent.
        /// </summary>
        ArrayList UndoVideoTrackLists = new ArrayList();
        ArrayList RedoVideoTrackLists = new ArrayList();

        public ZuVideoTrackList()
        {
            // A new list always starts with one track.
            CreateNewVideoTrack();
        }


        //------------------------------
        // Constructor is for loading
        //------------------------------
        private ZuVideoTrackList(
                            SerializationInfo info,
                            StreamingContext ctxt
                        ) 
        {
            // read serialized lists
            theList = (List<ZuVideoTrack>) info.GetValue("theList", typeof(List<ZuVideoTrack>) );
            try
            {
                // Files saved without this entry throw here. The fallback empty list is rebuilt
                // below from theList.
                VideoTracksInfo = (List<VidTrackInfo>)info.GetValue("VideoTracksInfo", typeof(List<VidTrackInfo>));
            }
            catch
            {
                VideoTracksInfo = new List<VidTrackInfo>(theList.Count);
            }

            // if loading an old file without track info, recreate it from the tracks
            if (VideoTracksInfo.Count == 0)
            {
                // The rebuilt order follows theList. Every non-null track not marked Deleted gets
                // an entry.
                for (int i = 0; i < theList.Count; ++i)
                {
                    if (theList[i] != null && !theList[i].Deleted)
                    {
                        VidTrackInfo trackInfo = new VidTrackInfo();
                        trackInfo.TrackID = theList[i].VideoTrackID;
                        VideoTracksInfo.Add(trackInfo);
                    }
                }
            }
        }

        //------------------------------
        // serialize
        //------------------------------
        public void GetObjectData(
                        SerializationInfo info,
                        StreamingContext ctxt
                        )
        {
            // theList is saved with its deleted tracks, so undo can still revive them after a
            // reload.
            info.AddValue("theList", theList);
            info.AddValue("VideoTracksInfo", VideoTracksInfo);
        }



        //--------------------------
        // IEnumerable interface
        //--------------------------
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public VideoTracksEnum GetEnumerator()
        {
            return new VideoTracksEnum(theList, VideoTracksInfo);
        }


        //---------------------
        // access individual ZuVideoTracks by VideoTrackInfo list index
        //---------------------
        internal ZuVideoTrack this[int index]
        {
            get
            {
                // Index is a display position. Yields null when the track there is marked Deleted.
                return GetTrack(VideoTracksInfo[index].TrackID);
            }
        }

        //--------------------
        // gets a track by it's ID
        //--------------------
        internal ZuVideoTrack GetTrack(Guid trackID)
        {
            // Deleted tracks stay in theList but are hidden here behind a null result.
            ZuVideoTrack track = theList.Find(o => o.VideoTrackID == trackID);
            if (track != null && !track.Deleted)
                return track;
            else
                return null;
        }

        //---------------------
        // access index for track ID
        //---------------------
        internal int GetTrackIndx(Guid trackID)
        {
            // Returns -1 when the ID is not in the display list.
            return VideoTracksInfo.FindIndex(o => o.TrackID == trackID);
        }

        //----------------------
        // add a VidoeTrack to the list
        //----------------------
        internal ZuVideoTrack  CreateNewVideoTrack()
        {
            ZuVideoTrack newTrack;
            newTrack = new ZuVideoTrack();

            // theList only stores the track. Its display position comes from the info entry.
            theList.Add(newTrack);
 
            VidTrackInfo newTrackInfo = new VidTrackInfo();
            newTrackInfo.TrackID = newTrack.VideoTrackID;
            // Appended, so the new track is last in display order.
            VideoTracksInfo.Add(newTrackInfo);

            return newTrack;
        }

        internal ZuVideoTrack CreateNewVideoTrackAbove()
        {
            ZuVideoTrack newTrack;
            newTrack = new ZuVideoTrack();

            theList.Add(newTrack);

            VidTrackInfo newTrackInfo = new VidTrackInfo();
            newTrackInfo.TrackID = newTrack.VideoTrackID;
            // Inserted at 0, so the new track is first and every other display index goes up by
            // one.
            VideoTracksInfo.Insert(0, newTrackInfo);

            return newTrack;

        }

        //-------------------------------
        // delete track at the given index
        //-------------------------------
        internal void RemoveAt(int indx)
        {
            // The track is only flagged Deleted and stays in theList, so an undo whose info list
            // still names it can clear the flag.
            if (indx < VideoTracksInfo.Count)
            {
                // get the track
                ZuVideoTrack track = GetTrack(VideoTracksInfo[indx].TrackID);

                // mark it as removed
                track.Deleted = true;

                // remove from list
                VideoTracksInfo.RemoveAt(indx);
            }
        }

        //-------------------------------
        // Get the number of videotracks
        //-------------------------------
        internal int Count
        {
            get
            {
                // Counts live tracks only. theList may be longer.
                return VideoTracksInfo.Count;
            }
        }


        //----------------------
        // get the last frame index in any of the frame lists
        //----------------------
        internal int LastNonEmptyFrameIndx
        {
            get
            {
                // Starts at 0, so an empty list or tracks with no frames give 0.
                int maxIndx = 0;

                foreach (ZuVideoTrack videoTrack in this)
                {
                    if (!videoTrack.Deleted)
                        maxIndx = Math.Max(maxIndx, videoTrack.LastNonEmptyFrameIndx);
                }
                return maxIndx;
            }
        }

        // ==============================================
        // methods for saving and restoring clip assignments for undo & redo
        // ==============================================

        //----------------------------
        // save the current frame indeces for each track
        //----------------------------
        public void SaveClipsForUndo()
        {
            // Only tracks in the display list that are not marked Deleted save state.
            foreach (ZuVideoTrack track in this)
            {
                if (!track.Deleted)
                    track.SaveClipsForUndo();
            }
        }

        public void SaveFrameListsForUndo()
        {
            foreach (ZuVideoTrack track in this)
            {
                if (!track.Deleted)
                    track.SaveFrameListForUndo();
            }
        }


        //--------------------
        // restore the frame indeces
        //--------------------
        public bool UndoFrameLists()
        {
            bool stateCanChange = false;
            foreach (ZuVideoTrack track in this)
            {
                if (!track.Deleted)
                {
                    bool res = track.UndoFrameListState();
                    // The track call runs before the flag is tested, so every live track steps
                    // even after one has returned true.
                    stateCanChange = (stateCanChange) ? (true) : (res);
                }
            }

            return stateCanChange;
        }

        public bool RedoFrameLists()
        {
            bool stateCanChange = false;
            foreach (ZuVideoTrack track in this)
            {
                if (!track.Deleted)
                {
                    bool res = track.RedoFrameListState();
                    stateCanChange = (stateCanChange) ? (true) : (res);
                }
            }

            return stateCanChange;
        }


        //==================================================
        // MoveVideoTrack
        // Move a videotrack from one listindex to another 
        //==================================================
        public void MoveVideoTrack(int startIndx, int destIndx, bool below)
        {
            // -1 means the drop left the track where it was.
            if (destIndx == -1)
                // the index of the screen track we're moving is unchanged
                return;

            // destIndx is a gap position counted before removal. With startIndx 1 and destIndx 4
            // it becomes 3, and after removal the track lands just before the one that was at 4. A
            // destIndx of 2 becomes 1, a drop right below itself, so nothing moves.
            if (destIndx > startIndx) --destIndx;
            if (destIndx == startIndx) return;

            // Targets at or past Count, and negative targets, are ignored.
            if (destIndx < VideoTracksInfo.Count)
            {

                // move track info
                if (destIndx >= 0)
                {
                    VidTrackInfo destIndxInfo = VideoTracksInfo[destIndx];
                    VidTrackInfo sourceTrackInfo = VideoTracksInfo[startIndx]; 

                    // Removal comes first, which is why destIndx was already shifted down above.
                    VideoTracksInfo.RemoveAt(startIndx);
                    VideoTracksInfo.Insert(destIndx, sourceTrackInfo);
                }
            }
        }

        //===============================
        // Undo & Redo
        //===============================

        //--------------------------------
        // save the current state of the video track list for undo
        //--------------------------------
        internal void SaveVideoTrackListForUndo()
        {
            // get a clone of the prj videoTracks
            List<VidTrackInfo> tmpVideoTrackList = Utilities.Clone(VideoTracksInfo);

            // put it at the front of the undo states
            UndoVideoTrackLists.Insert(0, tmpVideoTrackList);
        }

        //---------------------------------
        // set the current state of the video track list
        // to the undo frame list
        //---------------------------------
        internal bool UndoVideoTrackState()
        {
            // Returns false and changes nothing when there is nothing to undo.
            if (UndoVideoTrackLists.Count > 0)
            {
                // save the redo states
                if (RedoVideoTrackLists.Count >= 10)
                {
                    List<VidTrackInfo> litter = new List<VidTrackInfo>();
                    litter = (List<VidTrackInfo>)RedoVideoTrackLists[9];
                    // Drops the oldest redo state, so redo holds at most 10 after the push below.
                    RedoVideoTrackLists.RemoveAt(9);
                }

                // The live list is cloned, so the redo entry does not share the list that later
                // edits change.
                List<VidTrackInfo> tmpTrackList = Utilities.Clone(VideoTracksInfo);
                RedoVideoTrackLists.Insert(0, tmpTrackList);

                // put the undo frame list in place
                VideoTracksInfo = (List<VidTrackInfo>)UndoVideoTrackLists[0];

                //------------------------------------
                // mark the videoTracks not in the info list as deleted
                //------------------------------------
                for (int i = 0; i < theList.Count; ++i)
                {
                    // Deleted is rebuilt from the restored info list. Tracks it names are revived
                    // and all others are hidden, which undoes both adds and deletes.
                    bool found = false;
                    foreach (VidTrackInfo info in VideoTracksInfo)
                    {
                        if (info.TrackID == theList[i].VideoTrackID)
                        {
                            found = true;
                            theList[i].Deleted = false;
                        }
                    }

                    if (!found)
                        theList[i].Deleted = true;
                }


                // discard the undo frame list
                UndoVideoTrackLists.RemoveAt(0);
 
                // The restored list object is now the live VideoTracksInfo and is off the undo
                // stack, so nothing else shares it.
                return true;
            }
            else
            {
                return false;
            }
        }


        //---------------------------------
        // set the current state of the video track list
        // to the redo frame list
        //---------------------------------
        internal bool RedoVideoTrackState()
        {

            // Returns false and changes nothing when there is nothing to redo.
            if (RedoVideoTrackLists.Count > 0)
            {
                // save the undo states
                if (UndoVideoTrackLists.Count >= 10)
                {
                    List<VidTrackInfo> litter = new List<VidTrackInfo>();
                    litter = (List<VidTrackInfo>)UndoVideoTrackLists[9];
                    // Drops the oldest undo state, so undo holds at most 10 after the push below.
                    UndoVideoTrackLists.RemoveAt(9);
                }

                // Cloned for the same reason as in UndoVideoTrackState.
                List<VidTrackInfo> tmpTrackList = Utilities.Clone(VideoTracksInfo);
                UndoVideoTrackLists.Insert(0, tmpTrackList);

                // put the redo frame list in place
                VideoTracksInfo = (List<VidTrackInfo>)RedoVideoTrackLists[0];


                //------------------------------------
                // mark the videoTracks not in the info list as deleted
                //------------------------------------
                for (int i = 0; i < theList.Count; ++i)
                {
                    // Same rebuild of Deleted as in UndoVideoTrackState, using the redo list.
                    bool found = false;
                    foreach (VidTrackInfo info in VideoTracksInfo)
                    {
                        if (info.TrackID == theList[i].VideoTrackID)
                        {
                            found = true;
                            theList[i].Deleted = false;
                        }
                    }

                    if (!found)
                        theList[i].Deleted = true;
                }

                // discard the redo frame list
                RedoVideoTrackLists.RemoveAt(0);

                return true;
            }
            else
            {
                return false;
            }
        }

    }
}
