using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
namespace IxbeRix
{
public class ZuPixelWriter
{
	/// <summary>
	/// Draws a pixel to img
	/// </summary>
	[Obsolete("this is slow")]
	public static void DrawBrush (Bitmap img, Point pos, ZuBrush brush)
	{
		// Stamping happens through a read-write lock, so the pixels written come back to img.
		BitmapData bmData = img.LockBits (new Rectangle (0, 0, img.Width, img.Height), ImageLockMode.ReadWrite, img.PixelFormat);
		DrawBrush (bmData, pos, brush);
		img.UnlockBits (bmData);
	}

	internal static void DrawBrush (Graphics g, PointF pos, ZuBrush brush)
	{
		if (brush.Mode == ZuBrush.BrushMode.Normal) {
			// This path only draws in Normal mode, centring BrushImage on pos. The other modes leave
			// g untouched.
			g.DrawImage (brush.BrushImage, pos.X - brush.BrushImage.Width / 2, pos.Y - brush.BrushImage.Height / 2);
		}
	}

	internal static unsafe void DrawBrush (BitmapData bitmapData, PointF pos, ZuBrush brush)
	{
		BitmapData brushBMData = null; 
		if (brush.Mode == ZuBrush.BrushMode.Magic) {
			brushBMData = brush.LoadMagicSourceBitmapData ();
		}

		switch (brush.Shape) {
			// Draw a circle
			case ZuBrush.BrushShape.Circle:
				// The circle covers the radius grown by Fuzziness, and BrushShapeArray is walked
				// in row-major order over this 2*cirRad by 2*cirRad square. The array must
				// therefore hold at least (2*cirRad)^2 entries laid out the same way.
				int cirRad = (int)(brush.BrushRadius * (1 + brush.Fuzziness));
				int count2 = 0;
				for (int j = -cirRad; j < cirRad; j++) {
					for (int k = -cirRad; k < cirRad; k++) {
						int x = (int)pos.X + k;
						int y = (int)pos.Y + j;
				
						if (x >= 0 && x < bitmapData.Width && y >= 0 && y < bitmapData.Height) {
							// Four bytes per pixel are assumed here, so the locked data must be a
							// 32 bpp format.
							byte* pix = ((byte*)(void*)bitmapData.Scan0 + y * bitmapData.Stride) + x * 4;
							double fillVal = brush.BrushShapeArray [count2];
							if (brush.Mode == ZuBrush.BrushMode.Normal) {
								// Only Normal mode scales coverage by the brush colour alpha.
								// Rubber, Replacer and Magic use the raw shape value.
								fillVal *= (brush.BrushColor.A / (double)255);
							}
							
							if (brush.Mode == ZuBrush.BrushMode.Rubber) {
								fillVal = 1 - fillVal;
								// The eraser scales existing alpha by one minus coverage, so full
								// coverage clears it and zero coverage leaves it as it is.
								pix [3] = (byte)Math.Round (pix [3] * fillVal, 0);
							} else if (brush.Mode == ZuBrush.BrushMode.Replacer) {
								// The replacer adds coverage to the alpha and stops at 255, which
								// makes an area opaque again without touching its colour.
								int v = (int)(pix [3] + (255 * fillVal));
								if (v > 255) {
									v = 255;
								}
								
								pix [3] = (byte)v;
							} else if (brush.Mode == ZuBrush.BrushMode.Normal) {
								Color fillColour = brush.BrushColor; // image colout
								ApplyBrush (fillColour.R, fillColour.G, fillColour.B, 255, fillVal, pix);
							} else if (brush.Mode == ZuBrush.BrushMode.Magic) {
								if (brushBMData != null) {
									if (x >= 0 && x < brushBMData.Width && y >= 0 && y < brushBMData.Height) {
										byte* magic = GetPixel (brushBMData, x, y);
										byte v1 = *(magic + 0);
										byte v2 = *(magic + 1);
										byte v3 = *(magic + 2);
										byte v4 = *(magic + 3);
										// The magic source is read as B, G, R, A and passed as R,
										// G, B, A. Its own alpha becomes the brush opacity.
										ApplyBrush (v3, v2, v1, v4, fillVal, pix);
										
									}
								}
							}
						}
						// The index advances for pixels outside the bitmap too, so the array stays
						// aligned with the square even when the brush is clipped.
						count2++;
					}
				}
				break;
			// Draw a square
			case ZuBrush.BrushShape.Square:
				// The square ignores Mode and Fuzziness and paints BrushColor at full coverage
				// with opacity 255.
				for (int k = -brush.BrushRadius; k < brush.BrushRadius; k++) {
					for (int o = -brush.BrushRadius; o < brush.BrushRadius; o++) {
						int x = (int)pos.X + o;
						int y = (int)pos.Y + k;
				
						if (x >= 0 && x < bitmapData.Width && y >= 0 && y < bitmapData.Height) {
							byte* pix = ((byte*)(void*)bitmapData.Scan0 + y * bitmapData.Stride) + x * 4;
							ApplyBrush (brush.BrushColor.R, brush.BrushColor.G, brush.BrushColor.B, 255, 1, pix);
						}
					}
				}
				break;
		}
		// Magic source data is loaded for each stamp and released here, so a line made of many
		// stamps loads it again for every stamp.
		if (brush.Mode == ZuBrush.BrushMode.Magic) {
			brush.UnloadMagicSourceData ();
		}
	}

	static unsafe void ApplyBrush (byte sr, byte sg, byte sb, byte sa, double brushVal, byte* pix)
	{
		// Zero destination alpha makes bA zero, so ffV divides by zero and becomes infinity or
		// NaN; it only lands in range through the clamp below.
		double bA = (*(pix + 3) / (double)255);
		double opacity = (sa / (double)255);
		// The fill weight is divided by the destination alpha, so a nearly transparent pixel takes
		// the brush colour almost fully. Example: opacity 1, brushVal 0.5, bA 0.25 gives 2, which
		// is clamped to 1.
		double ffV = opacity * brushVal / bA; // final fill value
		if (ffV > 1) {
			ffV = 1;
		}
		double iV = 1 - brushVal; // inverse fill value
		// Alpha mixes the 0..1 destination alpha with the 0..1 brush opacity.
		double v4 = iV * bA + opacity * brushVal;		
		int newA = (int)(255 * v4);
		if (newA > 255) {
			newA = 255;
		}
		pix [3] = (byte)newA;
			
		// Bytes are stored B, G, R, A, which is why sb is blended into pix[0] and sr into pix[2].
		int v = (int)(sb * ffV + (*(pix + 0) * (1 - ffV)));
		if (v > 255) {
			v = 255;
		}
		pix [0] = (byte)v;

		v = (int)(sg * ffV + (*(pix + 1) * (1 - ffV)));
		if (v > 255) {
			v = 255;
		}
		pix [1] = (byte)v;
		v = (int)(sr * ffV + (*(pix + 2) * (1 - ffV)));
		if (v > 255) {
			v = 255;
		}
		pix [2] = (byte)v;
	}

	internal static unsafe bool PixelCompareRGB (byte* pix, Color col)
	{
		if (*(pix + 0) == col.B &&
		    *(pix + 1) == col.G &&
		    *(pix + 2) == col.R
		   ) {
			return true;
		}
		return false;
	}

	internal static unsafe bool PixelCompareRGBA (byte* pix, Color col)
	{
		if (*(pix + 0) == col.B &&
		    *(pix + 1) == col.G &&
		    *(pix + 2) == col.R &&
		    *(pix + 3) == col.A
		   ) {
			return true;
		}
		return false;
	}

	internal static unsafe void SetPixel (BitmapData bitmapData, int x, int y, Color col)
	{
		byte* pix = GetPixel (bitmapData, x, y);
		SetPixel (pix, col);
	}

	internal static unsafe void SetPixel (byte* pix, Color col)
	{
		*(pix + 0) = col.B;
		*(pix + 1) = col.G;
		*(pix + 2) = col.R;
		*(pix + 3) = col.A;
	}

	internal static unsafe void FillPixel (byte* pix, Color fillColour, byte alpha)
	{
		double dblAlpha = alpha / (double)255;
		
		int v = (int)(fillColour.B * dblAlpha + (*(pix + 0) * (1 - dblAlpha)));
		if (v > 255) {
			v = 255;
		}
		pix [0] = (byte)v;

		v = (int)(fillColour.G * dblAlpha + (*(pix + 1) * (1 - dblAlpha)));
		if (v > 255) {
			v = 255;
		}
		pix [1] = (byte)v;
		
		v = (int)(fillColour.R * dblAlpha + (*(pix + 2) * (1 - dblAlpha)));
		if (v > 255) {
			v = 255;
		}
		pix [2] = (byte)v;
		
		v = (int)(fillColour.A * dblAlpha + (*(pix + 3) * (1 - dblAlpha)));
		if (v > 255) {
			v = 255;
		}
		pix [3] = (byte)v;
	}

	internal static unsafe byte* GetPixel (BitmapData bitmapData, int x, int y)
	{
		return (((byte*)(void*)bitmapData.Scan0 + y * bitmapData.Stride) + x * 4);
	}
	
