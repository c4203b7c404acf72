using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace IxbeRix
{
	/// <summary>
	/// 3x3 convolution filters applied in place to a bitmap, built on ConvMatrix.
	/// </summary>
	public static class BitmapFilter
	{
		/// <summary>
		/// Blurs the colour channels; alpha is left as it is. A higher weight keeps more of the
		/// centre pixel, so the blur gets weaker.
		/// </summary>
		public static bool GaussianBlur (Bitmap b, int nWeight)
		{
			return GaussianBlur (b, nWeight, false);
		}

		/// <summary>
		/// With alphaOnly set only the alpha channel is blurred, which softens keyed edges
		/// without moving colour.
		/// </summary>
		public static bool GaussianBlur (Bitmap b, int nWeight, bool alphaOnly)
		{
			ConvMatrix m = new ConvMatrix ();
			m.SetAll (1);
			m.Pixel = nWeight;
			m.TopMid = m.MidLeft = m.MidRight = m.BottomMid = 2;
			m.Factor = nWeight + 12;
			return alphaOnly ? Conv3x3 (b, m, 3, 3) : Conv3x3 (b, m, 0, 2);
		}

		/// <summary>
		/// Convolves the byte channels firstCh..lastCh of the 32bpp BGRA data; edge pixels reuse
		/// their nearest neighbours. Returns false for a zero Factor.
		/// </summary>
		static bool Conv3x3 (Bitmap b, ConvMatrix m, int firstCh, int lastCh)
		{
			if (m.Factor == 0)
				return false;
			int[] k = { m.TopLeft, m.TopMid, m.TopRight, m.MidLeft, m.Pixel, m.MidRight, m.BottomLeft, m.BottomMid, m.BottomRight };
			BitmapData data = b.LockBits (new Rectangle (0, 0, b.Width, b.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			int stride = data.Stride, w = b.Width, h = b.Height;
			byte[] src = new byte[stride * h];
			Marshal.Copy (data.Scan0, src, 0, src.Length);
			byte[] dst = (byte[]) src.Clone ();
			for (int y = 0; y < h; y++) {
				for (int x = 0; x < w; x++) {
					for (int c = firstCh; c <= lastCh; c++) {
						int sum = 0;
						for (int j = 0; j < 9; j++) {
							int sx = Math.Min (Math.Max (x + j % 3 - 1, 0), w - 1);
							int sy = Math.Min (Math.Max (y + j / 3 - 1, 0), h - 1);
							sum += k [j] * src [sy * stride + sx * 4 + c];
						}
						dst [y * stride + x * 4 + c] = (byte) Math.Min (Math.Max (sum / m.Factor + m.Offset, 0), 255);
					}
				}
			}
			Marshal.Copy (dst, 0, data.Scan0, dst.Length);
			b.UnlockBits (data);
			return true;
		}
	}
}
