/*
 * An ArrayList of titles that serializes itself as a count plus one entry per index, the same
 * format the clip collection uses. Add is overridden so that each addition asks the current
 * project to recompute its frame rectangles. Insertion and removal can move other titles along the
 * timeline by the affected title's duration. Undo and redo keep bounded stacks of copies of the
 * whole collection and swap the live contents for the newest copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Collections;
using System.Drawing;

namespace ZuiOSLib
{
     [Serializable()]
    public class ZuTitleCollection : ArrayList, ISerializable
    {
        /// <summary>
        /// Static and separate from the clip collection's limit. It caps both of this class's
        /// stacks.
        /// </summary>
        public static int maxUndos = 10; 
        ArrayList UndoCollections = new ArrayList();
        ArrayList RedoCollections = new ArrayList();
         
        public ZuTitleCollection()
        {
        }

        // this is needed for deserializing.
        // Deserializing now uses a custom serialization so that the static values in the 
        // animation frame are kept intact when deserializing a title collection
        public ZuTitleCollection(SerializationInfo info, StreamingContext ctxt)
        {
            // There is no per-entry exception handling here, so a title that fails to deserialize
            // stops the whole constructor.
            int nTitles = (int)info.GetValue("NumberOfTitles", typeof(int));
            for (int nTitle = 0; nTitle < nTitles; nTitle++)
            {
                ZuTitle theTitle = (ZuTitle)info.GetValue(nTitle.ToString(), typeof(ZuTitle));
                this.Add(theTitle);
            }
        }

        //Implement this method to serialize data. The method is called 
        //on serialization.
        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("NumberOfTitles", this.Count);
            int nTitle = 0;
            foreach (ZuTitle theTitle in this)
            {
                info.AddValue(nTitle.ToString(), theTitle);
                nTitle++;
            }
        }

       
        /// <summary>
        /// Runs UpdateFrameRectangles once per call whenever a project exists. Undo, Redo,
        /// InsertAtFrame and GetTitlesAtFrame all add titles one at a time, so they trigger it once
        /// per title.
        /// </summary>
        public override int Add(object value)
        {
            int nRet = base.Add(value);

            if (PrideNixProject.theProject!=null)
            {
                PrideNixProject.theProject.UpdateFrameRectangles();
            }
            return nRet;
        }


        /// <summary>
        /// Shifts every existing title that starts at or after nIndx by the new title's duration,
        /// then adds and sorts. Inserting a 20 frame title at 50 moves a title at 50 to 70 and
        /// leaves one at 30 unchanged. The shift runs before Add, so the new title is not moved.
        /// </summary>
        public void InsertAtFrame(int nIndx, ZuTitle NewtTitle)
        {
            NewtTitle.startFrame = nIndx;
            foreach (ZuTitle title in this)
            {
                if (title.StartFrame >= nIndx)
                {
                    title.startFrame = title.StartFrame + NewtTitle.Duration;
                }
            }
            this.Add(NewtTitle);
            // ArrayList.Sort uses the titles' own IComparable implementation.
            this.Sort();
        }

        public override void Remove(object obj)
        {
            base.Remove(obj); 
        }

        public void RemoveAndDispose(ZuTitle title)
        {
            RemoveAndDispose(title, false);
        }

        /// <summary>
        /// A null title is ignored. With moveOtherTitles, each title that starts at or after the
        /// removed title's EndFrame is pulled back by its Duration. For a removed title with
        /// EndFrame 69 and Duration 20, a title starting at 70 moves to 50. The title is disposed
        /// before it is removed from the list.
        /// </summary>
        public void RemoveAndDispose(ZuTitle title, bool moveOtherTitles)
        {
            if (title == null)
            {
                return;
            }
            
            if (moveOtherTitles)
            {
                foreach (ZuTitle curTitle in this)
                {
                    if (curTitle.startFrame >= title.EndFrame)
                    {
                        curTitle.startFrame = curTitle.StartFrame- title.Duration;
                    }
                }
            }

            title.Dispose();
            this.Remove(title); 
            
        }

        public override void RemoveRange(int index, int count)
        {
            base.RemoveRange(index, count);
        }

        public override void RemoveAt(int index)
        { 
            base.RemoveAt(index);
        }

        public override void Clear()
        {
            base.Clear();
        }


        /// <summary>
        /// Builds the result through Add, so the project update also runs for each match. Returns
        /// null rather than an empty collection when no title shows at the frame.
        /// </summary>
        public ZuTitleCollection GetTitlesAtFrame(int Frame)
        {
            ZuTitleCollection titles = new ZuTitleCollection();
            foreach (ZuTitle curTitle in this)
            {
                if (curTitle.IsTitleShowingAtFrame(Frame))
                {
                    titles.Add(curTitle);
                }
            }
            if (titles.Count > 0)
            {
                return titles;
            }
            return null;
 
        }

        /// <summary>
        /// Returns the largest EndFrame, or 0 when the list is empty.
        /// </summary>
        public int GetLastFrameOfLastTitle()
        {
            int LastFrame = 0;
            foreach (ZuTitle curTitle in this)
            {
                if (curTitle.EndFrame > LastFrame)
                {
                    LastFrame = curTitle.EndFrame;
                }
            }
            return LastFrame;

        }

        public void SaveStateForUndo()
        {
            // The snapshot is a separate copy made by Utilities.Clone. It goes to the front of the
            // stack, and entries beyond maxUndos are cut from the old end.
            ZuTitleCollection currentCollection = Utilities.Clone<ZuTitleCollection>(this);

            UndoCollections.Insert(0, currentCollection);
            if (UndoCollections.Count > maxUndos)
            {
                UndoCollections.RemoveRange(maxUndos, UndoCollections.Count - maxUndos);
            }
        }

        public void SaveStateForRedo()
        {
            ZuTitleCollection currentCollection = Utilities.Clone<ZuTitleCollection>(this); 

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
                // The current state is saved for redo first. The snapshot's titles then become the
                // live items.
                this.SaveStateForRedo(); 
                ZuTitleCollection UndoableCollection = (ZuTitleCollection)UndoCollections[0];
                this.Clear();

                foreach (ZuTitle title in UndoableCollection)
                {
                    this.Add(title);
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

                // replace all titles with the redo
                ZuTitleCollection RedoableCollection = (ZuTitleCollection)RedoCollections[0];
                this.Clear();
                foreach (ZuTitle title in RedoableCollection)
                {
                    this.Add(title);
                }


                // remove from the redo
                RedoCollections.RemoveAt(0);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Disposes every title and then empties the list. Unlike RemoveAndDispose, it moves no
        /// titles.
        /// </summary>
        public void Dispose()
        {
            foreach (ZuTitle title in this)
            {
                title.Dispose();
            }
            this.Clear();
        }

        public void UpdateAllTextLines()
        {
            foreach (ZuTitle title in this)
            {
                title.UpdateAllTextLines();
            }
        }
        public void SetScaleForAll(Size FrameSize)
        {
            foreach (ZuTitle title in this)
            {
                // Only the frame width is passed on to each title.
                title.SetScale(FrameSize.Width);  
            }
        }

        /// <summary>
        /// Returns the first title whose start and end frames equal the clip's. The match only
        /// applies when the clip's CapturedImagesAutoGen is true; otherwise the result is null.
        /// </summary>
        public ZuTitle GetClipTitle(ZuVideoClip theClip)
        {
            foreach (ZuTitle title in this)
            {
                if (theClip.StartFrame == title.StartFrame && theClip.EndFrame == title.EndFrame
                    && theClip.CapturedImagesAutoGen)
                    return title;
            }
            return null;
        }
    }
}
