using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows.Forms;
using System.Collections;

namespace ZuiOSLib
{
    [Serializable()]
    internal class ZuSoundTrackList : ISerializable, IEnumerable, IEnumerator
    {
        List<ZuSoundTrack> theList = new List<ZuSoundTrack>();

        public ZuSoundTrackList()
        {
        }

        internal ZuSoundTrack this[int index]
        {
            get { return theList[index]; }
            set { theList[index] = value; }
        }

        /// <summary>
        /// Returns the default value when no track has this ID, and the first match if several do.
        /// </summary>
        internal ZuSoundTrack GetTrack(int trackID)
        {
            return theList.Find(o => o.SoundTrackID == trackID);
        }

        /// <summary>
        /// Returns -1 when no track has this ID.
        /// </summary>
        internal int GetTrackIndx(int trackID)
        {
            return theList.FindIndex(o => o.SoundTrackID == trackID);
        }

        internal int Count
        {
            get { return theList.Count; }
        }


        public ZuSoundTrack GetTrackAtIndx(int indx)
        {
            // Grows the list so indx is valid, and each new track gets its own position as its ID.
            // With Count 2 and indx 4, tracks 2, 3 and 4 are added.
            if (theList.Count <= indx)
            {
                //must add one. create a new one and add it to the list
                for (int i = theList.Count; i < indx + 1; i++)
                {
                    theList.Add(new ZuSoundTrack(i));
                }
            }
            return theList[indx];
        }


        public IEnumerator GetEnumerator()
        {
            return (IEnumerator)theList.GetEnumerator();
        }  //exist for Foreach


        bool IEnumerator.MoveNext()
        {
            return (bool)theList.GetEnumerator().MoveNext();
        }

         void IEnumerator.Reset()
        {
            ((IEnumerator)theList.GetEnumerator()).Reset();
        }

        object IEnumerator.Current
        {
            get{return theList.GetEnumerator().Current;}
        }

        #region ISerializable Members

        private ZuSoundTrackList(SerializationInfo info, StreamingContext ctxt)
        {
            // The key must match the one written in GetObjectData.
            theList = (List<ZuSoundTrack>)info.GetValue("theList", typeof(List<ZuSoundTrack>));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("theList", theList);
        }

        #endregion


        //----------------------------------------------------------------------------------------
        // Method: MoveSoundTrack
        //======================
        /// <param name="startIndx">
        /// Start index. The index of the sound track to move. if the start and dest
        /// index are both within the list of sound tracks.
        /// </param>
        /// <param name="destIndx">
        /// Destination index. The sound track being dragged over. if -1, there is
        /// no where to move the track to.
        /// </param>
        /// <param name="below">
        /// Below. If were are dragging below the SoundTrackControl, then below is true,
        /// else false.
        /// </param>
        //====================================================================================== 
        public void MoveSoundTrack(int startIndx, int destIndx, bool below)
        {
            if (destIndx == -1) { return; } //no where to move the track to
            if (destIndx == startIndx) { return; }//no need to move the track

            // Out-of-range indices leave the list unchanged.
            if ((destIndx < theList.Count) && (destIndx >= 0) &&
                (startIndx < theList.Count) && (startIndx >= 0))
            {
                ZuSoundTrack dest = theList[destIndx];
                ZuSoundTrack start = theList[startIndx];

                // Removing start shifts every later track up by one, so dest is looked up again by
                // ID. With start 1 and dest 3, dest moves to index 2, and a drop below it inserts
                // at 3.
                theList.RemoveAt(startIndx);

                //get the new destIndex since the previous list might have changed
                destIndx = this.GetTrackIndx(dest.SoundTrackID);
                if (destIndx == -1) { return; }  //not found

                if (below)
                {
                    // Below inserts after dest. Otherwise start takes dest's slot and dest moves
                    // down one.
                    destIndx++;//move below by 1
                }

                theList.Insert(destIndx, start);
            }

        } 
    }
}
