using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;

namespace IxbeRix
{
	/// <summary>
	/// One line of a vector drawing. Path holds its points in local space; Position places it in
	/// the layer. Pivot is in local space too, and oldPiv keeps the pivot from before the last
	/// Connection.Reverse (Point.Empty when none was saved).
	/// </summary>
	[Serializable]
	public class LineDrawing : ISerializable
	{
		public PointF Position;
		public PointF Pivot;
		public PointF oldPiv;
		internal ZuGraphicsPath Path = new ZuGraphicsPath ();
		internal LineTypes LineType;
		internal Color Colour = Color.Black;
		internal float Width = 2;
		internal bool Selected;

		internal LineDrawing (LineTypes type, Color col, float width)
		{
			LineType = type;
			Colour = col;
			Width = width;
		}

		/// <summary>
		/// The bounds of the points in layer space; empty when there are none.
		/// </summary>
		internal RectangleF Bounds {
			get {
				if (Path.PointCount == 0)
					return RectangleF.Empty;
				using (GraphicsPath gp = new GraphicsPath ()) {
					gp.AddLines (Path.PathPoints);
					RectangleF r = gp.GetBounds ();
					r.Offset (Position);
					return r;
				}
			}
		}

		/// <summary>
		/// Straight lines join the points with straight segments, FreeForm lines with a curve
		/// through them. None, or fewer than two points, draws nothing.
		/// </summary>
		internal void Draw (Graphics g)
		{
			if (LineType == LineTypes.None || Path.PointCount < 2)
				return;
			PointF[] pts = Path.PathPoints;
			for (int i = 0; i < pts.Length; i++)
				pts [i] = new PointF (pts [i].X + Position.X, pts [i].Y + Position.Y);
			using (Pen pen = new Pen (Colour, Width)) {
				pen.StartCap = pen.EndCap = LineCap.Round;
				pen.LineJoin = LineJoin.Round;
				if (LineType == LineTypes.Straight)
					g.DrawLines (pen, pts);
				else
					g.DrawCurve (pen, pts);
			}
		}

		/// <summary>
		/// Scales the line about the layer origin, as when the layer's display size changes.
		/// </summary>
		internal void Scale (float sx, float sy)
		{
			Position = new PointF (Position.X * sx, Position.Y * sy);
			Pivot = new PointF (Pivot.X * sx, Pivot.Y * sy);
			if (oldPiv != PointF.Empty)
				oldPiv = new PointF (oldPiv.X * sx, oldPiv.Y * sy);
			using (Matrix m = new Matrix (sx, 0, 0, sy, 0, 0))
				Path.Transform (m);
		}

		private LineDrawing (SerializationInfo info, StreamingContext ctxt)
		{
			Position = (PointF) info.GetValue ("Position", typeof (PointF));
			Pivot = (PointF) info.GetValue ("Pivot", typeof (PointF));
			oldPiv = (PointF) info.GetValue ("oldPiv", typeof (PointF));
			Path = (ZuGraphicsPath) info.GetValue ("Path", typeof (ZuGraphicsPath));
			LineType = (LineTypes) info.GetValue ("LineType", typeof (LineTypes));
			Colour = (Color) info.GetValue ("Colour", typeof (Color));
			Width = info.GetSingle ("Width");
			Selected = info.GetBoolean ("Selected");
		}

		public void GetObjectData (SerializationInfo info, StreamingContext ctxt)
		{
			info.AddValue ("Position", Position);
			info.AddValue ("Pivot", Pivot);
			info.AddValue ("oldPiv", oldPiv);
			info.AddValue ("Path", Path);
			info.AddValue ("LineType", LineType);
			info.AddValue ("Colour", Colour);
			info.AddValue ("Width", Width);
			info.AddValue ("Selected", Selected);
		}
	}
}
