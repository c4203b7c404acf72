using System;
using System.Drawing;
using System.IO;
using System.Linq;
using ZuImage = global::ZuGraphics.ZuImage;

namespace ZuiOSLib
{
    /// <summary>
    /// The images the film view shows of a frame, kept until the files behind them change: the
    /// full captured image, the full drawing, and the small composite shown while playing.
    /// </summary>
    public partial class AnimationFrame
    {
        sealed class FilmViewCache
        {
            public string Stamp;
            public ZuImage Image;
        }

        FilmViewCache capCache, drawingCache, previewCache;

        static string StampOf(params string[] paths)
        {
            return string.Join("|", paths.Select(p => p + "@" + (File.Exists(p) ? File.GetLastWriteTimeUtc(p).Ticks : 0)));
        }

        /// <summary>The cached image for this stamp, else a new one from make (null when nothing is there).</summary>
        ZuImage FromCache(ref FilmViewCache cache, string stamp, Func<Image> make)
        {
            lock (DrawFrameLocker)
            {
                if (cache == null || cache.Stamp != stamp)
                {
                    if (cache != null && cache.Image != null)
                        cache.Image.Dispose();
                    cache = new FilmViewCache { Stamp = stamp, Image = make() };
                }
                return cache.Image;
            }
        }

        /// <summary>Frees the film view's images; they load again when next shown.</summary>
        internal void ClearFilmViewCaches()
        {
            lock (DrawFrameLocker)
            {
                foreach (FilmViewCache cache in new[] { capCache, drawingCache, previewCache })
                    if (cache != null && cache.Image != null)
                        cache.Image.Dispose();
                capCache = drawingCache = previewCache = null;
            }
        }

        static Image Load(string path)
        {
            return File.Exists(path) ? IxbeRix.ZuGraphics.LoadImage(path) : null;
        }

        public bool HasDrawingImage
        {
            get { return hasDrawingLayer; }
        }

        public ZuImage CachedCapFullImage
        {
            get { return HasCapturedImage ? FromCache(ref capCache, StampOf(FullCapturedImagePath), () => Load(FullCapturedImagePath)) : null; }
        }

        /// <summary>The drawing as it is being drawn while the frame is in drawing mode, else as saved.</summary>
        public ZuImage CachedDrawingFullImage
        {
            get
            {
                if (InDrawingMode && theDrawingLayer.ValidImage)
                    return FromCache(ref drawingCache, "drawing@" + DateTime.UtcNow.Ticks, () =>
                    {
                        Size sz = DrawingLayer.FullImageSize(PrideNixProject.theProject.CaptureFrameSize);
                        var bmp = new Bitmap(sz.Width, sz.Height);
                        using (Graphics g = Graphics.FromImage(bmp))
                            theDrawingLayer.DrawTheImage(g, new Rectangle(Point.Empty, sz), new Rectangle(Point.Empty, sz), PrideNixProject.theProject.ImageResizeMode);
                        return bmp;
                    });
                return hasDrawingLayer ? FromCache(ref drawingCache, StampOf(FullOverlayImagePath), () => Load(FullOverlayImagePath)) : null;
            }
        }

        /// <summary>The captured and drawn preview images drawn together at the preview size.</summary>
        public ZuImage CachedPreviewImage
        {
            get
            {
                if (IsEmpty)
                    return null;
                return FromCache(ref previewCache, StampOf(PreviewCaptureImagePath, PreviewOverlayImagePath), () =>
                {
                    Size sz = PrideNixProject.theProject.PreviewFrameSize;
                    var bmp = new Bitmap(sz.Width, sz.Height);
                    using (Graphics g = Graphics.FromImage(bmp))
                        DrawFrameBitmap(g, new Rectangle(Point.Empty, sz), new Rectangle(Point.Empty, sz), FrameImageType.Preview, 1.0F);
                    return bmp;
                });
            }
        }

        /// <summary>The frame belongs to a clip made from a video file.</summary>
        public bool IsFromVideoSource
        {
            get
            {
                ZuVideoClip clip = PrideNixProject.theProject.ClipOfFrame(this);
                return clip != null && clip.VideoSourceFile != null;
            }
        }

        /// <summary>
        /// Set where a frame's picture is read from its video when asked for instead of from a file;
        /// the import here writes every frame of a video to a file, so it sets none.
        /// </summary>
        public Func<ZuImage> LoadImageFromVideoSource { get; set; }
    }

    /// <summary>How the film view shows each track's frame: faded, placed and cropped as its clip says.</summary>
    public partial class AnimationFrameCollection
    {
        ZuVideoClip[] Clips
        {
            get { return Enumerable.Range(0, Count).Select(i => PrideNixProject.theProject.ClipOfFrame(this[i])).ToArray(); }
        }

        /// <summary>The track's transparency times the frame's own, per track.</summary>
        public float[] FrameTransparency
        {
            get
            {
                PrideNixProject p = PrideNixProject.theProject;
                return Enumerable.Range(0, Count).Select(i => p.GetVideoTrackTransparency(this[i].VideoTrackID) * p.GetFrameTransparencyValue(this[i])).ToArray();
            }
        }

        /// <summary>The clip's move, scale and turn at each track's frame, in a 1280x720 frame; null for none.</summary>
        public global::ZuGraphics.ZuMatrixData[] FrameTransform
        {
            get { return Clips.Select((c, i) => c == null ? null : c.TransformAt(this[i].Index - c.StartFrame)).ToArray(); }
        }

        /// <summary>The part of each track's picture shown, as fractions of the frame.</summary>
        public global::ZuGraphics.RectangleF[] cropRect
        {
            get { return Clips.Select(c => c == null ? new global::ZuGraphics.RectangleF(0, 0, 1, 1) : (global::ZuGraphics.RectangleF)c.Crops).ToArray(); }
        }
    }

    public partial class PrideNixProject
    {
        internal ZuVideoClip ClipOfFrame(AnimationFrame frame)
        {
            ZuVideoTrack track = frame == null ? null : VideoTracks.GetTrack(frame.VideoTrackID);
            return track == null ? null : track.ClipFromFrame(frame);
        }
    }

    /// <summary>The film view's mapping from the view to the image, kept for the selection tools.</summary>
    public static class ZuSelectionController
    {
        public static global::ZuGraphics.ZuMatrix CurrentImageDisplayTransforms { get; set; }
    }
}
