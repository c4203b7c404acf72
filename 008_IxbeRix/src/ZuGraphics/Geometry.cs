/*
 * Defines point, size and rectangle structs with double fields (int for Size) and two enums, so
 * shared code can hold geometry in one form and hand it to System.Drawing or WPF through
 * conversion operators. Conversions that lose nothing are implicit. Those toward System.Drawing's
 * float types are implicit too, but they round to float. Every conversion to whole pixels
 * truncates toward zero. Equality operators compare the fields exactly, with no tolerance.
 */
using System;
using WPoint = System.Windows.Point;
using WSize = System.Windows.Size;
using WRect = System.Windows.Rect;

// The WPF members of every ZuGraphics type come last in it. Mono binds a call from another
// assembly by walking the same-named members in declaration order and reading their
// signatures, and it cannot read a WPF type, so a WPF overload placed first would stop the core
// from reaching the System.Drawing one.
namespace ZuGraphics
{
    [Serializable]
    public struct PointF
    {
        public double X;
        public double Y;
        /// <summary>
        /// Empty is (0, 0), so a point at the origin compares equal to it.
        /// </summary>
        public static readonly PointF Empty = new PointF();
        public PointF(double x, double y) { X = x; Y = y; }
        /// <summary>
        /// Narrowing to float keeps about seven significant digits, so a double such as 0.1 comes
        /// back through the reverse conversion as 0.100000001490116 and no longer equals the
        /// original.
        /// </summary>
        public static implicit operator System.Drawing.PointF(PointF p) { return new System.Drawing.PointF((float)p.X, (float)p.Y); }
        public static implicit operator PointF(System.Drawing.PointF p) { return new PointF(p.X, p.Y); }
        public static implicit operator PointF(System.Drawing.Point p) { return new PointF(p.X, p.Y); }
        /// <summary>
        /// Exact comparison: a coordinate reached as 0.1 + 0.2 is not equal to one set to 0.3.
        /// </summary>
        public static bool operator ==(PointF a, PointF b) { return a.X == b.X && a.Y == b.Y; }
        public static bool operator !=(PointF a, PointF b) { return !(a == b); }
        public override string ToString() { return "{X=" + X + ", Y=" + Y + "}"; }
        public static implicit operator WPoint(PointF p) { return new WPoint(p.X, p.Y); }
        public static implicit operator PointF(WPoint p) { return new PointF(p.X, p.Y); }
    }

    [Serializable]
    public struct SizeF
    {
        public double Width;
        public double Height;
        public static readonly SizeF Empty = new SizeF();
        public SizeF(double width, double height) { Width = width; Height = height; }
        public static implicit operator System.Drawing.SizeF(SizeF s) { return new System.Drawing.SizeF((float)s.Width, (float)s.Height); }
        public static implicit operator SizeF(System.Drawing.SizeF s) { return new SizeF(s.Width, s.Height); }
        public static implicit operator SizeF(System.Drawing.Size s) { return new SizeF(s.Width, s.Height); }
        /// <summary>A frame size picked as a SizeF, stored as the whole pixel size it names.</summary>
        public static implicit operator System.Drawing.Size(SizeF s) { return new System.Drawing.Size((int)s.Width, (int)s.Height); }
        public static bool operator ==(SizeF a, SizeF b) { return a.Width == b.Width && a.Height == b.Height; }
        public static bool operator !=(SizeF a, SizeF b) { return !(a == b); }
        public override string ToString() { return "{Width=" + Width + ", Height=" + Height + "}"; }
        public static implicit operator WSize(SizeF s) { return new WSize(s.Width, s.Height); }
        public static implicit operator SizeF(WSize s) { return new SizeF(s.Width, s.Height); }
    }

    /// <summary>
    /// Whole pixel size, as frame and camera sizes are. Converting from a fractional size
    /// truncates.
    /// </summary>
    [Serializable]
    public struct Size
    {
        public int Width;
        public int Height;
        public static readonly Size Empty = new Size();
        public Size(int width, int height) { Width = width; Height = height; }
        public static implicit operator System.Drawing.Size(Size s) { return new System.Drawing.Size(s.Width, s.Height); }
        public static implicit operator Size(System.Drawing.Size s) { return new Size(s.Width, s.Height); }
        public static implicit operator SizeF(Size s) { return new SizeF(s.Width, s.Height); }
        /// <summary>
        /// Explicit because it truncates toward zero: a SizeF of (2.9, -2.9) becomes Size (2, -2).
        /// </summary>
        public static explicit operator Size(SizeF s) { return new Size((int)s.Width, (int)s.Height); }
        public static bool operator ==(Size a, Size b) { return a.Width == b.Width && a.Height == b.Height; }
        public static bool operator !=(Size a, Size b) { return !(a == b); }
        /// <summary>
        /// Height is shifted into the upper 16 bits before the XOR, so (3, 2) hashes to 3 ^ 131072
        /// = 131075 while (2, 3) gives 2 ^ 196608 = 196610.
        /// </summary>
        public override int GetHashCode() { return Width ^ (Height << 16); }
        public override string ToString() { return "{Width=" + Width + ", Height=" + Height + "}"; }
        public static implicit operator WSize(Size s) { return new WSize(s.Width, s.Height); }
        /// <summary>
        /// Truncates in the same way as the SizeF conversion, so WPF's fractional sizes lose their
        /// fraction.
        /// </summary>
        public static explicit operator Size(WSize s) { return new Size((int)s.Width, (int)s.Height); }
    }

