/*
 * A list of video clips that serializes itself as a count plus one entry per index, and looks up
 * clips by frame, ID and selection. Removal closes the gap in the timeline by moving the start or
 * end frame of a neighbouring clip. Bounded undo and redo stacks hold whole copies of the
 * collection, and Undo and Redo swap the live contents for the newest copy. Methods that depend on
 * neighbouring clips call Sort first so that list order is used as timeline order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;


namespace ZuiOSLib
{
    [Serializable()]
    public class ZuClipCollection : List<ZuVideoClip>, ISerializable
    {
        /// <summary>
        /// Returns the project's setting directly through the static PrideNixProject.theProject.
        /// </summary>
        public static bool ShowHiddenFrames
        {
            get
            {
                return PrideNixProject.theProject.ShowHiddenFrames;
            }
        }

        /// <summary>
        /// Static, so the limit is shared by every collection. It caps both the undo stack and the
        /// redo stack.
        /// </summary>
        public static int maxUndos = 10;
        /// <summary>
        /// Index 0 holds the most recent snapshot, and older entries beyond maxUndos are dropped.
        /// </summary>
        ArrayList UndoCollections = new ArrayList();
        ArrayList RedoCollections = new ArrayList();
        public ZuClipCollection()
        {
        }

        // this is needed for deserializing.
        // Deserializing now uses a custom serialization so that the static values in the
        // animation frame are kept intact when deserializing a clip collection
        public ZuClipCollection(SerializationInfo info, StreamingContext ctxt)
        {
            // Reads the count written by GetObjectData and then the keys "0", "1" and so on. A
            // clip that fails to deserialize is skipped, so the collection can end up with fewer
            // clips than NumberOfClips.
            int nClips = (int)info.GetValue("NumberOfClips", typeof(int));
            for (int nClip = 0; nClip < nClips; nClip++)
            {
                try
                {
                    ZuVideoClip theClip = (ZuVideoClip)info.GetValue(nClip.ToString(), typeof(ZuVideoClip)); 
                    this.Add(theClip);
                }
                catch(Exception e)
                {
                    
                }
            }
        }

        //Implement this method to serialize data. The method is called 
        //on serialization.
        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            // Only the clips are written, under the keys "NumberOfClips" and the index strings.
            // The undo and redo stacks are not part of the serialized data.
            info.AddValue("NumberOfClips", this.Count);
            int nClip = 0;
            foreach (ZuVideoClip theClip in this)
            {
                info.AddValue(nClip.ToString(), theClip);
                nClip++;
            }
        }

        /// <summary>
        /// Chooses the frame's position when hidden frames are shown and its index otherwise. The
        /// first clip whose inclusive range StartFrame..EndFrame contains that number wins. With
        /// clips 0–9 and 10–19, the value 10 returns the second clip's ID. Guid.Empty means no clip
        /// matched.
        /// </summary>
        public Guid ClipIDFromFrame(AnimationFrame frame, bool ShowingHidden)
        {
            int nIndex;
            if (ShowingHidden)
            {
                nIndex = frame.GetPosition();
            }
            else
            {
                nIndex = frame.GetIndex();
            }

            foreach (ZuVideoClip theClip in this)
            {
                if (nIndex >= theClip.StartFrame && nIndex <= theClip.EndFrame)
                {
                    return theClip.ClipID;
                }
            }

            return Guid.Empty;
        }


        /// <summary>
        /// Counts every selected clip, visible or hidden.
        /// </summary>
        public int NumberSelected
        {
            get
            {
                int nNumSelected =0;
                foreach (ZuVideoClip theClip in this)
                {
                    if (theClip.Selected == true)
                        nNumSelected++;

                }
                return nNumSelected;
            }
        }

        // this tell if the currently selected clips are all consecutive
        public bool MultiSelectedConsecutively
        {
            // After sorting, hidden clips are ignored. The result is false as soon as a visible
            // selected clip follows a visible unselected clip that came after the first selection.
            // For visible clips S,U,S the result is false. For S, a hidden U, then S it is true. A
            // single selection returns false because more than one is required.
            get
            {
                Sort();
                int nNumSelected = 0;
                bool bFirstSelected= false;
                bool bUnSelectedAfterSelected = false;
                foreach (ZuVideoClip theClip in this)
                {
                    if (theClip.Selected == true && theClip.Visible)
                    {
                        if (bUnSelectedAfterSelected == true)
                        {
                            return false;
                        }
                        nNumSelected++;
                        bFirstSelected = true;
                    }

                    if (bFirstSelected && theClip.Selected == false && theClip.Visible)
                    {
                        bUnSelectedAfterSelected = true;
                    }
                    
                }
                return (nNumSelected> 1);

            }
        }

         /// <summary>
         /// Hides List.Remove and moves a neighbour's boundary so the timeline has no gap. With
         /// clips 0–9, 10–19 and 20–29: removing the middle clip sets the third clip's start to 10,
         /// removing the first sets the second clip's start to 0, and removing the last sets the
         /// second clip's end to 29. The only remaining clip is never removed.
         /// </summary>
         public void Remove(ZuVideoClip obj)
        {
            ZuVideoClip theClipToRemove = obj;
            Sort(); // make sure the clips are sorted in order of time it the timeline
            int nIndex = this.IndexOf(theClipToRemove);
            if (nIndex > -1)
            {
                // possibly first frame
                if (nIndex == 0)
                {
                    // if the count is 1 then cannot delete the only frame
                    if (this.Count == 1)
                    {
                        return;
                    }
                    // otherwise set the next frame start frame to 0
                    else
                    {
                        this[nIndex+1].startFrame = 0;
                    }
                 }
                else if(nIndex < this.Count-1)
                {

                    // start frame of next clip is now end frame of previous clip+1
                    this[nIndex + 1].startFrame = this[nIndex - 1].EndFrame + 1; 
                }
                else
                {
                    // only clip left in video track
                    this[nIndex - 1].EndFrame = theClipToRemove.EndFrame;
                } 
            }
            // Also runs when the clip was not found, and then List.Remove simply returns false.
            base.Remove(obj);
        } 

        /// <summary>
        /// Linear search by ID. Returns null when no clip has that ID.
        /// </summary>
        public ZuVideoClip GetClipFromID(Guid ID)
        {
            foreach (ZuVideoClip clip in this)
            {
                if (clip.ClipID == ID)
                {
                    return clip;
                }
            }
            return null;
        }

        /// <summary>
        /// The new clip is appended at the end without sorting, so its position is set by the next
        /// Sort call.
        /// </summary>
        public ZuVideoClip CreateNewClip(Guid VideoTrackID)
        {
            ZuVideoClip newClip = new ZuVideoClip(VideoTrackID);
            this.Add(newClip);
            return newClip;
        }

        /// <summary>
        /// Both collection arguments are ignored. A fresh random Guid is returned every time.
        /// </summary>
        static internal Guid GetUnqiueClipID(ZuClipCollection clips1, ZuClipCollection clips2)
        {
            return Guid.NewGuid();
        }

        public void SaveStateForUndo()
        {
            // The snapshot is a separate copy made by Utilities.Clone, so later edits to the live
            // clips do not change it. Saving a new undo state does not clear the redo stack.
            ZuClipCollection currentCollection = Utilities.Clone<ZuClipCollection>(this);

            UndoCollections.Insert(0, currentCollection);
            if (UndoCollections.Count > maxUndos)
            {
                // Trims from the old end. With maxUndos 10 and 11 entries, it removes 1 entry
                // starting at index 10.
                UndoCollections.RemoveRange(maxUndos, UndoCollections.Count - maxUndos);
            }
        }

        public void SaveStateForRedo()
        {
            ZuClipCollection currentCollection = Utilities.Clone<ZuClipCollection>(this); 

            RedoCollections.Insert(0, currentCollection); 
            if (RedoCollections.Count > maxUndos)
            {
                RedoCollections.RemoveRange(maxUndos, RedoCollections.Count - maxUndos);
            }
        }


        public bool Undo()
        {
            if (UndoCollections.Count > 0)
            {
                // The current state goes onto the redo stack before it is replaced, so Redo can
                // return to it.
                SaveStateForRedo(); 
                ZuClipCollection UndoableCollection = (ZuClipCollection)UndoCollections[0];
                this.Clear();

                foreach (ZuVideoClip clip in UndoableCollection)
                {
                    // The snapshot's clip objects become the live clips themselves. Its entry is
                    // then removed, so it is not shared with the stack.
                    this.Add(clip); 
                }
                 
                UndoCollections.RemoveAt(0);
                return true;
            }
            return false; 
        }

        public bool Redo()
        {
            if (RedoCollections.Count > 0)
            {
                // save so undo still works
                SaveStateForUndo();

                // replace all clips with the redo
                ZuClipCollection RedoableCollection = (ZuClipCollection)RedoCollections[0];
                this.Clear();
                foreach (ZuVideoClip clip in RedoableCollection)
                {
                    this.Add(clip);
                }


                // remove from the redo
                RedoCollections.RemoveAt(0);
                return true;
            }
            return false;
 
        }

        /// <summary>
        /// Sorts, then walks backwards past hidden clips. Returns null when the clip is first or
        /// when no earlier clip is visible.
        /// </summary>
        public ZuVideoClip GetPreviousVisibleClip(ZuVideoClip Clip)
        {
            Sort();
            return FindPreviousVisibleClip(Clip);
        }

        public ZuVideoClip GetPreviousVisibleClip(Guid ClipID)
        {
            Sort();
            ZuVideoClip Clip = GetClipFromID(ClipID);
            return FindPreviousVisibleClip(Clip);
            
        }
        /// <summary>
        /// Recurses on each hidden predecessor until a visible clip is found or index 0 is reached.
        /// </summary>
        ZuVideoClip FindPreviousVisibleClip(ZuVideoClip curClip)
        { 
            int nIndex = this.IndexOf(curClip);
            if (nIndex > 0)
            {
                ZuVideoClip previousClip = this[nIndex - 1]; 
                if (previousClip.Visible)
                {
                    return previousClip;
                }
                else
                {
                    return FindPreviousVisibleClip(previousClip);
                }
            }
            return null;
        }


        public ZuVideoClip GetNextVisibleClip(ZuVideoClip Clip)
        {
            Sort();
            return FindNextVisibleClip(Clip);
        }

        public ZuVideoClip GetNextVisibleClip(Guid ClipID)
        {
            Sort();
            ZuVideoClip Clip = GetClipFromID(ClipID);
            return FindNextVisibleClip(Clip);

        }

        /// <summary>
        /// Recurses forward past hidden clips. Returns null when the last clip is reached without
        /// finding a visible one.
        /// </summary>
        ZuVideoClip FindNextVisibleClip(ZuVideoClip curClip)
        {
            int nIndex = this.IndexOf(curClip);
            if (nIndex < this.Count-1 )
            {
                ZuVideoClip nextClip = this[nIndex + 1];
                if (nextClip.Visible)
                {
                    return nextClip;
                }
                else
                {
                    return FindNextVisibleClip(this[nIndex + 1]);
                }
            }
            return null;
        }
    }

     
}