	internal static unsafe Color GetPixel (BitmapData bitmapData, Point pos)
	{
		byte* pix = (((byte*)(void*)bitmapData.Scan0 + pos.Y * bitmapData.Stride) + pos.X * 4);
		Color col = Color.FromArgb(*(pix + 3), *(pix + 2), *(pix + 1), *(pix + 0));
		return col;
	}

	private const int MinPeakHeight = 1;

	/// <summary>
	/// Finds the auto dist.
	/// </summary>
	/// <returns>
	/// The auto dist.
	/// </returns>
	/// <param name='theImage'>
	/// The Image
	/// </param>
	/// <param name='key'>
	/// The ChromaKey to update the tolerance for.
	/// </param>
	public static unsafe int FindAutoDist (Bitmap theImage, ChromaKey key)
	{
		Bitmap theImage2;
		bool killImage = false;
		// Anything larger than 320x240 is resampled to exactly 320x240, aspect ratio ignored, to
		// keep the histogram pass cheap. The copy is disposed below.
		if (theImage.Size.Width > 320 || theImage.Size.Height > 240) {
			theImage2 = new Bitmap (theImage, 320, 240);
			killImage = true;
		} else {
			theImage2 = theImage;
		}
		BitmapData theImageBMData = theImage2.LockBits (new Rectangle (0, 0, theImage2.Width, theImage2.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
		// There is one bin per colour distance, 0..449, so GetColourDistance must return values
		// under 450.
		int[] memory = new int[450];
		int bpc = 4; // bytes per color	
		for (int y = 0; y < theImageBMData.Height; y++) {
			byte* row = (byte*)(void*)theImageBMData.Scan0 + y * theImageBMData.Stride;
			for (int i = 0; i < (theImageBMData.Width * bpc); i += 4) {                                                                                                                        
				int iRed = i + 2;
				int iGreen = i + 1;
				int iBlue = i; // the stream is BGR ordered
				int iAlpha = i + 3; // 4th byte
				if (*(row + iAlpha) == 0) {
					// we do not need transparent pixels -- if there are two surrounding colors being the same and in the key-tolerance the transparent color gets replaced - therefore this colors would be taken into account in the further steps and falsify the tolerance
					continue;
				}
				int res = key.GetColourDistance(*(row + iRed), *(row + iGreen), *(row + iBlue));
				memory [res]++;
			}
		}
		theImage2.UnlockBits (theImageBMData);
		if (killImage) {
			theImage2.Dispose ();
		}
		
		int blur = 25;
		int max = 0;
		
		// This is a 25-wide box average done in place, so each bin holds the mean of itself and
		// the 24 bins above it. The last 25 bins are left unsmoothed.
		for (int i = 0; i < memory.Length-blur; i++) {
			var queue = new List<int> (blur);
			
			for (int j = i; j < i+blur; j++) {
				queue.Add (memory [j]);
			}
			int sum = 0;
			int count = 0;

			for (count = 0; count < blur; count++) {
				sum = sum + queue [count];
			} 
			memory[i] = sum/blur; //Average the values.
			
			if (memory [i] != 0) {
				// max ends up as the highest smoothed bin that is still non-zero, which is the
				// distance span the image actually uses.
				max = i;
			}
		}
		
		int thresh = FindThresholdFromMinMax (memory);

		// Both the tolerance and Maximum are written to key as side effects, besides the return
		// value.
		key.Tolerance = thresh;
		key.Maximum = (int)max;
		return thresh;
	}

	/// <summary>
	/// Minima and maxima share this base so they can be sorted together by histogram index into one
	/// alternating list.
	/// </summary>
	private abstract class HistMaxMin : IComparable
	{
		public int Indx;
		public int Height;
		public int CompareTo (object obj)
		{
			HistMaxMin b = (HistMaxMin)obj;
			return this.Indx.CompareTo (b.Indx);
		}
	}

	private class HistMin : HistMaxMin
	{
		private int PlateauLength;
		public float rating;
		public int leftMaxHeight;
		public int rightMaxHeight;
		public int peakWidth;
		public HistMin (int indx, int plateaulen, int height)
		{
			Indx = indx;
			PlateauLength = plateaulen;
			Height = height;
		}
	}
	private class HistMax : HistMaxMin
	{
		public HistMax (int indx, int height)
		{
			Indx = indx;
			Height = height;
		}
	}
	/**
   * This algorithm is likely to work only in a well-defined environment, where all the objects including the background are of uniform color. This was written to identify Green screen pixels in chroma-key application with the protagonist in the foreground being all of uniform brightness.
   * 
   * It finds all maximums and minimums in the global histogram and identifies the peak that is nearest to the peak which has the most pixels with the same value in the global histogram. The thresholding value is then the one in the middle of the peak.
   * 
   * */
	static int FindThresholdFromMinMax (int[] data)
	{

		List<HistMax> myHistMax = new List<HistMax> ();
		List<HistMin> myHistMin = new List<HistMin> (); 
		List<HistMaxMin> myHistMaxMin = new List<HistMaxMin> ();


		// Find maximum element
		int max = 0; // peak highest value
		int maxi = 0; // peak position

		for (int i = 0; i < data.Length; i++) {
			if (data [i] > max) {
				max = data [i];
				maxi = i;
			}
		}
		// The search starts from the global peak; the first bin wins if several share the top
		// value.
		myHistMax.Add (new HistMax (maxi, data [maxi]));
		myHistMaxMin.Add (new HistMax (maxi, data [maxi]));
		int oldisave = maxi; // remember, last maxima
		int oldplat = 0;
		int newi;

		// This walks left from the peak, alternating valley and peak, until a search reaches index
		// 0.
		do {
			newi = FindNextMinima (data, oldisave, false, out  oldplat);
			if (newi != maxi && newi >= 0) {
				myHistMin.Add (new HistMin (newi, oldplat, data [newi]));
				myHistMaxMin.Add (new HistMin (newi, oldplat, data [newi]));
				oldisave = FindNextMaxmia (data, newi, false);
				if (oldisave != maxi) {
					myHistMax.Add (new HistMax (oldisave, data [oldisave]));
					myHistMaxMin.Add (new HistMax (oldisave, data [oldisave]));
				}

			}

		} while (oldisave > 0 && newi > 0);

		oldisave = maxi; // remember, last maxima
		oldplat = 0;

		// This walks right until a search reaches data.Length - 2, which is where the right-hand
		// searches stop, or until no valley is found past the peak.
		do {
			newi = FindNextMinima (data, oldisave, true, out  oldplat);
			if (newi != maxi && newi != data.Length - 2) {
				myHistMin.Add (new HistMin (newi, oldplat, data [newi]));
				myHistMaxMin.Add (new HistMin (newi, oldplat, data [newi]));
				oldisave = FindNextMaxmia (data, newi, true);
				if (oldisave != maxi && oldisave != data.Length - 2) {
					myHistMax.Add (new HistMax (oldisave, data [oldisave]));
					myHistMaxMin.Add (new HistMax (oldisave, data [oldisave]));
				}
			}
		} while (oldisave < data.Length - 2 && newi != maxi && newi != data.Length - 2);

		myHistMax.Sort (); // sort by index
		myHistMaxMin.Sort (); // sort by index

		float maxrating = 0;
		HistMin currentBestMin = null;
		List<HistMaxMin> forremoval = new List<HistMaxMin> ();
		for (int i = 0; i < myHistMaxMin.Count; i++) {

			var histMin = myHistMaxMin [i] as HistMin;
			if (histMin != null) {
				histMin.leftMaxHeight = 0;
				histMin.rightMaxHeight = 0;
				int leftindx = -1;
				int rightindx = -1;
				histMin.peakWidth = 0;
				HistMax leftHistMax = null;
				HistMax rightHistMax = null;
				if (i > 0) {
					leftHistMax = myHistMaxMin [i - 1] as HistMax;
					if (leftHistMax != null) {
						histMin.leftMaxHeight = leftHistMax.Height;
						leftindx = leftHistMax.Indx;
					}
				}
				// A neighbour is only taken when at least two entries follow, so the next-to-last
				// minimum gets no right peak. The cast assumes the next entry is a maximum; if it
				// is a minimum, the cast gives null and the line after it fails.
				if (i < myHistMaxMin.Count - 2) {
					rightHistMax = myHistMaxMin [i + 1] as HistMax;
					histMin.rightMaxHeight = rightHistMax.Height;
					rightindx = rightHistMax.Indx;
				}

				if (leftindx != -1 && rightindx != -1) {
					histMin.peakWidth = rightindx - leftindx;
				}
				
				// A valley goes if one side is over 8 times the height of the other and the two
				// peaks are under 20 bins apart. The narrow, low peak is dropped with it.
				if (rightHistMax != null && histMin.leftMaxHeight > (histMin.rightMaxHeight * 8)
				    && histMin.peakWidth < 20) {
					forremoval.Add (histMin);
					forremoval.Add (rightHistMax);
				}
				if (leftHistMax != null && histMin.rightMaxHeight > (histMin.leftMaxHeight * 8)
				    && histMin.peakWidth < 20) {
					forremoval.Add (histMin);
					forremoval.Add (leftHistMax);
				}
			}
		}

		foreach (HistMaxMin mm in forremoval) {
			myHistMaxMin.Remove (mm); // remove pixel groups that may make a large height but are very imaginorous within the whole picture (peakwidth)
		}

		for (int i = 0; i < myHistMaxMin.Count; i++) {
			
			var histMin = myHistMaxMin [i] as HistMin;
			if (histMin != null) {
				if (histMin.leftMaxHeight != 0 && histMin.rightMaxHeight != 0) {
					// Rating is the mean of the two peak heights minus the valley depth, in
					// integer arithmetic. Example: peaks 80 and 41 with valley 10 give 60 - 10 =
					// 50.
					histMin.rating = ((histMin.leftMaxHeight + histMin.rightMaxHeight) / 2) - histMin.Height;
				}
				if (histMin.rating > maxrating) {
					maxrating = histMin.rating;
					currentBestMin = histMin;
				}
			} 
		}
		
		if (currentBestMin != null) {
			return currentBestMin.Indx; // select the valley that is most significant (its peaks on each side are clearly higher and nearer than for the other valleys)
		}
		// The fallback picks the lowest valley left of the right-most peak. If no valley
		// qualifies, 0 comes back.
		int saveval = myHistMax [myHistMax.Count - 1].Indx; // there is no best one
		int bestMinVal = int.MaxValue; // so take the most left valley
		int bestindx = 0;
		for (int i = 0; i < myHistMin.Count; i++) {
			if (data [myHistMin [i].Indx] < bestMinVal && myHistMin [i].Indx < saveval) {
				bestMinVal = data [myHistMin [i].Indx];
				bestindx = myHistMin [i].Indx;
			}
		}
		return bestindx;
	}

	/// <summary>
	/// Find the last time the array starts decreasing.
	/// </summary>
	/// <param name="data">Data array to search.</param>
	/// <param name="start_point">Point to start searching.</param>
	/// <param name="plateauLength"></param>
	/// <returns>Index of last point that was always decreasing.</returns>
	static int FindNextMinima (int[] data, int start_point, bool goRight, out int plateauLength)
	{
		plateauLength = 0;
		int pl;
		int min_indx = start_point;

		if (goRight) {
			// This keeps stepping while the data does not rise, or while the drop from the start
			// is still under MinPeakHeight, so a single flat start does not end the search.
			while (min_indx + 1 < data.Length - 1 && (data [min_indx + 1] <= data [min_indx] || data [start_point] - data [min_indx] < MinPeakHeight)) {
				if (data [min_indx + 1] == data [min_indx]) {
					plateauLength++;
				}
				min_indx++;
			} 
		} else {
			while (min_indx - 1 >= 0 && (data [min_indx - 1] <= data [min_indx] || data [start_point] - data [min_indx] < MinPeakHeight)) {
				if (data [min_indx - 1] == data [min_indx]) {
					plateauLength++;
				}
				min_indx--;
			} 
		}
		pl = plateauLength;
		// The index steps back by the plateau count so a flat valley gives its first point. Going
		// left, it steps forward by the same count, back towards the start side.
		min_indx += goRight ? -pl : pl; // shift to get the first point
		return min_indx;
	}

	/// <summary>
	/// Find the last time the array starts increasing.
	/// </summary>
	/// <param name="data">Data array to search.</param>
	/// <param name="start_point">Point to start searching.</param>
	/// <returns>Index of last point that was always increasing.</returns>
	static int FindNextMaxmia (int[] data, int start_point, bool goRight)
	{
		
		int max_indx = start_point;
		
		if (goRight) {
			// Mirror of the minimum search: it climbs while the data does not fall, or while the
			// rise is still under MinPeakHeight.
			while (max_indx + 1 < data.Length - 1 && (data [max_indx + 1] >= data [max_indx] || data [max_indx] - data [start_point] < MinPeakHeight)) {
				max_indx++;
			} 
		} else {
			while (max_indx - 1 >= 0 && (data [max_indx - 1] >= data [max_indx] || data [max_indx] - data [start_point] < MinPeakHeight)) {
				max_indx--;
			} 
		}
		return max_indx;
	}

	 /// <summary>
	/// Draws a line onto a bitmap.
	/// </summary>
	/// <param name="img">
	/// The Image.
	/// </param>
	/// <param name="from">
	/// From.
	/// </param>
	/// <param name="to">
	/// To.
	/// </param>
	/// <param name="brush">
	/// Brush.
	/// </param>
	[Obsolete ("this is slow")]
	public static void DrawLine (Bitmap img, PointF from, PointF to, ZuBrush brush)
	{
		BitmapData bmData = img.LockBits (new Rectangle (0, 0, img.Width, img.Height), ImageLockMode.ReadWrite, img.PixelFormat);
		DrawLine (bmData, from, to, brush);
		img.UnlockBits (bmData);
	}

	internal static void DrawLine (BitmapData bitmapData, PointF from, PointF to, ZuBrush brush)
	{
		double XDist = to.X - from.X;
		double YDist = to.Y - from.Y;
		if (XDist != 0 || YDist != 0) {
			// This is a slope in y per x. For a vertical line XDist is 0, so it is infinite and iY
			// / myTan becomes 0, which still gives the right x.
			double myTan = YDist / XDist;
			// Stamps are placed a quarter radius apart, at least 1 pixel. Example: radius 10 steps
			// every 2 pixels. The end point itself is never stamped unless from equals to.
			int step_increaseX = (brush.BrushRadius / 4);
			int step_increaseY = (brush.BrushRadius / 4);
			
			if (step_increaseX < 1) {
				step_increaseX = 1;
			}
			
			if (step_increaseY < 1) {
				step_increaseY = 1;
			}
					
			
			// The loop steps along whichever axis is longer, so gaps between stamps stay bounded
			// by the step.
			if (Math.Abs (XDist) > Math.Abs (YDist)) {
				if (XDist > 0) {
					for (int iX = 0; iX < XDist; iX = iX + step_increaseX) {
						int iYC = (int)(myTan * iX);
						PointF drawHere = new PointF (iX + from.X, iYC + from.Y);
						DrawBrush (bitmapData, drawHere, brush);
					}		
				} else {	
					for (int iX = 0; iX > XDist; iX = iX - step_increaseX) {
						int iYC = (int)(myTan * iX);
						PointF drawHere = new PointF (iX + from.X, iYC + from.Y);
						DrawBrush (bitmapData, drawHere, brush);
					}
						
				}
					
			} else {
				if (YDist > 0) {
					for (int iY = 0; iY < YDist; iY = iY + step_increaseY) {
						int iXC = (int)(iY / myTan);
						PointF drawHere = new PointF (iXC + from.X, iY + from.Y);
						DrawBrush (bitmapData, drawHere, brush);
					}
				} else {
					for (int iY = 0; iY > YDist; iY = iY - step_increaseY) {
						int iXC = (int)(iY / myTan);
						PointF drawHere = new PointF (iXC + from.X, iY + from.Y);
						DrawBrush (bitmapData, drawHere, brush);
					}
					
				}
			}
		} else {
			DrawBrush (bitmapData, to, brush);
		}
		
	}

	/// <summary>
	/// This mirrors the BitmapData overload exactly but stamps through Graphics, so only Normal mode
	/// has an effect.
	/// </summary>
	internal static void DrawLine (Graphics g, PointF from, PointF to, ZuBrush brush)
	{
		double XDist = to.X - from.X;
		double YDist = to.Y - from.Y;
		if (XDist != 0 || YDist != 0) {
			double myTan = YDist / XDist;
			int step_increaseX = (brush.BrushRadius / 4);
			int step_increaseY = (brush.BrushRadius / 4);
			
			if (step_increaseX < 1) {
				step_increaseX = 1;
			}
			
			if (step_increaseY < 1) {
				step_increaseY = 1;
			}
					
			
			if (Math.Abs (XDist) > Math.Abs (YDist)) {
				if (XDist > 0) {
					for (int iX = 0; iX < XDist; iX = iX + step_increaseX) {
						int iYC = (int)(myTan * iX);
						PointF drawHere = new PointF (iX + from.X, iYC + from.Y);
						DrawBrush (g, drawHere, brush);
					}		
				} else {	
					for (int iX = 0; iX > XDist; iX = iX - step_increaseX) {
						int iYC = (int)(myTan * iX);
						PointF drawHere = new PointF (iX + from.X, iYC + from.Y);
						DrawBrush (g, drawHere, brush);
					}
						
				}
					
			} else {
				if (YDist > 0) {
					for (int iY = 0; iY < YDist; iY = iY + step_increaseY) {
						int iXC = (int)(iY / myTan);
						PointF drawHere = new PointF (iXC + from.X, iY + from.Y);
						DrawBrush (g, drawHere, brush);
					}
				} else {
					for (int iY = 0; iY > YDist; iY = iY - step_increaseY) {
						int iXC = (int)(iY / myTan);
						PointF drawHere = new PointF (iXC + from.X, iY + from.Y);
						DrawBrush (g, drawHere, brush);
					}
					
				}
			}
		} else {
			DrawBrush (g, to, brush);
		}
		
	}
	private struct node
	{
		public unsafe byte* pixel;
		public int X;
		public int Y;
	}
	
	/// <summary>
	/// Makes a path around the flood filled area
	/// </summary>
	public unsafe static List<PointF> FillPathMaker (Bitmap img, Point pos, byte threshold)
	{
		BitmapData bitmapData = img.LockBits (new Rectangle(0, 0, img.Width, img.Height), ImageLockMode.ReadOnly, img.PixelFormat);
		byte* pix = GetPixel (bitmapData, pos.X, pos.Y);
		// Returns null when the start pixel is fully transparent; callers must handle that. The
		// filler receives the start colour, alpha included, as its target.
		if (*(pix + 3) == 0) {
			img.UnlockBits(bitmapData);
			return null;
		}
		Color targetCol = Color.FromArgb(*(pix + 3), *(pix + 2), *(pix + 1), *(pix + 0));
		ZuFiller zf = new ZuFiller (bitmapData, targetCol, threshold);
		List<PointF> path = new List<PointF>();
		bool ok = zf.Start (pos, ref path, ZuFiller.FillType.Positive);
		img.UnlockBits(bitmapData);
		return path;
	}
	
	/// <summary>
	/// Makes a path around the flood filled area
	/// </summary>
	public unsafe static GraphicsPath FillGraphicsPathMaker (Bitmap img, Point pos, byte threshold)
	{
		BitmapData bitmapData = img.LockBits (new Rectangle(0, 0, img.Width, img.Height), ImageLockMode.ReadOnly, img.PixelFormat);
		byte* pix = GetPixel (bitmapData, pos.X, pos.Y);
		if (*(pix + 3) == 0) {
			img.UnlockBits(bitmapData);
			return null;
		}
		Color targetCol = Color.FromArgb(*(pix + 3), *(pix + 2), *(pix + 1), *(pix + 0));
		ZuFiller zf = new ZuFiller (bitmapData, targetCol, threshold);
		zf.GetCompletePath(pos);
		img.UnlockBits(bitmapData);
		return zf.CompletePath;
	}

	private static bool FuzzyPixelCompare (Color col1, Color col, byte thres)
	{
		return FuzzyPixelCompare (col1.R, col1.G, col1.B, col1.A, col.R, col.G, col.B, col.A, thres);
	}
	
	public static unsafe bool FuzzyPixelCompare (byte* pix, Color col, byte thres)
	{
		return FuzzyPixelCompare (*(pix + 2), *(pix + 1), *(pix + 0), *(pix + 3), col.R, col.G, col.B, col.A, thres);
	}
	
	private static bool FuzzyPixelCompare (byte r1, byte g1, byte b1, byte a1, byte r2, byte g2, byte b2, byte a2, byte thres)
	{
		int dr = Math.Abs (r1 - r2);
		int db = Math.Abs (b1 - b2);
		int dg = Math.Abs (g1 - g2);
		int da = Math.Abs (a1 - a2);
		// Colour differences are weighted by the first pixel's alpha, so transparent pixels match
		// on alpha alone. Alpha itself is always compared unweighted.
		double dblAlpha = a1 / 255.0;
		
		if (dr * dblAlpha < thres && db * dblAlpha < thres && dg * dblAlpha < thres && da < thres) {
			return true;
		}
		return false;
	}

	public static unsafe void FloodFill (BitmapData bitmapData, Point pos, Color targetCol, Color newCol, byte thres)
	{
		// Filling with a colour within 5 of the target would match its own output again, so that
		// case returns at once.
		if (FuzzyPixelCompare(targetCol, newCol, 5)) {
			return;
		}
		
		List<node> stack = new List<node> ();
		byte* pix = GetPixel (bitmapData, pos.X, pos.Y);
		if (!FuzzyPixelCompare (pix, targetCol, thres)) {
			return;
		}
		node nd;

		nd.pixel = pix;
		nd.X = pos.X;
		nd.Y = pos.Y;
		stack.Add (nd);
		// The list is scanned like a queue, and each handled span's seed is removed with the index
		// stepped back. Seeds that no longer match are kept but skipped.
		for (int curIndx = 0; curIndx < stack.Count; curIndx ++) {
			nd = stack [curIndx];
			if (!FuzzyPixelCompare (nd.pixel, newCol, 5) &&
			    FuzzyPixelCompare (nd.pixel, targetCol, thres)
			   ) {
				int rightx = bitmapData.Width;
				for (int i = nd.X; i < bitmapData.Width; i ++) {
					byte* npix = GetPixel (bitmapData, i, nd.Y);
					if (!FuzzyPixelCompare (npix, targetCol, thres)) {
						rightx = i;
						break;
					}
				}
				int leftx = -1;
				for (int i = nd.X; i >= 0; i--) {
					byte* npix = GetPixel (bitmapData, i, nd.Y);
					if (!FuzzyPixelCompare (npix, targetCol, thres)) {
						leftx = i;
						break;
					}
				}
			
				// The span lies between the first non-matching pixels on each side; -1 and Width
				// mean it runs to the edge.
				for (int i = leftx + 1; i < rightx; i++) {
					byte* npix = GetPixel(bitmapData, i, nd.Y);
					SetPixel (npix, newCol);

					// The upper bound is always true here; only nd.Y > 0 keeps the row above
					// inside the image.
					if (nd.Y > 0 && nd.Y < bitmapData.Height + 1) {
						byte* prevLinepix = GetPixel (bitmapData, i, nd.Y - 1);
						if (!FuzzyPixelCompare (prevLinepix, newCol, 5) &&
						    FuzzyPixelCompare (prevLinepix, targetCol, thres)
						) {
							node newnd;

							newnd.pixel = prevLinepix;
							newnd.X = i;
							newnd.Y = nd.Y - 1;
							stack.Add (newnd);
						}
					}
					
					if (nd.Y >= 0 && nd.Y < bitmapData.Height - 1) {
						byte* nextLinepix = GetPixel (bitmapData, i, nd.Y + 1);
						if (!FuzzyPixelCompare (nextLinepix, newCol, 5) &&
						    FuzzyPixelCompare (nextLinepix, targetCol, thres)
						) {

							node newnd;
							newnd.pixel = nextLinepix;
							newnd.X = i;
							newnd.Y = nd.Y + 1;
							stack.Add (newnd);
						}
					}
				} 
				
				// Removal and curIndx-- keep the loop on the next seed, which has shifted into
				// this slot.
				stack.RemoveAt (curIndx);
				curIndx--;
			}
		}
	}

	/// <summary>
	/// Copies the colour data of image "backup" to image "live".
	/// </summary>
	/// <description>
	/// Pixels that are not completely invisible in the image must not be overwritten, because they 
	/// are not really transparent - that would cause artifacts 
	/// </description>
	public static void RestorePixelData (Bitmap backup, Bitmap live)
	{
		RestorePixelData (backup, live, false);
	}
	
	public static void RestorePixelData (Bitmap backup, Bitmap live, bool fillAlpha)
	{
		unsafe {
			if (backup.Size != live.Size) {
				return;
			}
			BitmapData bsBmData = backup.LockBits (new Rectangle (0, 0, backup.Width, backup.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			BitmapData lvBmData = live.LockBits (new Rectangle (0, 0, live.Width, live.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			
			for (int x = 0; x < bsBmData.Width; x++) {
				for (int y = 0; y < bsBmData.Height; y++) {
					byte* bspix = GetPixel (bsBmData, x, y);
					byte* lvpix = GetPixel (lvBmData, x, y);
					// Only colour channels are copied where live is mostly transparent (alpha
					// under 128), so visible live pixels keep their colour. With fillAlpha every
					// pixel is copied and made opaque.
					if (*(lvpix + 3) < 128 || fillAlpha) {
						*(lvpix + 0) = *(bspix + 0);
						*(lvpix + 1) = *(bspix + 1);
						*(lvpix + 2) = *(bspix + 2);
						if (fillAlpha) {
							*(lvpix + 3) = 255;
						}
					}
				}
			}
			backup.UnlockBits (bsBmData);
			live.UnlockBits (lvBmData);
		}
	}
	
	public static Image CreateMergedImage (Bitmap orignal, Bitmap alpha)
	{
		unsafe {
			if (orignal.Size != alpha.Size) {
				return null;
			}
			Bitmap result = new Bitmap (orignal);
			BitmapData orBmData = orignal.LockBits (new Rectangle (0, 0, orignal.Width, orignal.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			BitmapData alhBmData = alpha.LockBits (new Rectangle (0, 0, alpha.Width, alpha.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			BitmapData reBmData = result.LockBits (new Rectangle (0, 0, result.Width, result.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
			
			for (int x = 0; x < orBmData.Width; x++) {
				for (int y = 0; y < orBmData.Height; y++) {
					byte* orpix = GetPixel (orBmData, x, y);
					byte* alpix = GetPixel (alhBmData, x, y);
					byte* repix = GetPixel (reBmData, x, y);
					// The result's alpha is the smaller of the two alphas; colour always comes
					// from orignal.
					if (*(alpix + 3) < *(orpix + 3)) {
						*(repix + 3) = *(alpix + 3);
					}
				}
			}
			orignal.UnlockBits (orBmData);
			alpha.UnlockBits (alhBmData);
			result.UnlockBits (reBmData);
			return result;
		}
	}
	
	public static void CopyAlphaLayer (Bitmap backup, Bitmap live)
	{
		unsafe {
			if (backup.Size != live.Size) {
				return;
			}
			BitmapData bsBmData = backup.LockBits (new Rectangle (0, 0, backup.Width, backup.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			BitmapData lvBmData = live.LockBits (new Rectangle (0, 0, live.Width, live.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			
			for (int x = 0; x < bsBmData.Width; x++) {
				for (int y = 0; y < bsBmData.Height; y++) {
					byte* bspix = GetPixel (bsBmData, x, y);
					byte* lvpix = GetPixel (lvBmData, x, y);

					*(lvpix + 3) = *(bspix + 3);
				}
			}
			backup.UnlockBits (bsBmData);
			live.UnlockBits (lvBmData);
		}
	}
	
	public static void DrawImageRetainingPixelData (Bitmap destImage, Bitmap sourceImage, int DX, int DY, GraphicsPath clipPath, Rectangle srcRect)
	{

		// cut off negative values
		if (DX < 0) {
			DX = 0;
		}
		if (DY < 0) {
			DY = 0;
		}
		
		// destImgWithAlpha gets the source drawn at full opacity, then its RGB is put back where
		// destImage ended up mostly transparent. That hides colour which the alpha drawing would
		// smear.
		Bitmap srcImgWithAlpha = AddAlphaLayerToBitmap (sourceImage, 255);
		Bitmap destImgWithAlpha = AddAlphaLayerToBitmap (destImage, 255);
		
		Graphics grp = Graphics.FromImage (destImgWithAlpha);
		grp.SmoothingMode = SmoothingMode.HighQuality;
		grp.CompositingQuality = CompositingQuality.HighQuality;
		grp.InterpolationMode = InterpolationMode.HighQualityBicubic;
		grp.SetClip (clipPath);
		grp.DrawImage (srcImgWithAlpha, DX, DY, srcRect, GraphicsUnit.Pixel);
		grp.Dispose ();
		
		grp = Graphics.FromImage (destImage);
		grp.SmoothingMode = SmoothingMode.HighQuality;
		grp.CompositingQuality = CompositingQuality.HighQuality;
		grp.InterpolationMode = InterpolationMode.HighQualityBicubic;
		grp.SetClip (clipPath);
		grp.DrawImage (sourceImage, DX, DY, srcRect, GraphicsUnit.Pixel);
		grp.Dispose ();
		
		RestorePixelData (destImgWithAlpha, destImage);
		
		destImgWithAlpha.Dispose ();
		srcImgWithAlpha.Dispose ();
	}

	public static unsafe void FillPathWithTransparentColor (GraphicsPath path, Bitmap theImage, Color fillColor)
	{
		Bitmap trImg = new Bitmap (theImage.Width, theImage.Height);
		Graphics g = Graphics.FromImage (trImg);
		// The mask is black with the path in red, so a red byte of 255 marks path pixels after
		// anti-aliasing.
		g.Clear (Color.Black);
		g.FillPath (Brushes.Red, path);
		g.Dispose ();
		BitmapData srcBMData = theImage.LockBits (new Rectangle (0, 0, theImage.Width, theImage.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
		BitmapData fillBMData = trImg.LockBits (new Rectangle (0, 0, trImg.Width, trImg.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
		
		for (int x = 0; x < srcBMData.Width; x++) {
			for (int y = 0; y < srcBMData.Height; y++) {
				byte* srcPix = GetPixel (srcBMData, x, y);
				byte* fillPix = GetPixel (fillBMData, x, y);
				if (*(fillPix + 2) == (byte)255) {
					// fill					
					*(srcPix + 0) = fillColor.B;
					*(srcPix + 1) = fillColor.G;
					*(srcPix + 2) = fillColor.R;
					*(srcPix + 3) = 0; // Alpha = 0 for PNG transparency
				}
			}
		}
		theImage.UnlockBits (srcBMData);
		trImg.UnlockBits (fillBMData);
		trImg.Dispose ();
	}
	
	
	/// <summary>
	/// Draws the image and handles pixel data such that clearly visible parts are retained and transparent parts are discarded.
	/// </summary>
	/// <param name="destW">
	/// The new width
	/// </param>
	/// <param name="destH">
	/// The new height
	/// </param>
	/// <param name="points">
	/// The width and height mapping
	/// </param>
	/// <param name="image">
	/// The Image.
	/// </param>
	/// <returns>
	/// A new image containing the drawn image.
	/// </returns>
	public static Bitmap DrawImageRotatedRetainingPixelData (int destW, int destH, PointF[] points, Bitmap image, bool highQuality)
	{
		// make the source image fully opaque
		Bitmap sourceImgWithAlpha = AddAlphaLayerToBitmap (image, 255);
		Bitmap destImgWithAlpha = new Bitmap (destW, destH);
		Graphics grp = Graphics.FromImage (destImgWithAlpha);
		if (highQuality) {
			grp.SmoothingMode = SmoothingMode.HighQuality;
			grp.CompositingQuality = CompositingQuality.HighQuality;
			grp.InterpolationMode = InterpolationMode.HighQualityBicubic;
		}
		// The opaque copy gives clean colours after resampling, and RestorePixelData moves them
		// into the real draw wherever its alpha is under 128.
		grp.DrawImage (sourceImgWithAlpha, points);
		grp.Dispose ();

		Bitmap destImgCopy = new Bitmap (destW, destH);
		grp = Graphics.FromImage (destImgCopy);
		if (highQuality) {
			grp.SmoothingMode = SmoothingMode.HighQuality;
			grp.CompositingQuality = CompositingQuality.HighQuality;
			grp.InterpolationMode = InterpolationMode.HighQualityBicubic;
		}
		grp.DrawImage (image, points);
		grp.Dispose ();
		
		RestorePixelData (destImgWithAlpha, destImgCopy);
		sourceImgWithAlpha.Dispose ();
		destImgWithAlpha.Dispose ();
			
		return destImgCopy;
	}
	
	public static Bitmap CopyImageRetainingPixelData (Bitmap image)
	{
		// make the source image fully opaque
		Bitmap sourceImgWithAlpha = AddAlphaLayerToBitmap (image, 255);
		Bitmap destImgWithOjbPixData = new Bitmap (image);
		RestorePixelData (sourceImgWithAlpha, destImgWithOjbPixData);
		return destImgWithOjbPixData;
	}
	
	// filter all pixels which are too close to some keyColor and set them as alpha 0
	public static unsafe Bitmap ApplyChroma (Bitmap theImage, Bitmap theImageBlurred, ChromaKey[] keyList, bool generateNewImage)
	{
		byte cAlpha = 255;
		Bitmap targetImg = null;
		BitmapData targetBMData = null;
		if (generateNewImage) {
			targetImg = new Bitmap (theImage);
			targetBMData = targetImg.LockBits (new Rectangle (0, 0, targetImg.Width, targetImg.Height), ImageLockMode.WriteOnly, targetImg.PixelFormat);
		} 
		BitmapData orgBMData = theImage.LockBits (new Rectangle (0, 0, theImage.Width, theImage.Height), ImageLockMode.ReadWrite, theImage.PixelFormat);
		BitmapData blurBMData = theImageBlurred.LockBits (new Rectangle (0, 0, theImageBlurred.Width, theImageBlurred.Height), ImageLockMode.ReadOnly, theImageBlurred.PixelFormat);
		
		int bpc = 4; // bytes per color
		int imgHeight = orgBMData.Height;
		int dataWidth = orgBMData.Width * bpc;
		for (int offY = 0; offY < imgHeight; offY++) {
			byte* orgRow = (byte*)(void*)orgBMData.Scan0 + (offY * orgBMData.Stride);
			byte* blurRow = (byte*)(void*)blurBMData.Scan0 + (offY * blurBMData.Stride);
			byte* destRow;
			if (generateNewImage) {
				destRow = (byte*)(void*)targetBMData.Scan0 + (offY * targetBMData.Stride);
			} else {
				// With generateNewImage false, theImage is changed in place through a lock opened
				// as ReadWrite.
				destRow = orgRow;
			}

			for (int i = 0; i < (dataWidth); i += 4) {
				int iRed = i + 2;
				int iGreen = i + 1;
				int iBlue = i; // the stream is BGR ordered
				int iAlpha = i + 3; // 4th byte
				*(destRow + iAlpha) = cAlpha;
				for (int j = 0; j < keyList.Length; j++) {
					ChromaKey key = keyList[j];
					if (!key.Enabled) {
						continue;
					}
					// The blurred image is tested first so noise is keyed out, and the sharp
					// original only when the blurred pixel misses.
					if (key.ColorWithInToleranceOfKey (*(blurRow + iRed), *(blurRow + iGreen), *(blurRow + iBlue))) {
						if (!key.Preserve) {					
							*(destRow + iAlpha) = 0; // Alpha = 0 for PNG transparency
						} else {
							*(destRow + iAlpha) = cAlpha;
						}
					} else if (key.ColorWithInToleranceOfKey (*(orgRow + iRed), *(orgRow + iGreen), *(orgRow + iBlue))) {
						if (!key.Preserve) {
							*(destRow + iAlpha) = 0; // Alpha = 0 for PNG transparency
						} else {
							*(destRow + iAlpha) = cAlpha;
						}
					}
				}
			}
		}
		// Image is processed, release data.
		theImage.UnlockBits (orgBMData);
		theImageBlurred.UnlockBits (blurBMData);
		if (generateNewImage) {
			targetImg.UnlockBits (targetBMData);
			return targetImg;
		} else {
			return theImage;
		}
	}	

	public static unsafe Color GetMostCommonEdgeColour (Bitmap theImageBlurred)
	{
		// Sampling a 100x75 downscale keeps the histogram loop small. The 256^3 int histogram
		// still allocates about 64 MB on each call.
		Bitmap miniSampleImage = new Bitmap (100, 75, theImageBlurred.PixelFormat);
		Graphics g = Graphics.FromImage (miniSampleImage);
		g.DrawImage (theImageBlurred, 0, 0, 100, 75);
		g.Dispose ();
		
		BitmapData miniSampleBMData = miniSampleImage.LockBits (new Rectangle (0, 0, miniSampleImage.Width, miniSampleImage.Height), ImageLockMode.ReadOnly, miniSampleImage.PixelFormat);
		
		// we will sample the border of the given image
		int[,, ] colorHistogram = new int[256, 256, 256];
		// 7 pixels around the edge should be the boarder
		int searchWindow = 7;
		int colorMax = 0;
		Color BestColor = Color.Empty;
		int bestR = 0;
		int bestG = 0;
		int bestB = 0;
		for (int x = searchWindow; x < miniSampleImage.Width-searchWindow; x++) {
			byte* pix1 = (byte*)(void*)miniSampleBMData.Scan0 + (searchWindow * miniSampleBMData.Stride) + (x * 4);
			colorHistogram [*(pix1 + 2), *(pix1 + 1), *(pix1 + 0)] += 1;
			if (colorHistogram [*(pix1 + 2), *(pix1 + 1), *(pix1 + 0)] > colorMax) {
				colorMax = colorHistogram [*(pix1 + 2), *(pix1 + 1), *(pix1 + 0)];
				bestR = *(pix1 + 2);
				bestG = *(pix1 + 1);
				bestB = *(pix1 + 0);
			}

			byte* pix2 = (byte*)(void*)miniSampleBMData.Scan0 + ((miniSampleImage.Height - searchWindow) * miniSampleBMData.Stride) + (x * 4);
			colorHistogram [*(pix2 + 2), *(pix2 + 1), *(pix2 + 0)] += 1;
			if (colorHistogram [*(pix2 + 2), *(pix2 + 1), *(pix2 + 0)] > colorMax) {
				colorMax = colorHistogram [*(pix2 + 2), *(pix2 + 1), *(pix2 + 0)];
				bestR = *(pix2 + 2);
				bestG = *(pix2 + 1);
				bestB = *(pix2 + 0);
			}

		}
		for (int y = searchWindow; y < miniSampleImage.Height-searchWindow; y++) {
			byte* pix1 = (byte*)(void*)miniSampleBMData.Scan0 + (y * miniSampleBMData.Stride) + (searchWindow * 4);
			colorHistogram [*(pix1 + 2), *(pix1 + 1), *(pix1 + 0)] += 1;
			
			if (colorHistogram [*(pix1 + 2), *(pix1 + 1), *(pix1 + 0)] > colorMax) {
				colorMax = colorHistogram [*(pix1 + 2), *(pix1 + 1), *(pix1 + 0)];
				bestR = *(pix1 + 2);
				bestG = *(pix1 + 1);
				bestB = *(pix1 + 0);
			}
			byte* pix2 = (byte*)(void*)miniSampleBMData.Scan0 + (y * miniSampleBMData.Stride) + ((miniSampleImage.Width - searchWindow) * 4);
			colorHistogram [*(pix2 + 2), *(pix2 + 1), *(pix2 + 0)] += 1;
			
			if (colorHistogram [*(pix2 + 2), *(pix2 + 1), *(pix2 + 0)] > colorMax) {
				colorMax = colorHistogram [*(pix2 + 2), *(pix2 + 1), *(pix2 + 0)];
				bestR = *(pix2 + 2);
				bestG = *(pix2 + 1);
				bestB = *(pix2 + 0);
			}

		}
		// Ties go to the colour that reached the count first. The alpha of the result is always
		// 255.
		BestColor = Color.FromArgb (bestR, bestG, bestB);
		miniSampleImage.UnlockBits (miniSampleBMData);
		miniSampleImage.Dispose ();
		return BestColor;
	}
	
	/*
	 * Contract and Expand image
	 */
	public static unsafe void ContractImage (Bitmap Image)
	{
		BitmapData imageData = Image.LockBits (new System.Drawing.Rectangle (0, 0, Image.Width, Image.Height), ImageLockMode.ReadWrite, Image.PixelFormat);
		int bpc = 4; // bytes per color
		int dataWidth = imageData.Width * bpc;
		for (int y = 0; y < imageData.Height; y++) {
			byte* row = (byte*)(void*)imageData.Scan0 + (y * imageData.Stride);
			byte lastAlpha = 0;
			for (int i = 0; i < (dataWidth); i += 4) {                                                                                                                        
				int iAlpha = i + 3; // 4th byte
				// The first and last pixel in each row are skipped, so the look-ahead at iAlpha +
				// 4 stays inside the row.
				if ((((iAlpha - 4) > 0) && ((iAlpha + 4) < (dataWidth)))) {
					// An opaque pixel after a clear one with an opaque neighbour is cleared,
					// moving edges one pixel inward. lastAlpha keeps the value before clearing.
					if (*(row + iAlpha) == 255 && lastAlpha == 0 && *(row + (iAlpha + 4)) == 255) {
						lastAlpha = *(row + iAlpha);
						*(row + iAlpha) = 0;
					} else if (lastAlpha == 255 && *(row + iAlpha) == 0 && *(row + (iAlpha + 4)) == 0) {
						lastAlpha = *(row + iAlpha);
						*(row + (iAlpha - 4)) = 0;
					} else {
						lastAlpha = *(row + iAlpha);
					}
				}	
			}
		}
		for (int i = 0; i < dataWidth; i += 4) {
			byte lastAlpha = 0;
			for (int j = 0; j < imageData.Height; j++) {
				byte* row = (byte*)(void*)imageData.Scan0 + (j * imageData.Stride);
				int iAlpha = i + 3;
				// Rows 0 and 1 and the last row are skipped, so the check of the pixel below stays
				// inside the image.
				if (j - 1 > 0 && j + 1 < imageData.Height) {
					byte* prevRow = (byte*)(void*)imageData.Scan0 + ((j - 1) * imageData.Stride);
					byte* nextRow = (byte*)(void*)imageData.Scan0 + ((j + 1) * imageData.Stride);
					if (*(row + iAlpha) == 255 && lastAlpha == 0 && *(nextRow + iAlpha) == 255) {
						lastAlpha = *(row + iAlpha);
						*(row + iAlpha) = 0;
					} else if (lastAlpha == 255 && *(row + iAlpha) == 0 && *(nextRow + iAlpha) == 0) {
						lastAlpha = *(row + iAlpha);
						*(prevRow + iAlpha) = 0;
					} else {
						lastAlpha = *(row + iAlpha);
					}
				}
			}
		}
		Image.UnlockBits (imageData);
	}
	
	public unsafe void ExpandImage (Bitmap Image)
	{
		// Lock the source bitmap into system memory with read and write access.
		BitmapData imageData = Image.LockBits (new System.Drawing.Rectangle (0, 0, Image.Width, Image.Height), ImageLockMode.ReadWrite, Image.PixelFormat);
		int bpc = 4; // bytes per color
		int dataWidth = imageData.Width * bpc;
		for (int y = 0; y < imageData.Height; y++) {
			byte* row = (byte*)(void*)imageData.Scan0 + (y * imageData.Stride);
			byte lastAlpha = 0;
			for (int i = 0; i < (dataWidth); i += 4) {                                                                                                                        
				int iAlpha = i + 3; // 4th byte
				// Like contraction but growing: clear pixels next to opaque runs become opaque.
				// Unlike ContractImage this is an instance method.
				if (((iAlpha - 4) > 0)) {
					if (*(row + iAlpha) == 255 && lastAlpha == 0) {
						lastAlpha = *(row + iAlpha);
						*(row + (iAlpha - 4)) = 255;
					} else if (lastAlpha == 255 && *(row + iAlpha) == 0) {
						lastAlpha = *(row + iAlpha);
						*(row + iAlpha) = 255;
					} else {
						lastAlpha = *(row + iAlpha);
					}
				}	
			}
		}
		for (int i = 0; i < dataWidth; i += 4) {
			byte lastAlpha = 0;
			for (int j = 0; j < imageData.Height; j++) {
				byte* row = (byte*)(void*)imageData.Scan0 + (j * imageData.Stride);
				int iAlpha = i + 3;
				if (j - 1 > 0) {
					byte* prevRow = (byte*)(void*)imageData.Scan0 + ((j - 1) * imageData.Stride);
					if (*(row + iAlpha) == 255 && lastAlpha == 0) {
						lastAlpha = *(row + iAlpha);
						*(prevRow + iAlpha) = 255;
					} else if (lastAlpha == 255 && *(row + iAlpha) == 0) {
						lastAlpha = *(row + iAlpha);
						*(prevRow + iAlpha) = 255;
					} else {
						lastAlpha = *(row + iAlpha);
					}
				}
			}
		}
		Image.UnlockBits (imageData);
	}
	
	/// <summary>
	/// Scale only the alpha of an image by between 0 and 1.
	/// </summary>
	public static Bitmap ScaleAlpha (Bitmap image, double alphaScale)
	{
		BitmapData bmData1 = image.LockBits (new System.Drawing.Rectangle (0, 0, image.Width, image.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
		Bitmap bm1 = new Bitmap (image.Width, image.Height, PixelFormat.Format32bppArgb);
		BitmapData bmData2 = bm1.LockBits (new Rectangle (0, 0, bm1.Width, bm1.Height), ImageLockMode.WriteOnly, bm1.PixelFormat);
		IntPtr Scan01 = bmData1.Scan0;
		
		int stride1 = bmData1.Stride;
		// size of data to copy back and forth... this is a bit wrong of course, 
		// but Marshal.Copy() shouldn't damage it
		int bytes1 = stride1 * image.Height;
		byte[] data = new byte[bytes1];
		
		int stride2 = bmData2.Stride;
		// size of data to copy back and forth... this is a bit wrong of course, 
		// but Marshal.Copy() shouldn't damage it
		int bytes2 = stride2 * image.Height;
		byte[] data2 = new byte[bytes2];
		byte val;

		System.Runtime.InteropServices.Marshal.Copy (Scan01, data, 0, bytes1);
		image.UnlockBits (bmData1);
		// The source is locked as 32bppArgb, so its rows are tightly packed at 4 bytes per pixel.
		int Blength = image.Width * image.Height;
		int j = 0;
		// loop over array until the length
		int iInc = 3;
		if (bmData1.PixelFormat == PixelFormat.Format32bppArgb) {
			iInc = 4;
		}

		for (int i = 0; i < iInc * Blength; i = i + iInc) {
			data2 [j++] = data [i];
			data2 [j++] = data [i + 1];
			data2 [j++] = data [i + 2];

			// reduce the alpha of the incoming image
			if (iInc == 4) {
				// The byte cast truncates, so alphaScale outside 0..1 wraps instead of clamping.
				val = (byte)(data [i + 3] * (alphaScale));
			} else {
				// Sources without alpha are treated as fully opaque before scaling.
				val = (byte)(255 * (alphaScale));
			}
			data2 [j++] = val;
		}

		// copy the new data back
		IntPtr Scan02 = bmData2.Scan0;
		System.Runtime.InteropServices.Marshal.Copy (data2, 0, Scan02, bytes2);
		bm1.UnlockBits (bmData2);
		return bm1;
	}
	
	public static Image MakeImage32BPP (Image img)
	{
		// WinForms does not allow image with an 8BPP pixel depth 
		Bitmap imgDraw = new Bitmap (img.Width, img.Height, PixelFormat.Format32bppArgb);

		Graphics g = Graphics.FromImage (imgDraw);
		// being lazy about stretch...
		g.DrawImage (img, 0, 0, img.Width, img.Height);
		g.Dispose ();
		// The input image is disposed here; the caller must use only the returned copy.
		img.Dispose ();
		
		return imgDraw;
	}

	public static Bitmap AddAlphaLayerToBitmap (Bitmap image, byte alpha)
	{	
		BitmapData bmData1 = image.LockBits (new System.Drawing.Rectangle (0, 0, image.Width, image.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
		Bitmap bm1 = new Bitmap (image.Width, image.Height, PixelFormat.Format32bppArgb);
		BitmapData bmData2 = bm1.LockBits (new Rectangle (0, 0, bm1.Width, bm1.Height), ImageLockMode.WriteOnly, bm1.PixelFormat);
		IntPtr Scan01 = bmData1.Scan0;
		
		int stride1 = bmData1.Stride;
		// size of data to copy back and forth... this is a bit wrong of course, 
		// but Marshal.Copy() shouldn't damage it
		int bytes1 = stride1 * image.Height;
		byte[] data = new byte[bytes1];
		
		int stride2 = bmData2.Stride;
		// size of data to copy back and forth... this is a bit wrong of course, 
		// but Marshal.Copy() shouldn't damage it
		int bytes2 = stride2 * image.Height;
		byte[] data2 = new byte[bytes2];
		System.Runtime.InteropServices.Marshal.Copy (Scan01, data, 0, bytes1);
		image.UnlockBits (bmData1);
		int Blength = image.Width * image.Height;
		int j = 0;
		// loop over array until the length
		int iInc = 3;
		if (bmData1.PixelFormat == PixelFormat.Format32bppArgb) {
			iInc = 4;
		}
		for (int i = 0; i < iInc * Blength; i = i + iInc) {
			data2 [j++] = data [i];
			data2 [j++] = data [i + 1];
			data2 [j++] = data [i + 2];

			// The alpha channel of the source is replaced by the given value, which alone decides
			// the result's alpha.
			data2 [j++] = alpha;
		}

		// copy the new data back
		IntPtr Scan02 = bmData2.Scan0;
		System.Runtime.InteropServices.Marshal.Copy (data2, 0, Scan02, bytes2);
		bm1.UnlockBits (bmData2);
		return bm1;
	}
	
	public static unsafe bool IsImageTransparent (Bitmap image)
	{
		bool IsTransparent = true;
		BitmapData bDataSource = image.LockBits (new System.Drawing.Rectangle (0, 0, image.Width, image.Height), ImageLockMode.ReadOnly, image.PixelFormat);

		for (int x = 0; x < bDataSource.Width; x++) {
			for (int y = 0; y < bDataSource.Height; y++) {
				byte* pix = GetPixel (bDataSource, x, y);
				if (*(pix + 3) != 0) {
					IsTransparent = false;
				}
			}
		}
		image.UnlockBits (bDataSource);
		return (IsTransparent);
	}
	
	public static unsafe Bitmap CropTransparentPixels (Bitmap image)
	{
		BitmapData bDataSource = image.LockBits (new System.Drawing.Rectangle (0, 0, image.Width, image.Height), ImageLockMode.ReadOnly, image.PixelFormat);
		int pw = bDataSource.Width;
		int ph = bDataSource.Height;
		
		// With no visible pixel the bounds stay at the extremes and the rectangle size overflows,
		// so the new Bitmap call will fail for an all-transparent image.
		Point topLeft = new Point (Int32.MaxValue, Int32.MaxValue), bottomRight = new Point (Int32.MinValue, Int32.MinValue);
		
		for (int x = 0; x < pw; x++) {
			for (int y = 0; y < ph; y++) {
				byte* pix = GetPixel (bDataSource, x, y);
				if (*(pix + 3) != 0) {
					if (x < topLeft.X) {
						topLeft.X = x;
					}
					if (y < topLeft.Y) {
						topLeft.Y = y;
					}
					if (x > bottomRight.X) {
						bottomRight.X = x;
					}
					if (y > bottomRight.Y) {
						bottomRight.Y = y;
					}
				}
			}
		}
		image.UnlockBits (bDataSource);
		Rectangle srcR = new Rectangle (topLeft.X, topLeft.Y, bottomRight.X - topLeft.X + 1, bottomRight.Y - topLeft.Y + 1);
		Bitmap imgNew = new Bitmap (srcR.Width, srcR.Height);
		using (Graphics g = Graphics.FromImage (imgNew)) {
			g.DrawImage (image, 0, 0, srcR, GraphicsUnit.Pixel);
		}
		
		return imgNew;
	}	
	
	
	public static bool GaussianBlur (Bitmap b, double sig, int size)
	{
		int r = size / 2;
		double[] coefArray = new double[size];
        
        
		double sum = 0.0;
		for (int i = -r; i < size - r; i++) { 
			// The kernel is a sampled normal density with sigma sig, size taps centred on zero. An
			// even size puts the extra tap on the negative side.
			double gFilter = 1.0 / Math.Sqrt(2 * Math.PI * Math.Pow(sig, 2)) * Math.Exp(-Math.Pow(i, 2) / (2 * Math.Pow(sig, 2)));
			coefArray [i + r] = gFilter;
			sum = sum + gFilter;
		}

		// This renormalises to sum 1 only when the taps lose weight. Example: sig 0.7, size 5 sums
		// just under 1 and is scaled up.
		if (sum < 1) {
			double normal = 1 / sum;
			sum = 0.0;
			for (int i = 0; i < size; i++) {
				coefArray[i] = coefArray[i]*normal;
				sum = sum + coefArray [i];
			}
		}
		
		return GaussianBlur (b, coefArray);
	}
		
	private static unsafe bool GaussianBlur (Bitmap b, double[] m)
	{
		Bitmap from = (Bitmap)b.Clone ();
		// Premultiplied format is used so colour blurs weighted by alpha and clear pixels add no
		// colour.
		BitmapData srcBMData = b.LockBits (new Rectangle (0, 0, b.Width, b.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppPArgb);
		BitmapData fromBMData = from.LockBits (new Rectangle (0, 0, from.Width, from.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppPArgb);

		int maskLen = m.Length;
		int maskVal = (maskLen) / 2;
		int width = b.Width;
		int height = b.Height;
					
		for (int dy = 0; dy < height; dy++) {
			for (int dx = 0; dx < width; dx++) {
				byte* srcPix = GetPixel (srcBMData, dx, dy);
				// Alpha is done first so a blurred-out zero alpha can skip the colour channels,
				// which are left holding their old bytes.
				for (int i = 3; i >= 0; i--) {
					int pixVal = 0;
					for (int dxx = 0; dxx < maskLen; dxx++) {
						int diffX = (dx - maskVal + dxx);
						// Out-of-range taps clamp to the edge pixel, so borders keep their colour
						// and do not fade.
						if (diffX < 0) {
							diffX = 0;
						}
						if (diffX >= width) {
							diffX = width - 1;
						}
						byte* fromPix = GetPixel (fromBMData, diffX, dy);
						pixVal += (int)(fromPix [i] * m [dxx]);
					}
					if (pixVal < 0) {
						pixVal = 0;
					}
					if (pixVal > 255) {
						pixVal = 255;
					}
					srcPix [i] = (byte)pixVal;
					if (i == 3 && pixVal == 0) {
						// if the alpha is 0, don't sweat the individual color channels - they'll just also be 0 for this pixel
						break;
					}
				}
			}
		}

		b.UnlockBits (srcBMData);
		from.UnlockBits (fromBMData);
		from.Dispose ();

		// The vertical pass reads a fresh copy of the horizontal result, so it does not read
		// values it has just written.
		from = (Bitmap)b.Clone ();
		fromBMData = from.LockBits (new Rectangle (0, 0, from.Width, from.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppPArgb);
		srcBMData = b.LockBits (new Rectangle (0, 0, b.Width, b.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppPArgb);

		width = b.Width;
		height = b.Height;
		for (int dy = 0; dy < height; dy++) {
			for (int dx = 0; dx < width; dx++) {
				byte* srcPix = GetPixel (srcBMData, dx, dy);
				for (int i = 3; i >= 0; i--) {
					int pixVal = 0;
					for (int dyy = 0; dyy < maskLen; dyy++) {
						
						int diffY = (dy - maskVal + dyy);						
						if (diffY < 0) {
							diffY = 0;
						}
						if (diffY >= height) {
							diffY = height - 1; 
						}
						byte* fromPix = GetPixel (fromBMData, dx, diffY);
						pixVal += (int)(fromPix [i] * m [dyy]);
					}
					if (pixVal < 0) {
						pixVal = 0;
					}
					if (pixVal > 255) {
						pixVal = 255;
					}
					srcPix [i] = (byte)pixVal;
					if (i == 3 && pixVal == 0) {
						// if the alpha is 0, don't sweat the individual color channels - they'll just also be 0 for this pixel
						break;
					}
					
				}
			}
		}
		
		b.UnlockBits (srcBMData);
		from.UnlockBits (fromBMData);
		from.Dispose ();
		return true;
	}

	public static unsafe void DrawImageMasked (Bitmap canvasImage, Bitmap image, bool retainCanvas)
	{
		if (canvasImage.Size != image.Size) {
			return;
		}
		
		BitmapData backupBMData = canvasImage.LockBits (new Rectangle (0, 0, canvasImage.Width, canvasImage.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
		BitmapData liveBMData = image.LockBits (new Rectangle (0, 0, image.Width, image.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);	
		
		int bpc = 4; // bytes per color
		int imgHeight = backupBMData.Height;
		int dataWidth = backupBMData.Width * bpc;
		for (int offY = 0; offY < imgHeight; offY++) {
			byte* row1 = (byte*)(void*)backupBMData.Scan0 + (offY * backupBMData.Stride);
			byte* row2 = (byte*)(void*)liveBMData.Scan0 + (offY * liveBMData.Stride);
			for (int i = 0; i < (dataWidth); i += 4) {
				int iRed = i + 2;
				int iGreen = i + 1;
				int iBlue = i; // the stream is BGR ordered
				int iAlpha = i + 3; // 4th byte
				
				if (*(row2 + iAlpha) != 0) {
					double dblAlphaLive = (*(row2 + iAlpha) / (double)255);
					double dblAlphaBackup = (*(row1 + iAlpha) / (double)255);
					// we divide the live / backup, so we can see whether the live-image is careless with its alpha
					double dblAlphaFactor = dblAlphaLive / dblAlphaBackup;
					if (dblAlphaFactor > 1) {
						dblAlphaFactor = 1;
					}
					if (!retainCanvas) {
						dblAlphaFactor = 1;
					}
					
					// The names are shifted: vR holds the blue byte and vB the red one. The blend
					// itself is done per channel correctly.
					double vR = *(row2 + iBlue) * dblAlphaFactor;
					if (retainCanvas) {
						vR += *(row1 + iBlue) * (1 - dblAlphaFactor);
					}
					int iR = (int)Math.Round (vR, 0);
					if (iR > 255) {
						iR = 255;
					}
					*(row1 + iBlue) = (byte)iR;
                    
					double vG = *(row2 + iGreen) * dblAlphaFactor;
					if (retainCanvas) {
						vG += *(row1 + iGreen) * (1 - dblAlphaFactor);
					}
					// Green and red are not clamped; blended values stay within 255 because both
					// weights sum to 1.
					int iG = (int)Math.Round (vG, 0);
					*(row1 + iGreen) = (byte)iG;
					
					double vB = *(row2 + iRed) * dblAlphaFactor;
					if (retainCanvas) {
						vB += *(row1 + iRed) * (1 - dblAlphaFactor);
					}
					int iB = (int)Math.Round (vB, 0);
						
					*(row1 + iRed) = (byte)iB;
					
					if (!retainCanvas) {
						*(row1 + iAlpha) = (byte)(*(row2 + iAlpha) * (*(row1 + iAlpha) / (double)255));
					}
				} else if (!retainCanvas) {
					// live alpha is 0, let's let that overwrite.
					*(row1 + iAlpha) = 0;
				}
			}
		}
		// Image is processed, release data.
		canvasImage.UnlockBits (backupBMData);
		image.UnlockBits (liveBMData);
	}
	
	// applying a drop shadow
	// always adding a little bit to the right and bottom mathes skin image Settings (Drop and Outline) 
	public static unsafe Image ApplyDropShadow (Image img, int xOff, int yOff, bool disposeOrig)
	{
		// remove existing image data from what's called the "opaque ghost" and 
		// call the tidied image the "transparency mask"
	
		Bitmap tmpImg = new Bitmap (img.Width + xOff, img.Height + yOff);
		Graphics g = Graphics.FromImage (tmpImg);
		// The copy is offset by (xOff, yOff) so the shadow sits below-right, and the canvas grows
		// to fit.
		g.DrawImage (img, xOff, yOff);
		g.Dispose ();
		
		BitmapData tmpImgBMData = tmpImg.LockBits (new Rectangle (0, 0, tmpImg.Width, tmpImg.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
		for (int x = 0; x < tmpImgBMData.Width; x++) {
			for (int y = 0; y < tmpImgBMData.Height; y++) {
				byte* pix = GetPixel (tmpImgBMData, x, y);
				//color it black
				*(pix + 0) = 0;
				*(pix + 1) = 0;
				*(pix + 2) = 0;
				// store nothing but transparency without regard for
				// the source alpha, the image data or any half-transparent
				// fringes which will be overwritten by the source image  
				if (*(pix + 3) > 128) {
					*(pix + 3) = 128;
				}
			}
		}
		tmpImg.UnlockBits (tmpImgBMData);
		// now attach the transparency mask as the "drop shadow" background
		// since the 1px right and bottom drop shadow is desired and the drop shadow thereafter overwritten
		// by the source sketch the half-transparent AA edges are removed 
	
		// apply blur to the transparency mask
		GaussianBlur (tmpImg, 0.7, 5);
	
		g = Graphics.FromImage (tmpImg);
		// The original drawn over the blurred mask at 0,0 covers the shadow, leaving it visible
		// only along the offset edge.
		g.DrawImage (img, 0, 0);
		g.Dispose ();
		
		if (disposeOrig) {
			img.Dispose ();
		}
		return tmpImg;
	}
}
}
