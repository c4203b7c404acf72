using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace ZuiOSLib
{
    /// <summary>
    /// The program lists, plays and drags the project's sounds as ZuSound objects, one per entry, made
    /// from the entry's file in the project's sounds folder when first needed. Only the entries are
    /// saved; code that needs the entries walks the list as an ArrayList.
    /// </summary>
    public partial class ZuProjectSoundsList
    {
        private Dictionary<string, ZuSound> sounds = new Dictionary<string, ZuSound>();

        public new IEnumerator GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
                yield return SoundAt(i);
        }

        internal ZuSound SoundAt(int indx)
        {
            string file = Path.Combine(PrideNixProject.theProject.SoundsPath, ActiveFileName(indx));
            ZuSound snd;
            if (!sounds.TryGetValue(file, out snd))
            {
                snd = new ZuSound(file);
                sounds[file] = snd;
            }
            return snd;
        }

        /// <summary>-1 when no entry has the sound's file.</summary>
        internal int IndexOfSound(ZuSound snd)
        {
            for (int i = 0; i < Count; i++)
                if (Path.GetFileName(ActiveFileName(i)) == Path.GetFileName(snd.Filename))
                    return i;
            return -1;
        }

        /// <summary>Drops the entry and stops and releases its sound.</summary>
        internal void RemoveSoundAt(int indx)
        {
            string file = Path.Combine(PrideNixProject.theProject.SoundsPath, ActiveFileName(indx));
            ZuSound snd;
            if (sounds.TryGetValue(file, out snd))
            {
                snd.Dispose();
                sounds.Remove(file);
            }
            RemoveAt(indx);
        }
    }
}
