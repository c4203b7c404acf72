/*
 * Walks the info list in order and looks up each entry's track by ID in the track list, so
 * enumeration follows the info list's order and length rather than the track list's.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace ZuiOSLib
{
    //=======================================================================
    // Custom enumerator for List<VidTrackInfo>
    //=======================================================================
    public class VideoTracksEnum : IEnumerator
    {
        public List<ZuVideoTrack> _videoTracks;
        public List<VidTrackInfo> _videoTracksInfo;
        // Enumerators are positioned before the first element
        // until the first MoveNext() call.
        int position = -1;

        public VideoTracksEnum(List<ZuVideoTrack> videoTracks, List<VidTrackInfo> videoTracksInfo)
        {
            // Both lists are stored by reference, so changes made to them during enumeration show
            // up in later steps.
            _videoTracks = videoTracks;
            _videoTracksInfo = videoTracksInfo;
        }

        public bool MoveNext()
        {
            position++;
            // With three info entries, MoveNext returns true for positions 0, 1 and 2, then false
            // at 3.
            return (position < _videoTracksInfo.Count);
        }

        public void Reset()
        { position = -1; }

        object IEnumerator.Current
        {
            get
            {
                return Current;
            }
        }

        public ZuVideoTrack Current
        {
            get
            {
                try
                {
                    // This is a linear search by ID, and it yields null when no track carries the
                    // entry's ID.
                    return _videoTracks.Find(o => o.VideoTrackID == _videoTracksInfo[position].TrackID);
                }
                catch (IndexOutOfRangeException)
                {
                    throw new InvalidOperationException();
                }
            }
        }
    }
}
