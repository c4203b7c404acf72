/*
 * Checks UMImageProcessor's pixel operations against GDI+ results and hand-worked values. Load
 * turns a copy of a bitmap upside down (Rotate180FlipX is a vertical flip), locks it and passes
 * its pixels to SetBuffer. Pixel reads the frame's raw bytes back, taking rows as stored bottom
 * first and packed at width × bytes per pixel with no padding, in blue-green-red(-alpha) order.
 * Each test loads a tiny bitmap, applies an operation, and compares pixels with the same operation
 * done by RotateFlip or with worked numbers.
 */
using System.Drawing;
using System.Drawing.Imaging;
using UMFrameActions;
using Xunit;

namespace Tests.UMFrameActions
{
    public class UMImageProcessorTests
    {
        /// <summary>Loads a picture as 009 does: turned upside down, locked, handed to SetBuffer.</summary>
        internal static UMImageProcessor Load(Bitmap picture)
        {
            // Works on a clone so the caller's picture stays upright for the comparisons.
            using (Bitmap b = (Bitmap)picture.Clone())
            {
                b.RotateFlip(RotateFlipType.Rotate180FlipX);
                BitmapData data = b.LockBits(new Rectangle(0, 0, b.Width, b.Height), ImageLockMode.ReadOnly, b.PixelFormat);
                UMImageProcessor frame = new UMImageProcessor();
                frame.SetBuffer(data.Scan0, b.Width, b.Height, Image.GetPixelFormatSize(b.PixelFormat));
                b.UnlockBits(data);
                return frame;
            }
        }

        /// <summary>Pixel (x, y) of the picture as seen, the frame's rows being stored bottom row first.</summary>
        static unsafe Color Pixel(UMImageProcessor frame, int x, int y)
        {
            int bpp = frame.GetDepth() / 8;
            // Row height − 1 − y undoes the upside-down storage: with a height of 2, y = 0 reads
            // stored row 1.
            byte* p = (byte*)frame.m_pAnimationFrame->m_pixels + ((frame.GetHeight() - 1 - y) * frame.GetWidth() + x) * bpp;
            // A 24-bit frame has no alpha byte, so it reads as opaque 255.
            return Color.FromArgb(bpp == 4 ? p[3] : 255, p[2], p[1], p[0]);
        }

        static void AssertPicture(Bitmap expected, UMImageProcessor frame)
        {
            Assert.Equal(expected.Size, new Size(frame.GetWidth(), frame.GetHeight()));
            for (int y = 0; y < expected.Height; y++)
                for (int x = 0; x < expected.Width; x++)
                    Assert.Equal(expected.GetPixel(x, y).ToArgb(), Pixel(frame, x, y).ToArgb());
        }

        [Fact]
        public void BitmapLoadedThroughSetBufferFlipsAndRotatesLikeGdiPlus()
        {
            // Three pixels wide, so the locked 24 bit rows carry padding.
            Bitmap picture = new Bitmap(3, 2, PixelFormat.Format24bppRgb);
            for (int y = 0; y < 2; y++)
                for (int x = 0; x < 3; x++)
                    picture.SetPixel(x, y, Color.FromArgb(10 + 80 * x, 30 + 120 * y, 250 - 40 * x - 100 * y));
            UMImageProcessor frame = Load(picture);
            Assert.Equal(24, frame.GetDepth());
            AssertPicture(picture, frame);

            // Each step is compared cumulatively: Rotate(true) matches Rotate90FlipNone, and
            // Rotate(false) matches Rotate270FlipNone.
            frame.Rotate(true);
            picture.RotateFlip(RotateFlipType.Rotate90FlipNone);
            AssertPicture(picture, frame);
            frame.FlipHorizontal();
            picture.RotateFlip(RotateFlipType.RotateNoneFlipX);
            AssertPicture(picture, frame);
            frame.FlipVertically();
            picture.RotateFlip(RotateFlipType.RotateNoneFlipY);
            AssertPicture(picture, frame);
            frame.Rotate(false);
            picture.RotateFlip(RotateFlipType.Rotate270FlipNone);
            AssertPicture(picture, frame);
        }

        [Fact]
        public void ResizeSamplesBilinearly()
        {
            Color[] quarters = { Color.Red, Color.Lime, Color.Blue, Color.White };
            Bitmap picture = new Bitmap(4, 4, PixelFormat.Format24bppRgb);
            for (int y = 0; y < 4; y++)
                for (int x = 0; x < 4; x++)
                    picture.SetPixel(x, y, quarters[y / 2 * 2 + x / 2]);
            UMImageProcessor frame = Load(picture);
            // Halving lands each output pixel on one uniform quarter, so the colours come through
            // exactly.
            frame.Resize(2, 2);
            Assert.Equal(2, frame.GetHeight());
            for (int i = 0; i < 4; i++)
                Assert.Equal(quarters[i].ToArgb(), Pixel(frame, i % 2, i / 2).ToArgb());

            Bitmap row = new Bitmap(2, 1, PixelFormat.Format24bppRgb);
            row.SetPixel(0, 0, Color.Black);
            row.SetPixel(1, 0, Color.White);
            frame = Load(row);
            frame.Resize(4, 1);
            // Stretching black to white over four pixels: the ends stay exact and the middle
            // pixels read 255 × 0.25 ≈ 64 and 255 × 0.75 ≈ 191.
            int[] expected = { 0, 64, 191, 255 };
            for (int x = 0; x < 4; x++)
                Assert.Equal(Color.FromArgb(expected[x], expected[x], expected[x]).ToArgb(), Pixel(frame, x, 0).ToArgb());
        }

        [Fact]
        public void AlphaIsAddedScaledAndRemoved()
        {
            Bitmap picture = new Bitmap(2, 1, PixelFormat.Format32bppArgb);
            picture.SetPixel(0, 0, Color.FromArgb(200, 10, 20, 30));
            picture.SetPixel(1, 0, Color.FromArgb(51, 40, 50, 60));
            UMImageProcessor frame = Load(picture);
            Assert.True(frame.HasAlpha());
            AssertPicture(picture, frame);

            // 128 scales alpha by 128/256: 200 becomes 100, and 51 becomes 25 (25.5 rounded down).
            frame.AdjustAlphaLayer(128);
            Assert.Equal(Color.FromArgb(100, 10, 20, 30), Pixel(frame, 0, 0));
            Assert.Equal(Color.FromArgb(25, 40, 50, 60), Pixel(frame, 1, 0));

            frame.RemoveAlphaLayer();
            Assert.False(frame.HasAlpha());
            Assert.Equal(Color.FromArgb(255, 40, 50, 60), Pixel(frame, 1, 0));

            // Every alpha is set to 77 and the depth returns to 32, while the colour channels keep
            // their values.
            frame.AddAlphaLayer(77);
            Assert.Equal(32, frame.GetDepth());
            Assert.Equal(Color.FromArgb(77, 10, 20, 30), Pixel(frame, 0, 0));

            frame.ClearData();
            Assert.Equal(0, frame.GetWidth());
            Assert.False(frame.HasAlpha());
        }
    }
}
