using System.Drawing;
using System.IO;

namespace ZuiOSLib
{
    /// <summary>What the chroma and drawing tabs read of a frame.</summary>
    public partial class AnimationFrame
    {
        /// <summary>The chroma slider is being dragged over this frame's small preview.</summary>
        public bool InFastChromaMode
        {
            get { return theChromaEngine != null && theChromaEngine.InFastPreviewMode; }
        }

        /// <summary>An apply-to-whole-clip is working on this frame.</summary>
        public bool LockedImageAccess
        {
            get { return PrideNixProject.theProject != null && PrideNixProject.theProject.IsFrameLocked(this); }
        }

        /// <summary>The captured image as it was before keying, scaled to the width; null without one.</summary>
        public global::ZuGraphics.ZuImage GetBackupImageAtSize(int width)
        {
            string path = PrideNixProject.theProject.GetBackupChromaImagePathFromFrame(this);
            if (!File.Exists(path))
                path = FullCapturedImagePath;
            if (!HasCapturedImage || !File.Exists(path) || width <= 0)
                return null;
            using (Image img = IxbeRix.ZuGraphics.LoadImage(path))
                return new Bitmap(img, width, System.Math.Max(1, img.Height * width / img.Width));
        }

        /// <summary>The drawing layer's bitmap while the frame is being drawn on, else null.</summary>
        public global::ZuGraphics.ZuImage ActiveDrawingImage
        {
            get { return inDrawingMode && theDrawingLayer != null && theDrawingLayer.Image != null ? new global::ZuGraphics.ZuImage(theDrawingLayer.Image) : null; }
        }

        /// <summary>The open drawing layer of the same frame in a frame list that undo or redo replaces goes on here.</summary>
        internal void TakeOpenDrawingLayer(AnimationFrame from)
        {
            theDrawingLayer = from.theDrawingLayer;
            theDrawingLayer.ParentFrame = this;
            inDrawingMode = hasDrawingLayer = true;
        }
    }

    public partial class ChromaEngine
    {
        internal bool InFastPreviewMode { get { return inFastPreviewMode; } }
    }

    public partial class ZuLiveImage
    {
        /// <summary>A key for the live image, the colour as picked.</summary>
        internal void AddKey(Color col)
        {
            lock (LiveLocker)
                chromaKeys.Add(new IxbeRix.ChromaKey { KeyColour = col });
        }
    }
}
