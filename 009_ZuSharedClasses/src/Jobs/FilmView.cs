using System;
using System.Drawing;
using System.Linq;
using ZuImage = ZuGraphics.ZuImage;

namespace ZuiOSLib
{
	/// <summary>What the main window's film view (002's ZuFilmView) reads of the project to show the frames at the play cursor.</summary>
	public partial class PrideNixProject
	{
		/// <summary>
		/// Clips drawn from a video source at the film view's size would be redrawn at the new size.
		/// Every clip of this core holds its frames as images (see UserConvertCurrentDervivedClipToFrames),
		/// so there is none to redraw.
		/// </summary>
		public void UpdateDerivedVideoClipSizes(ZuGraphics.Size filmViewSize)
		{
		}

		/// <summary>An open-file dialog pattern of the image extensions: "*.jpg;*.jpeg;...".</summary>
		public static string ImageExtensionFilter
		{
			get { return string.Join(";", ImageExtensions.Select(e => "*." + e)); }
		}

		/// <summary>
		/// The output frame at an index (frames null: the project's frames there) drawn into ctx,
		/// with every title on it but leaveOut: the title editor draws the title it edits itself.
		/// </summary>
		public void DrawCompositeFrame(ZuGraphics.ZuGraphicsContext ctx, Size size, int frameIndex, AnimationFrameCollection frames, ZuTitle leaveOut, bool includeFades = false)
		{
			frames = frames ?? GetFramesAtIndex(frameIndex);
			Bitmap image;
			CreateCompositeFrame(frames, size, out image, false, includeFades);
			using (Graphics g = Graphics.FromImage(image))
			{
				ZuTitleCollection titles = Titles.GetTitlesAtFrame(frameIndex);
				if (titles != null)
					foreach (ZuTitle title in titles)
						if (title != leaveOut)
							title.CreateTitlesImage(g, size, frameIndex - title.StartFrame);
			}
			ctx.DrawImage(image, new ZuGraphics.RectangleF(0, 0, size.Width, size.Height));
			image.Dispose();
		}
	}

	/// <summary>The images of a frame as the film view shows them, read from the frame's files when asked.</summary>
	public partial class AnimationFrame
	{
		/// <summary>The frame as its preview shows it (captured image and drawing) at the project's preview size; null when it has neither.</summary>
		public ZuImage CachedPreviewImage
		{
			get
			{
				if (!HasCapturedImage && !HasDrawingLayer)
					return null;
				Size size = PrideNixProject.theProject.PreviewFrameSize;
				Bitmap image = new Bitmap(size.Width, size.Height);
				using (Graphics g = Graphics.FromImage(image))
					DrawFrameBitmap(g, new Rectangle(Point.Empty, size), new Rectangle(Point.Empty, size), FrameImageType.Preview, 1);
				return image;
			}
		}

		/// <summary>The captured image at full size; null without one.</summary>
		public ZuImage CachedCapFullImage
		{
			get { return GetCapturedImage(); }
		}

		public bool HasDrawingImage
		{
			get { return HasDrawingLayer; }
		}

		/// <summary>The drawing at full size: the layer being drawn on, else its saved image; null without one.</summary>
		public ZuImage CachedDrawingFullImage
		{
			get
			{
				ZuImage active = ActiveDrawingImage;
				if (active != null || !System.IO.File.Exists(FullOverlayImagePath))
					return active;
				return IxbeRix.ZuGraphics.LoadImage(FullOverlayImagePath);
			}
		}

		/// <summary>Reads the frame's image from a video source. This core's frames hold their images, so it is null.</summary>
		public Func<ZuImage> LoadImageFromVideoSource
		{
			get { return null; }
		}

		public bool IsFromVideoSource
		{
			get { return LoadImageFromVideoSource != null; }
		}
	}

	/// <summary>How each track's frame at the play cursor is shown, by track index as the frames are held.</summary>
	public partial class AnimationFrameCollection
	{
		/// <summary>Opacity 0 to 1: the track's times the frame's (as the output frames are drawn).</summary>
		public double[] FrameTransparency
		{
			get { return Enumerable.Range(0, Count).Select(i => this[i] == null ? 1.0 : PrideNixProject.theProject.GetVideoTrackTransparency(i) * PrideNixProject.theProject.GetFrameTransparencyValue(this[i])).ToArray(); }
		}

		/// <summary>The frame's clip transform there (key frames blended); null where the frame has no clip.</summary>
		public ZuGraphics.ZuMatrixData[] FrameTransform
		{
			get { return Enumerable.Range(0, Count).Select(i => { ZuVideoClip c = ClipOf(i); return c == null ? null : c.TransformAt(this[i].Index - c.StartFrame); }).ToArray(); }
		}

		/// <summary>The clip's crop as fractions of the frame; empty (no crop) where it keeps the whole frame.</summary>
		public ZuGraphics.RectangleF[] cropRect
		{
			get
			{
				return Enumerable.Range(0, Count).Select(i =>
				{
					ZuVideoClip c = ClipOf(i);
					return c == null || c.Crops == new RectangleF(0, 0, 1, 1) ? default(ZuGraphics.RectangleF) : (ZuGraphics.RectangleF)c.Crops;
				}).ToArray();
			}
		}

		ZuVideoClip ClipOf(int i)
		{
			return this[i] == null ? null : PrideNixProject.theProject.ClipFromFrame(this[i]);
		}
	}

	/// <summary>The selection tools' link to the film view: how the image under the selection is shown there.</summary>
	public static class ZuSelectionController
	{
		/// <summary>View points to image points for the layer last pressed on.</summary>
		public static ZuGraphics.ZuMatrix CurrentImageDisplayTransforms;
	}
}