    [Serializable]
    public struct RectangleF
    {
        public double X;
        public double Y;
        public double Width;
        public double Height;
        public static readonly RectangleF Empty = new RectangleF();
        public RectangleF(double x, double y, double width, double height) { X = x; Y = y; Width = width; Height = height; }
        public RectangleF(PointF location, SizeF size) : this(location.X, location.Y, size.Width, size.Height) { }
        public double Left { get { return X; } }
        public double Top { get { return Y; } }
        public double Right { get { return X + Width; } }
        public double Bottom { get { return Y + Height; } }
        public PointF Location { get { return new PointF(X, Y); } set { X = value.X; Y = value.Y; } }
        public SizeF Size { get { return new SizeF(Width, Height); } set { Width = value.Width; Height = value.Height; } }
        /// <summary>
        /// Half-open test: with X = 0 and Width = 10, x = 9.99 lies inside but x = 10 lies outside,
        /// so rectangles that share an edge never both claim a point on it.
        /// </summary>
        public bool Contains(PointF p) { return p.X >= X && p.X < Right && p.Y >= Y && p.Y < Bottom; }
        /// <summary>Grows each side by x and y, so the rectangle grows by twice each.</summary>
        public void Inflate(double x, double y) { X -= x; Y -= y; Width += 2 * x; Height += 2 * y; }
        /// <summary>
        /// Moves only the location; Width and Height are unchanged.
        /// </summary>
        public void Offset(double x, double y) { X += x; Y += y; }
        public static implicit operator System.Drawing.RectangleF(RectangleF r) { return new System.Drawing.RectangleF((float)r.X, (float)r.Y, (float)r.Width, (float)r.Height); }
        public static implicit operator RectangleF(System.Drawing.RectangleF r) { return new RectangleF(r.X, r.Y, r.Width, r.Height); }
        public static implicit operator RectangleF(System.Drawing.Rectangle r) { return new RectangleF(r.X, r.Y, r.Width, r.Height); }
        /// <summary>
        /// Goes through float first and then truncates each field on its own: (1.7, -1.7, 3.9, 2.2)
        /// becomes (1, -1, 3, 2), so the right edge drops from 5.6 to 4.
        /// </summary>
        public static explicit operator System.Drawing.Rectangle(RectangleF r) { return System.Drawing.Rectangle.Truncate((System.Drawing.RectangleF)r); }
        /// <summary>
        /// All four fields must match exactly, so two rectangles with the same area in different
        /// places differ.
        /// </summary>
        public static bool operator ==(RectangleF a, RectangleF b) { return a.X == b.X && a.Y == b.Y && a.Width == b.Width && a.Height == b.Height; }
        public static bool operator !=(RectangleF a, RectangleF b) { return !(a == b); }
        public override string ToString() { return "{X=" + X + ",Y=" + Y + ",Width=" + Width + ",Height=" + Height + "}"; }
        public static implicit operator WRect(RectangleF r) { return new WRect(r.X, r.Y, r.Width, r.Height); }
        public static implicit operator RectangleF(WRect r) { return new RectangleF(r.X, r.Y, r.Width, r.Height); }
    }

    public enum HorizontalAlignment { Left, Center, Right, Justify }

    /// <summary>
    /// The values are System.Drawing's, so a flip and a rotation add up to the combined member
    /// and a cast hands it to Image.RotateFlip.
    /// </summary>
    public enum RotateFlipType
    {
        RotateNoneFlipNone = 0,
        Rotate90FlipNone = 1,
        Rotate180FlipNone = 2,
        Rotate270FlipNone = 3,
        RotateNoneFlipX = 4,
        Rotate90FlipX = 5,
        /// <summary>
        /// A vertical flip gives the same image as a half turn followed by a horizontal flip, so it
        /// takes value 6, which in System.Drawing is also Rotate180FlipX.
        /// </summary>
        RotateNoneFlipY = 6,
        Rotate270FlipX = 7,
        /// <summary>
        /// Flipping both ways is the same image as a half turn, so this shares value 2 with
        /// Rotate180FlipNone, and a cast or switch on 2 cannot tell the two names apart.
        /// </summary>
        RotateNoneFlipXY = 2,
    }
}
