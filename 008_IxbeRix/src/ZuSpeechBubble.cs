using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;

namespace IxbeRix
{
	/// <summary>
	/// A speech bubble shape that can be saved and rendered to several contents
	/// </summary>
	[Serializable]
	public partial class ZuSpeechBubble : ZuPathBuilder
	{
		#region variables

		//the ID of this speech bubble
		public Guid ID { get { return id; } }

		/// <summary>
		/// Returns whether this object equals another
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public override bool Equals(object obj)
		{
			// Equality rests only on ID, so two bubbles with different geometry or colours but the
			// same ID compare equal; a copy that keeps its ID matches the source.
			ZuSpeechBubble other = obj as ZuSpeechBubble;
			return other != null && ID == other.ID;
		}

		public override int GetHashCode()
		{
			return ID.GetHashCode();
		}

		//the base ellipse location
		public Point BaseEllipseLocation;
		//the base ellipse size
		public Size BaseEllipseSize;
		//the color of the shape's fill
		public Color FillColor = Color.White;
		//the color of the shape's border
		public Color LineColor = Color.Black;
		//the width of the shape's border in px
		public int LineWidth = 5;
		//whether to draw a drop shadow
		public bool DropShadow;
		//the shape's unique identifier
		private Guid id = Guid.NewGuid();
		//the shape's transform matrix
		private Matrix pathTransForms = new Matrix();
		
		//caching variables
		private float cachedScale = 1F;
		private Rectangle cachedTargetEllipse = Rectangle.Empty;
		private bool bFlipVertical;
		private bool bFlipHorizontal;
		private Image cachedImage;

		#endregion

		#region constructors

		/// <summary>
		/// Constructs a new callout with a specified base ellipse location and size
		/// </summary>
		/// <param name="ellipseLocation">the base ellipse location in px</param>
		/// <param name="ellipseSize">the base ellipse size in px</param>
		public ZuSpeechBubble(Point ellipseLocation, Size ellipseSize)
		{
			BaseEllipseLocation = ellipseLocation;
			BaseEllipseSize = ellipseSize;
		}

		/// <summary>
		/// Constructs a new callout from serial data
		/// </summary>
		/// <param name="info">the serial data</param>
		/// <param name="ctxt">the streaming context</param>
		private ZuSpeechBubble(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt)
		{
			//get values except ID
			BaseEllipseLocation = (Point)info.GetValue("BaseEllipseLocation", typeof(Point));
			BaseEllipseSize = (Size)info.GetValue("BaseEllipseSize", typeof(Size));

			//get values where exception handling is needed
			try
			{
				FillColor = (Color)info.GetValue("FillColor", typeof(Color));
				LineColor = (Color)info.GetValue("LineColor", typeof(Color));
				DropShadow = (bool)info.GetValue("DropShadow", typeof(bool));
				LineWidth = (int)info.GetValue("LineWidth", typeof(int));
				id = (Guid)info.GetValue("ID", typeof(Guid));
				// The six matrix elements are saved in order by GetObjectData; a short array
				// throws and drops to the identity transform.
				float[] elements = (float[])info.GetValue("pathTransForms", typeof(float[]));
				pathTransForms = new Matrix(elements[0], elements[1], elements[2], elements[3], elements[4], elements[5]);
			}
			catch {
				pathTransForms = new Matrix();
			}

			// The flip flags are not stored; the loaded transform shows which flips it holds, as a
			// mirrored axis has a negative scale.
			bFlipHorizontal = pathTransForms.Elements[0] < 0;
			bFlipVertical = pathTransForms.Elements[3] < 0;

			// An ID that is empty or was never read gets a fresh one, so loaded bubbles never
			// share the empty ID.
			if (id == Guid.Empty)
				id = Guid.NewGuid();
		}

		/// <summary>
		/// Serializes this callouts into a serial stream (only used when called directly, derived classes call Base)
		/// </summary>
		/// <param name="info">the serial data</param>
		/// <param name="ctxt">the streaming context</param>
		public override void GetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			info.AddValue("BaseEllipseLocation", BaseEllipseLocation);
			info.AddValue("BaseEllipseSize", BaseEllipseSize);
			info.AddValue("FillColor", FillColor);
			info.AddValue("LineColor", LineColor);
			info.AddValue("DropShadow", DropShadow);
			info.AddValue("LineWidth", LineWidth);
			info.AddValue("pathTransForms", pathTransForms.Elements);
			info.AddValue("ID", ID);
			base.GetObjectData(info, ctxt);
		}

		#endregion

		#region methods

		/// <summary>
		/// Flips the shape horizontally
		/// </summary>
		public void FlipHorizontal() {
			bFlipHorizontal = !bFlipHorizontal;

			UpdateFlips();
		}

