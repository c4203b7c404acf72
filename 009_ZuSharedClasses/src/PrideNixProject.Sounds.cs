using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace ZuiOSLib
{
    /// <summary>
    /// The project's sound library (import, record, remove) and placing its sounds on the timeline.
    /// </summary>
    public partial class PrideNixProject
    {
        /// <summary>The sound files the import lists and converts: lower case, without the dot.</summary>
        public static readonly List<string> AudioExtension = new List<string> { "wav", "mp3", "wma", "m4a", "aac", "aif", "aiff", "ogg", "flac" };

        public static string AudioExtensionFilterFull
        {
            get
            {
                string all = "*." + string.Join(";*.", AudioExtension);
                return "Audio files (" + all + ")|" + all + "|All files (*.*)|*.*";
            }
        }

        public delegate void OpenImportAudioDialogDelegate(bool autoAddToTimeline);
        /// <summary>Set by the program; opens its import-audio dialog.</summary>
        public OpenImportAudioDialogDelegate OpenImportAudioDialog;

        // The library sound being dragged over the timeline and where it would land.
        private ZuSound draggedProjectSound;
        private int draggedSoundFrame;
        private int draggedSoundTrack;

        /// <summary>
        /// Converts the file into the sounds folder and adds it to the project's sounds, returning the
        /// library sound. A file already imported is not converted again: its sound is returned.
        /// </summary>
        public ZuSound AddNewProjectSound(ZuSoundConverter converter, int progressStep)
        {
            for (int i = 0; i < ProjectSounds.Count; i++)
                if (ProjectSounds.OrignalFilename(i) == converter.SourceFilename)
                    return ProjectSounds.SoundAt(i);

            converter.Convert(progressStep);
            // kept by name only, so the project folder can move
            ProjectSounds.Add(converter.SourceFilename, Path.GetFileName(converter.DestinationFilename));
            return ProjectSounds.SoundAt(ProjectSounds.Count - 1);
        }

        /// <summary>Places a copy of the library sound on the timeline.</summary>
        public ZuSound AddSoundToTimeline(ZuSound projectSound, int startFrame, int soundTrackIndx)
        {
            ZuSound snd = AddActiveSound(projectSound);
            UpdateSoundPosition(snd, startFrame, soundTrackIndx);
            return snd;
        }

        /// <summary>Removes the sound from the library and every copy of it from the timeline.</summary>
        public void RemoveProjectSound(ZuSound projectSound)
        {
            int indx = ProjectSounds.IndexOfSound(projectSound);
            if (indx < 0)
                return;
            ActiveSounds.Remove(projectSound.Filename);
            ProjectSounds.RemoveSoundAt(indx);
            UpdateAnimationLength();
        }

        /// <summary>The point is in timeline canvas coordinates; the sound lands where it was shown while dragged.</summary>
        public void UserDropSoundOnTimeline(ZuSound projectSound, ZuGraphics.PointF p)
        {
            draggedProjectSound = null;
            ZuSound snd = AddActiveSound(projectSound);
            UpdateSoundPosition(snd, new Point((int)p.X, (int)p.Y), int.MaxValue);
            if (RefreshTimeLine != null)
                RefreshTimeLine();
        }

        public void UserDragSoundOverTimeline(ZuSound projectSound, ZuGraphics.PointF p)
        {
            draggedProjectSound = projectSound;
            draggedSoundFrame = FrameIndxFromPixelX((int)p.X) - 1;
            draggedSoundTrack = GetSoundTrackIndxFromY((int)p.Y, int.MaxValue);
            if (RefreshTimeLine != null)
                RefreshTimeLine();
        }

        public void UserDragSoundOutOfTimeline(ZuSound projectSound, ZuGraphics.PointF p)
        {
            draggedProjectSound = null;
            if (RefreshTimeLine != null)
                RefreshTimeLine();
        }

        /// <summary>For the timeline drawing: outlines where a library sound dragged over it would land.</summary>
        private void DrawDraggedProjectSound(Graphics g, int hScroll, int vScroll)
        {
            if (draggedProjectSound != null)
                ZuSound.DrawFloatingSoundRect(g, draggedSoundFrame, draggedSoundFrame + draggedProjectSound.LengthInFrames, draggedSoundTrack, hScroll, vScroll);
        }

        /// <summary>For the timeline's menu: mutes or unmutes the sound track under the point.</summary>
        private void AddSoundTrackMenuItems(TimelinePopupMenuItemList menu, Point p)
        {
            if (p.Y < TopOfSoundTrack(0))
                return;
            int track = GetSoundTrackIndxFromY(p.Y, int.MaxValue);
            menu.AddSeparator();
            menu.Add("_Mute_Audio_Track", true, () => ToggleAudioTrackMute(track), IsAudioTrackMuted(track));
        }
    }
}
