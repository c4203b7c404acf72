using System;

// Smallest forms of members from other steps' areas (project settings, playback settings) that
// Step 9's capture and playback read. The steps that own them replace this file.
namespace ZuiOSLib
{
    public enum PlayAction { PlayAll, PlayPreview }

    /// <summary>What the main play button plays: the whole film, or its last PreviewFrames frames.</summary>
    [Serializable]
    public class PlayButtonAction
    {
        public PlayAction PlackbackAction { get; set; }
        public int PreviewFrames { get; set; }
    }

    public partial class InterfaceSettings
    {
        /// <summary>Where the live image shows: after the capture track's last frame, over its frames too, or not at all.</summary>
        public enum DisplayLiveVideoMode { AtEnd, OverTrack, Off }

        public DisplayLiveVideoMode LiveVideoMode { get; set; }
        public bool LiveVideoEnabled { get { return LiveVideoMode != DisplayLiveVideoMode.Off; } }
        public PlayButtonAction GreenPlackBackButtonAction { get; set; } = new PlayButtonAction();
        public bool LoopPlayback { get; set; }
        public int PauseBeforeLoopSeconds { get; set; }
    }

    public partial class PrideNixProject
    {
        public InterfaceSettings TheInterfaceSettings { get { return theInterfaceSettings; } }
    }
}
