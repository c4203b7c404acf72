using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.Serialization;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo ("Tests")]

namespace IxbeRix
{
	/// <summary>
	/// The vector drawing of a frame: filled areas under lines, held in display coordinates.
	/// Only the drawing is saved; the rendered image is rebuilt on demand and owned by the layer,
	/// so callers must not dispose what GetVectorImage returns.
	/// </summary>
	[Serializable]
	public class VectorLayer : ISerializable
	{
		internal List<LineDrawing> Drawings = new List<LineDrawing> ();
		internal List<FillArea> Fills = new List<FillArea> ();
		Size displaySize;
		Color backgroundColour;
		bool inResizeMode;
		Bitmap vectorImage;

		public VectorLayer (Size displaySize, Color background)
		{
			this.displaySize = displaySize;
			this.backgroundColour = background;
		}

		/// <summary>
		/// In resize mode the selected lines show a handle for every ResizeModes direction.
		/// </summary>
		public bool InResizeMode {
			set {
				if (inResizeMode != value) {
					inResizeMode = value;
					RecreateImages ();
				}
			}
		}

		/// <summary>
		/// A new display size scales the drawing to keep it in the same place on the frame.
		/// </summary>
		public void Update (Size displaySize, Color background)
		{
			if (!this.displaySize.IsEmpty && displaySize != this.displaySize) {
				float sx = displaySize.Width / (float) this.displaySize.Width;
				float sy = displaySize.Height / (float) this.displaySize.Height;
				foreach (LineDrawing d in Drawings)
					d.Scale (sx, sy);
				foreach (FillArea f in Fills)
					for (int i = 0; i < f.FillPath.Count; i++)
						f.FillPath [i] = new PointF (f.FillPath [i].X * sx, f.FillPath [i].Y * sy);
			}
			this.displaySize = displaySize;
			this.backgroundColour = background;
			RecreateImages ();
		}

		public void Dispose ()
		{
			if (vectorImage != null)
				vectorImage.Dispose ();
			vectorImage = null;
		}

		public void RecreateImages ()
		{
			Dispose ();
			if (displaySize.Width > 0 && displaySize.Height > 0)
				vectorImage = Render (displaySize);
		}

		public void ClearAllSelections ()
		{
			foreach (LineDrawing d in Drawings)
				d.Selected = false;
			if (vectorImage != null)
				RecreateImages ();
		}

		/// <summary>
		/// The drawing on a transparent image of the given size, scaled from the display size.
		/// </summary>
		public Image GetVectorImage (Size size)
		{
			if (vectorImage == null || vectorImage.Size != size) {
				Dispose ();
				vectorImage = Render (size);
			}
			return vectorImage;
		}

		Bitmap Render (Size size)
		{
			Bitmap img = new Bitmap (Math.Max (size.Width, 1), Math.Max (size.Height, 1), PixelFormat.Format32bppArgb);
			using (Graphics g = Graphics.FromImage (img)) {
				g.Clear (Color.Transparent);
				g.SmoothingMode = SmoothingMode.AntiAlias;
				if (displaySize.Width > 0 && displaySize.Height > 0)
					g.ScaleTransform (size.Width / (float) displaySize.Width, size.Height / (float) displaySize.Height);
				foreach (FillArea f in Fills)
					if (f.FillPath.Count > 2)
						using (SolidBrush b = new SolidBrush (f.Colour))
							g.FillPolygon (b, f.FillPath.ToArray ());
				foreach (LineDrawing d in Drawings)
					d.Draw (g);
				foreach (LineDrawing d in Drawings)
					if (d.Selected)
						DrawSelection (g, d.Bounds);
			}
			return img;
		}

		/// <summary>
		/// Selection marks use the inverse of the background colour so they stand out from it.
		/// </summary>
		void DrawSelection (Graphics g, RectangleF r)
		{
			Color col = ZuGraphics.GetInverseColor (backgroundColour);
			using (Pen pen = new Pen (col)) {
				pen.DashStyle = DashStyle.Dash;
				g.DrawRectangle (pen, r.X, r.Y, r.Width, r.Height);
			}
			if (!inResizeMode)
				return;
			using (SolidBrush b = new SolidBrush (col)) {
				foreach (ResizeModes m in Enum.GetValues (typeof (ResizeModes))) {
					if (m == ResizeModes.None)
						continue;
					string s = m.ToString ();
					float x = s.Contains ("W") ? r.Left : s.Contains ("E") ? r.Right : r.Left + r.Width / 2;
					float y = s.Contains ("N") ? r.Top : s.Contains ("S") ? r.Bottom : r.Top + r.Height / 2;
					g.FillRectangle (b, x - 3, y - 3, 6, 6);
				}
			}
		}

		private VectorLayer (SerializationInfo info, StreamingContext ctxt)
		{
			Drawings = (List<LineDrawing>) info.GetValue ("Drawings", typeof (List<LineDrawing>));
			Fills = (List<FillArea>) info.GetValue ("Fills", typeof (List<FillArea>));
			displaySize = (Size) info.GetValue ("displaySize", typeof (Size));
			backgroundColour = (Color) info.GetValue ("backgroundColour", typeof (Color));
		}

		public void GetObjectData (SerializationInfo info, StreamingContext ctxt)
		{
			info.AddValue ("Drawings", Drawings);
			info.AddValue ("Fills", Fills);
			info.AddValue ("displaySize", displaySize);
			info.AddValue ("backgroundColour", backgroundColour);
		}
	}
}
