using System;
using System.Drawing.Drawing2D;
using ZuGraphicsWPF;

namespace ZuGraphics
{
    /// <summary>
    /// A shape outline kept as a GraphicsPath. Segments added one after another join up, as in
    /// GraphicsPath.
    /// </summary>
    public class ZuPath
    {
        readonly GraphicsPath path;

        public ZuPath() : this(new GraphicsPath()) { }
        ZuPath(GraphicsPath path) { this.path = path; }
        /// <summary>The first segment is joined to this point.</summary>
        public ZuPath(PointF start) : this() { path.AddLine(start, start); }
        public ZuPath(double x, double y) : this(new PointF(x, y)) { }

        public void AddLine(PointF from, PointF to) { path.AddLine(from, to); }
        /// <summary>A line from the last point to (x, y).</summary>
        public void AddLine(double x, double y) { AddLine(path.GetLastPoint(), new PointF(x, y)); }
        public void AddLine(double x1, double y1, double x2, double y2) { AddLine(new PointF(x1, y1), new PointF(x2, y2)); }
        /// <summary>Angles in degrees, clockwise from the x axis.</summary>
        public void AddArc(double x, double y, double width, double height, double startAngle, double sweepAngle)
        {
            path.AddArc((float)x, (float)y, (float)width, (float)height, (float)startAngle, (float)sweepAngle);
        }
        public void AddRectangle(RectangleF rect) { path.AddRectangle(rect); }
        public void CloseFigure() { path.CloseFigure(); }
        public void Dispose() { path.Dispose(); }

        public static implicit operator GraphicsPath(ZuPath p) { return p == null ? null : p.path; }
        public static implicit operator ZuPath(GraphicsPath p) { return p == null ? null : new ZuPath(p); }

        // WPF members last (see Geometry.cs).
        public System.Windows.Media.StreamGeometry basePathGeom { get { return Wpf.ToGeometry(path); } }
        public System.Windows.Media.Geometry BasePath { get { return basePathGeom; } }
    }

    /// <summary>
    /// An affine transform kept as a Drawing2D.Matrix. Each operation applies after those
    /// before it, so Scale then Translate moves the scaled points.
    /// </summary>
    public class ZuMatrix
    {
        readonly Matrix matrix;

        public ZuMatrix() : this(new Matrix()) { }
        ZuMatrix(Matrix matrix) { this.matrix = matrix; }

        public bool IsIdentity { get { return matrix.IsIdentity; } }
        public void Scale(double x, double y) { matrix.Scale((float)x, (float)y, MatrixOrder.Append); }
        public void Translate(double x, double y) { matrix.Translate((float)x, (float)y, MatrixOrder.Append); }
        /// <summary>Degrees, clockwise on screen.</summary>
        internal void Rotate(double angle) { matrix.Rotate((float)angle, MatrixOrder.Append); }
        public void Multiply(ZuMatrix m) { matrix.Multiply(m.matrix, MatrixOrder.Append); }
        /// <summary>A new inverted matrix; this one is left as it is.</summary>
        public ZuMatrix Invert()
        {
            Matrix m = matrix.Clone();
            m.Invert();
            return new ZuMatrix(m);
        }
        public PointF TransformPoint(PointF p)
        {
            var pts = new System.Drawing.PointF[] { p };
            matrix.TransformPoints(pts);
            return pts[0];
        }

        public static implicit operator Matrix(ZuMatrix m) { return m == null ? null : m.matrix; }
        public static implicit operator ZuMatrix(Matrix m) { return m == null ? null : new ZuMatrix(m); }

        // WPF members last (see Geometry.cs).
        public System.Windows.Media.Transform BaseTrans
        {
            get
            {
                float[] e = matrix.Elements;
                return new System.Windows.Media.MatrixTransform(e[0], e[1], e[2], e[3], e[4], e[5]);
            }
        }
    }

    /// <summary>
    /// A clip's placement as values: offset in a 1280x720 frame, scale (negative flips) and
    /// rotation in radians.
    /// </summary>
    [Serializable]
    public class ZuMatrixData
    {
        public enum ComboOrder
        {
            /// <summary>Named in building order: translate, rotate, zoom; so points are zoomed first, then rotated, then moved.</summary>
            TransRotZoom
        }

        public double X;
        public double Y;
        public double XScale = 1;
        public double YScale = 1;
        public double Rotate;

        /// <summary>The offset is scaled by xScaleFactor and yScaleFactor, from the 1280x720 frame to the view.</summary>
        public ZuMatrix ToMatrix(double xScaleFactor, double yScaleFactor, ComboOrder order)
        {
            var m = new ZuMatrix();
            m.Scale(XScale, YScale);
            m.Rotate(Rotate * 180 / Math.PI);
            m.Translate(X * xScaleFactor, Y * yScaleFactor);
            return m;
        }
    }
}