		/// <summary>
		/// Flips the shape vertically
		/// </summary>
		public void FlipVertical() {
			bFlipVertical = !bFlipVertical;

			UpdateFlips();
		}

		/// <summary>
		/// Update which flips are being displayed
		/// </summary>
		private void UpdateFlips() {
			// Flips are rebuilt from scratch each time: the transform is cleared and the path
			// rebuilt untransformed, so the flip maths measures unflipped bounds.
			pathTransForms.Reset();
			RefreshPath();

			if (bFlipHorizontal)
				flipHorizontal();

			// Vertical runs after horizontal and reads the bounds of the path as it stood before
			// either flip, since the path is not refreshed in between.
			if (bFlipVertical)
				flipVertical();

			// A second refresh is needed so the path picks up the new flip transform; without it
			// the path stays unflipped until the next refresh.
			RefreshPath();

			ClearImageCache();
		}

		/// <summary>
		/// Flips the shape horizontally
		/// </summary>
		private void flipHorizontal() {
			int baseMin = BaseEllipseLocation.X + BaseEllipseSize.Width;
			int flippedSize = baseMin - (int)GraphicsPath.GetBounds().Right;

			int startOfBase = BaseEllipseLocation.X;
			int numOff = (int)GraphicsPath.GetBounds().X - startOfBase;
			int difference = flippedSize - numOff;

			// Steps are appended, so they run in order: move the path's corner to the origin,
			// mirror, shift back into place, then restore the original offset.
			pathTransForms.Translate(-GraphicsPath.GetBounds().X, -GraphicsPath.GetBounds().Y, MatrixOrder.Append);
			pathTransForms.Scale(-1, 1, MatrixOrder.Append);
			// Shifts the mirrored path so its gap to the base ellipse's right edge becomes the gap
			// it had on the left, keeping the ellipse in place while the tail moves to the other
			// side.
			pathTransForms.Translate(GraphicsPath.GetBounds().Width + difference, 0, MatrixOrder.Append);
			pathTransForms.Translate(GraphicsPath.GetBounds().X, GraphicsPath.GetBounds().Y, MatrixOrder.Append);

			ClearImageCache();
		}

		/// <summary>
		/// Flips the shape vertically
		/// </summary>
		private void flipVertical() {
			int baseMin = BaseEllipseLocation.Y + BaseEllipseSize.Height;
			int flippedSize = baseMin - (int)GraphicsPath.GetBounds().Bottom;

			int startOftTop = BaseEllipseLocation.Y;
			int numOff = (int)GraphicsPath.GetBounds().Y - startOftTop;
			int difference =  flippedSize - numOff;

			pathTransForms.Translate(-GraphicsPath.GetBounds().X, -GraphicsPath.GetBounds().Y, MatrixOrder.Append);
			pathTransForms.Scale(1,-1, MatrixOrder.Append);
			pathTransForms.Translate(0, GraphicsPath.GetBounds().Height + difference, MatrixOrder.Append);
			pathTransForms.Translate(GraphicsPath.GetBounds().X, GraphicsPath.GetBounds().Y, MatrixOrder.Append);

			ClearImageCache();
		}

		/// <summary>
		/// Adds the ellipse and shape to the path
		/// </summary>
		public override void RefreshPath()
		{
			base.RefreshPath();
			GraphicsPath.Transform(pathTransForms);
		}

		/// <summary>
		/// Returns a graphics path for this callout target ellipse
		/// </summary>
		/// <param name="targetEllipse">the target ellipse</param>
		/// <param name="working">whether to put out a working path or not</param>
		/// <returns>the updated graphics path</returns>
		public GraphicsPath GetScaledPositionedGraphicsPath(Rectangle targetEllipse, bool working)
		{
			Matrix matrix = new Matrix();
			RectangleF bounds = GraphicsPath.GetBounds();

			// A working path is placed at the target position; otherwise the path's corner moves
			// to the origin so it fits the cached image.
			if (working)
				matrix.Translate(targetEllipse.X, targetEllipse.Y);
			// Scales from base-ellipse size to target size; a zero BaseEllipseSize width or height
			// gives an infinite scale.
			matrix.Scale((float)targetEllipse.Width / BaseEllipseSize.Width, (float)targetEllipse.Height / BaseEllipseSize.Height);
			if (!working)
				matrix.Translate(-bounds.X, -bounds.Y);
			else matrix.Translate(-BaseEllipseLocation.X, -BaseEllipseLocation.Y);

			//apply the transformation
			GraphicsPath returnPath = new GraphicsPath(GraphicsPath.PathPoints, GraphicsPath.PathTypes);
			returnPath.Transform(matrix);
			return returnPath;
		}

		/// <summary>
		/// Clears the image cache, usually used when appearance changes.
		/// </summary>
		public void ClearImageCache()
		{
			if (cachedImage != null)
			{
				// The cached image is owned here and disposed before being dropped.
				cachedImage.Dispose();
				cachedImage = null;
			}
		}

