/*
 * Keeps a list of SndInfo entries, each pairing an original and an active file name, and
 * serializes it by hand. GetObjectData writes the count under "NumberOfSounds" and then each entry
 * keyed by its index as a string. The deserializing constructor reads those same keys back in
 * order. Add refuses an entry when either of its names is already in the list.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;

namespace ZuiOSLib
{
    [Serializable()]
    public partial class ZuProjectSoundsList : ArrayList, ISerializable
    {
        public ZuProjectSoundsList()
        {

        }

        public ZuProjectSoundsList(SerializationInfo info, StreamingContext ctxt)
        {
            // The count must be read first because it bounds the keys to fetch. For example, 3
            // means the keys "0", "1" and "2".
            int noOfSounds = (int)info.GetValue("NumberOfSounds", typeof(int));
            for (int i = 0; i < noOfSounds; i++)
            {
                SndInfo temp = (SndInfo)info.GetValue(i.ToString(), typeof(SndInfo));
                this.Add(temp);
            }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("NumberOfSounds", this.Count);
            int c = 0;
            // Enumeration follows index order, so key c matches the entry's position and the list
            // rebuilds in the same order.
            foreach (SndInfo snd in (ArrayList)this)
            {
                info.AddValue(c.ToString(), snd);
                c++;
            }
        }

        public int Add(string OrginalFileName, string ActiveFileName)
        {
            SndInfo snd = new SndInfo();
            snd.OrignalFileName = OrginalFileName;
            snd.ActiveFilename = ActiveFileName;

            foreach (SndInfo snInfo in (ArrayList)this)
            {
                // A match on either name is enough, so ("a", "x") is rejected when ("a", "y") is
                // already in the list.
                if (snInfo.ActiveFilename == snd.ActiveFilename || snInfo.OrignalFileName == snd.OrignalFileName)
                    return 0; //No duplicates.
            }
            // base.Add returns the new index. Note that 0 is returned both for a rejected
            // duplicate and for a first entry stored at index 0.
            return base.Add(snd);
        }

        public string OrignalFilename(int indx)
        {
            // A bad index throws ArgumentOutOfRangeException, and an element that is not a SndInfo
            // throws InvalidCastException.
            return ((SndInfo)this[indx]).OrignalFileName;
        }

        public void SetOrignalFilename(int indx, string value)
        {
            SndInfo temp = (SndInfo)this[indx];
            temp.OrignalFileName = value;
            this[indx] = temp;
        }

        public void SetActiveFilename(int indx, string value)
        {
            SndInfo temp = (SndInfo)this[indx];
            temp.ActiveFilename = value;
            this[indx] = temp;
        }

        public string ActiveFileName(int indx)
        {
            return ((SndInfo)this[indx]).ActiveFilename;
        }

        /// <summary>
        /// This function searches for specified filename, given that filename is in
        /// project.
        /// </summary>
        /// <param name="filenameonly"></param>
        /// <returns>If filename not found return null otherwise fullpath to filename.</returns>
        public string ActiveFileName(string filenameonly)
        {
            foreach (SndInfo snd in (ArrayList)this)
            {
                // Both the stored name and filenameonly are lowered. A match needs a name without
                // a directory.
                if (filenameonly != null && System.IO.Path.GetFileName(snd.ActiveFilename).ToLower() == filenameonly.ToLower())
                    return snd.ActiveFilename;
            }
            // Reached when the list is empty, when filenameonly is null, or when no stored name
            // matches.
            return null;
        }
    }
}
