/*
 * Checks one frame's image caches and track settings in a one-frame red project. The captured full
 * image is reused across reads, the preview is built at the project's preview size, and the frame
 * has no drawing image. Overwriting the captured file with blue makes the next read load the new
 * pixels and leaves the old image invalid. Clearing memory caches does the same. Transparency and
 * crop set on the track and clip then appear in the frame collection's per-track arrays.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Tests.Core;
using Xunit;
using ZuGraphics;
using ZuiOSLib;

namespace Tests.Camera
{
	/// <summary>What the film view reads of the frames at the play cursor, as its SetVideoTrackImages reads it.</summary>
	[Collection("Core")]
	public class FilmViewFrameTests
	{
		[Fact]
		public void FrameImagesAreKeptUntilTheirFileChangesAndTracksGiveFadeAndCrop()
		{
			PrideNixProject p = CoreSetup.NewProject();
			ZuVideoClip clip = p.CreateNewClip(0);
			p.AddNewFrame(CoreSetup.Solid(Color.Red), clip.ClipID, p.ActiveVideoTrackID, true);
			p.RebuildAllFrameIndexesAndClips();
			AnimationFrameCollection fc = p.GetFramesAtIndex(0);
			AnimationFrame f = fc[0];

			ZuImage full = f.CachedCapFullImage;
			Assert.Same(full, f.CachedCapFullImage);
			Assert.Equal(Color.Red.ToArgb(), ((Bitmap)full).GetPixel(5, 5).ToArgb());
			Bitmap preview = f.CachedPreviewImage;
			Assert.Equal(p.PreviewFrameSize, preview.Size);
			Assert.Equal(Color.Red.ToArgb(), preview.GetPixel(5, 5).ToArgb());
			Assert.False(f.HasDrawingImage);
			Assert.Null(f.CachedDrawingFullImage);

			using (Bitmap blue = CoreSetup.Solid(Color.Blue)) blue.Save(f.FullCapturedImagePath, ImageFormat.Png);
			// The write time is moved a minute ahead so it surely differs from the time seen when
			// the red image was cached.
			File.SetLastWriteTimeUtc(f.FullCapturedImagePath, DateTime.UtcNow.AddMinutes(1));
			Assert.Equal(Color.Blue.ToArgb(), ((Bitmap)f.CachedCapFullImage).GetPixel(5, 5).ToArgb());
			Assert.False(full.isValid);
			// The memory warning frees it; the next draw loads it again.
			full = f.CachedCapFullImage;
			p.ClearMemoryCaches();
			Assert.False(full.isValid);
			Assert.Equal(Color.Blue.ToArgb(), ((Bitmap)f.CachedCapFullImage).GetPixel(5, 5).ToArgb());

			p.SetVideoTrackTransparency(p.ActiveVideoTrackID, 0.5f);
			p.SetActiveClipCrops(new System.Drawing.RectangleF(0.25f, 0, 0.5f, 1));
			Assert.Equal(0.5f, fc.FrameTransparency[0]);
			Assert.Equal(0.25, fc.cropRect[0].X);
			Assert.Equal(0.5, fc.cropRect[0].Width);
		}
	}
}