		/// <summary>
		/// Draws the callout onto a graphics canvas
		/// </summary>
		/// <param name="g">the canvas</param>
		/// <param name="targetEllipse">the target ellipse to draw the callout around</param>
		public void DrawScaledImage(Graphics g, Rectangle targetEllipse, float lineWidthScaler, bool working)
		{
			//check to see if the shape path is empty
			if (GraphicsPath.PointCount < 1)
			{
				RefreshPath();

				if (GraphicsPath.PointCount < 1)
					return;
			}

			//get the path
			GraphicsPath path = GetScaledPositionedGraphicsPath(targetEllipse, working);
			float lineWidth = LineWidth * lineWidthScaler;

			//check cache
			if (cachedScale != lineWidthScaler || cachedTargetEllipse != targetEllipse)
			{
				if (cachedImage != null)
				{
					cachedImage.Dispose();
					cachedImage = null;
				}
			}
			cachedScale = lineWidthScaler;
			cachedTargetEllipse = targetEllipse;

			//get the bounds
			RectangleF bounds;
			using (Pen preBoundsPen = new Pen(LineColor, LineWidth))
			{
				bounds = GraphicsPath.GetBounds();
			}

			//draw cached content if not a working image
			if (!working)
			{
				//render image if not done so
				if (cachedImage == null)
				{
					ZuImagePathEffects pathEffects = new ZuImagePathEffects();
					pathEffects.ShowStroke = true;
					pathEffects.StrokeColour = LineColor;
					pathEffects.StrokeWidth = lineWidth;
					pathEffects.ShowDropShadow = DropShadow;
					pathEffects.DropShadowDistance = (int)(shadowSize * lineWidthScaler);
					pathEffects.DropShadowBlurSize = 3;
					pathEffects.DropShadowBlurAmount = 0.8;
					pathEffects.FillColorType = ZuImagePathEffects.FillType.Solid;
					pathEffects.SolidFillColor = FillColor;
					pathEffects.ShowFill = true;
					pathEffects.Path = path;
					cachedImage = pathEffects.CombinedImage;
				}

				//draw the image
				g.DrawImage(cachedImage, targetEllipse.X - (float)targetEllipse.Width / BaseEllipseSize.Width * (BaseEllipseLocation.X - bounds.X) - (LineWidth*lineWidthScaler), targetEllipse.Y - (float)targetEllipse.Height / BaseEllipseSize.Height * (BaseEllipseLocation.Y - bounds.Y) - (LineWidth*lineWidthScaler));
			}//draw the working image
			else
			{
				//draw the callout
				using (SolidBrush fill = new SolidBrush(FillColor))
				{
					g.FillPath(fill, path);
				}
				using (Pen border = new Pen(LineColor, lineWidth))
				{
					g.DrawPath(border, path);
				}
			}
		}

		/// <summary>
		/// Draws a speech bubble demo image
		/// </summary>
		/// <param name="imageSize">the size of the image to draw</param>
		/// <returns>The image</returns>
		public Image GetSampleImage(Size imageSize)
		{
			//check to see if the shape path is empty
			if (GraphicsPath.PointCount < 1)
			{
				RefreshPath();

				if (GraphicsPath.PointCount < 1)
					return null;
			}

			//get the bounds
			RectangleF bounds;
			using (Pen boundsPen = new Pen(LineColor, LineWidth))
			{
				bounds = GraphicsPath.GetBounds(null, boundsPen);
			}

			//calculate the scale
			float widthScale = (float)imageSize.Width / bounds.Width;
			float heightScale = (float)imageSize.Height / bounds.Height;

			//calculate the scale
			int scaledEllipseWidth = (int)(BaseEllipseSize.Width * widthScale);
			int scaledEllipseHeight = (int)(BaseEllipseSize.Height * heightScale);
			int scaledEllipseMidX = (int)((BaseEllipseLocation.X-bounds.X) * widthScale);
			int scaledEllipseMidY = (int)((BaseEllipseLocation.Y-bounds.Y) * heightScale);
			Rectangle scaledEllipse = new Rectangle(scaledEllipseMidX, scaledEllipseMidY, scaledEllipseWidth, scaledEllipseHeight);

			//setup the image
			Bitmap returnImage = new Bitmap(imageSize.Width, imageSize.Height);
			Graphics imageGraphics = Graphics.FromImage(returnImage);
			imageGraphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
			imageGraphics.SmoothingMode = SmoothingMode.HighQuality;

			//draw the callout
			DrawScaledImage(imageGraphics, scaledEllipse, 0.7F, false);

			//dispose and return
			imageGraphics.Dispose();
			return returnImage;
		}

		#endregion
	}
}
