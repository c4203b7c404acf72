using System.Collections.Generic;

namespace ZuiOSLib
{
    /// <summary>A video track's two layers in the film view: its captured images and, one above, its drawings.</summary>
    public class VideoTrackLayer
    {
        public ZuDisplayLayer CapturedImageLayer;
        public ZuDisplayLayer DrawingLayer;

        /// <summary>The track's place in the view's stack, that of its captured-image layer.</summary>
        public int ZIndex
        {
            get { return CapturedImageLayer != null ? CapturedImageLayer.ZPosition : DrawingLayer != null ? DrawingLayer.ZPosition - 1 : 0; }
        }
    }

    /// <summary>The film view's layers, a set for each video track, and the one the user works on.</summary>
    public class ZuFilmViewHelper
    {
        public List<VideoTrackLayer> videoTrackLayers = new List<VideoTrackLayer>();

        /// <summary>
        /// The active track's layer for the image being edited, its other layer when it has only
        /// that one; null when the track has no layer.
        /// </summary>
        public ZuDisplayLayer CurrentDisplayLayer
        {
            get
            {
                if (!PrideNixProject.Exists)
                    return null;
                int i = PrideNixProject.theProject.ActiveVideoTrackIndex;
                if (i < 0 || i >= videoTrackLayers.Count)
                    return null;
                VideoTrackLayer layers = videoTrackLayers[i];
                bool drawing = PrideNixProject.theProject.CurrentImageEditMode == PrideNixProject.ImageType.DrawingImage;
                if (drawing && layers.DrawingLayer != null)
                    return layers.DrawingLayer;
                return layers.CapturedImageLayer != null ? layers.CapturedImageLayer : layers.DrawingLayer;
            }
        }
    }
}
