using System;
using System.Drawing;

namespace ZuiOSLib
{
    /// <summary>
    /// What an undo step saved; several may be combined in one step.
    /// </summary>
    [Flags]
    public enum UndoActionType
    {
        None = 0,
        EditFrames = 1,
        EditSounds = 2,
        EditTitles = 4,
        EditClips = 8,
        Drawing = 16,
        DrawingMultiEdit = 32,
        DrawingLayerCopy = 64,
        VideoTracks = 128,
        CapturedImage = 256,
        CapturedImageMultiEdit = 512,
        Selection = 1024
    }

    /// <summary>
    /// The timeline drag that is under way.
    /// </summary>
    public enum TimelineMouseMoveAction
    {
        None,
        VideoFadeInChanging,
        VideoFadeOutChanging
    }

    public enum TimelineTrackType
    {
        Titles,
        Video,
        Audio
    }

    /// <summary>
    /// Where a timeline point falls: the frame under it and which track.
    /// </summary>
    public struct TimelineCursorInfo
    {
        public int FrameIndx;
        public int TrackIndx;
        public TimelineTrackType TrackType;
    }

    /// <summary>
    /// A fade being dragged onto the timeline: the copies that would fade in and fade out if it
    /// were dropped here.
    /// </summary>
    public class FadeDrag
    {
        public TimeLineObject FadeInObject;
        public TimeLineObject FadeOutObject;
    }

    /// <summary>
    /// How a title or blank clip background is filled. Color and Gradient_* are the names the
    /// title editor uses for the same modes.
    /// </summary>
    public enum ColorFillMode
    {
        Solid,
        LinearGradient,
        RadialGradient,
        Image,
        Color = Solid,
        Gradient_linear = LinearGradient,
        Gradient_radial = RadialGradient
    }

    /// <summary>
    /// The background a blank clip's frames are generated from.
    /// </summary>
    [Serializable]
    public partial class AutoGenerateInformation
    {
        public enum ImageLocation { Embedded, UserSelect }

        public ColorFillMode BackgroundFillMode = ColorFillMode.Solid;
        public Color BackgroundSolidColor = Color.Black;
        public Color BackgroundFirstColor = Color.Black;
        public Color BackgroundSecondColor = Color.White;
        public ImageLocation BackgroundImageLocation = ImageLocation.Embedded;
        public string EmbeddImgName;
        public string UserImagePath;
    }

    /// <summary>
    /// One audio track row of the timeline; sounds point at it.
    /// </summary>
    [Serializable]
    internal class ZuSoundTrack
    {
        public int SoundTrackID;
        public bool Muted;
        public int Height = 30;

        public ZuSoundTrack(int id)
        {
            SoundTrackID = id;
        }
    }

    /// <summary>
    /// A sound file of the project: the name it was imported from and the file now used.
    /// </summary>
    [Serializable]
    public struct SndInfo
    {
        public string OrignalFileName;
        public string ActiveFilename;
    }
}
