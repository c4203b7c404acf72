using System.Drawing ;
using System.Drawing.Imaging ;

namespace LorriBex
{
	/// <summary>
	/// Some useful utility functions
	/// </summary>
	internal class Utils
	{
		/// <summary>
		/// Returns a new greyscale copy and leaves the original unchanged. The clone is cast to
		/// Bitmap, so the original must be a Bitmap.
		/// </summary>
		public static Image ConvertToGreyScale(Image picOriginal)
		{
			// First we create the special color matrix that will do our work.
			ColorMatrix colorMatrix = new ColorMatrix(new float[][] {
			                                                                                   new float[] {0.299f,0.299f,0.299f,0,0},
			                                                                                   new float[] {0.587f,0.587f,0.587f,0,0},
			                                                                                   new float[] {0.114f,0.114f,0.114f,0,0},
			                                                                                   new float[] {0,0,0,1,0},
			                                                                                   new float[] {0,0,0,0,0}});

			//Create a new Image object from the original picture.
			Image picResult = (Bitmap)picOriginal.Clone() ;

			//Create ImageAttributes so that the gray scale values
			//(and these values only) will be recalculated.
			ImageAttributes imgAttributes = new ImageAttributes();
			imgAttributes.SetColorMatrix (colorMatrix) ;

			//Now draw the image onto itself. Make use of the ImageAttributes
			//for this drawing operation.
			System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(picResult);
			// Draws the clone onto itself through the matrix, so the copy ends up replaced by its
			// own greyscale version.
			g.DrawImage(picResult, new Rectangle(0, 0, picResult.Width, picResult.Height), 0, 0, picResult.Width,picResult.Height,GraphicsUnit.Pixel, imgAttributes) ;
			g.Dispose() ;

			return picResult;
		}
	}
}
