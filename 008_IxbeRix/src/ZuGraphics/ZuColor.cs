/*
 * Wraps a System.Drawing colour in a class that converts implicitly to and from Color, which lets
 * the factories and named colours return Color values directly. Equality and the hash code use
 * only the packed ARGB value. Channels given as doubles are clamped to 0..1 and rounded to bytes.
 * The WPF constructor and BaseColor copy the four channels across unchanged.
 */
using System;
using Color = System.Drawing.Color;

namespace ZuGraphics
{
    /// <summary>
    /// A colour kept as a System.Drawing colour. Two ZuColors are equal when their ARGB values are.
    /// Not serializable: Mono's formatter reads every method's signature, BaseColor's included,
    /// so stored data keeps the System.Drawing colour.
    /// </summary>
    public class ZuColor
    {
        /// <summary>
        /// Set only in the constructor, so a ZuColor never changes once made.
        /// </summary>
        readonly Color color;

        public ZuColor(Color color) { this.color = color; }
        /// <summary>
        /// Alpha is 255 here; Color.FromArgb throws for channels outside 0..255.
        /// </summary>
        public ZuColor(int red, int green, int blue) : this(Color.FromArgb(red, green, blue)) { }
        /// <summary>Channels from 0 to 1, alpha first.</summary>
        public ZuColor(double alpha, double red, double green, double blue)
            : this(Color.FromArgb(ToByte(alpha), ToByte(red), ToByte(green), ToByte(blue))) { }

        /// <summary>
        /// The value is clamped, then scaled and rounded: 1.3 gives 255, −0.2 gives 0, and 0.5
        /// gives 127.5, which Math.Round takes to the even 128.
        /// </summary>
        static int ToByte(double v) { return (int)Math.Round(Math.Max(0, Math.Min(1, v)) * 255); }

        /// <summary>
        /// FromArgb returns a Color, which the implicit conversion wraps; channels outside 0..255
        /// throw rather than clamp.
        /// </summary>
        public static ZuColor FromARGB(int alpha, int red, int green, int blue) { return Color.FromArgb(alpha, red, green, blue); }
        /// <summary>
        /// Unlike the int overload, the floats widen to double and go through the clamping
        /// constructor, so they are fractions from 0 to 1.
        /// </summary>
        public static ZuColor FromARGB(float alpha, float red, float green, float blue) { return new ZuColor(alpha, red, green, blue); }

        /// <summary>Same alpha, with the luminance (0.299 R + 0.587 G + 0.114 B) in all three channels.</summary>
        public ZuColor GetGrayScale()
        {
            // The weights sum to 1, so l stays within 0..255. For pure red (255, 0, 0), l is
            // 76.245, which rounds to 76.
            int l = (int)Math.Round(0.299 * color.R + 0.587 * color.G + 0.114 * color.B);
            return Color.FromArgb(color.A, l, l, l);
        }

        /// <summary>Holds nothing to free; kept for callers that release the colours they made.</summary>
        public void Dispose() { }

        /// <summary>
        /// A null ZuColor becomes Color.Empty rather than throwing.
        /// </summary>
        public static implicit operator Color(ZuColor c) { return c == null ? Color.Empty : c.color; }
        /// <summary>
        /// Each conversion makes a new object, so every read of a named colour below returns a
        /// fresh instance; compare them with == rather than by reference.
        /// </summary>
        public static implicit operator ZuColor(Color c) { return new ZuColor(c); }
        public static bool operator ==(ZuColor a, ZuColor b)
        {
            // This also returns true when both sides are null.
            if (ReferenceEquals(a, b)) return true;
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return false;
            // ToArgb ignores a colour's name, so Color.Red and FromArgb(255, 0, 0) are equal here
            // even though Color.Equals would tell them apart.
            return a.color.ToArgb() == b.color.ToArgb();
        }
        public static bool operator !=(ZuColor a, ZuColor b) { return !(a == b); }
        /// <summary>
        /// Defers to ==, so Equals and the operator always agree.
        /// </summary>
        public override bool Equals(object obj) { return obj is ZuColor && this == (ZuColor)obj; }
        /// <summary>
        /// Hashes the same ARGB value that equality compares, so equal colours hash alike.
        /// </summary>
        public override int GetHashCode() { return color.ToArgb(); }
        public override string ToString() { return color.ToString(); }

        /// <summary>The window background, the system's control colour.</summary>
        public static ZuColor DefaultGUIBackgroundColor { get { return System.Drawing.SystemColors.Control; } }
        /// <summary>
        /// Empty's ARGB value is 0, so by == it equals any colour whose four channels are 0.
        /// </summary>
        public static ZuColor Empty { get { return Color.Empty; } }
        public static ZuColor Black { get { return Color.Black; } }
        public static ZuColor Blue { get { return Color.Blue; } }
        public static ZuColor Brown { get { return Color.Brown; } }
        public static ZuColor CadetBlue { get { return Color.CadetBlue; } }
        public static ZuColor Chocolate { get { return Color.Chocolate; } }
        public static ZuColor CornflowerBlue { get { return Color.CornflowerBlue; } }
        public static ZuColor Cyan { get { return Color.Cyan; } }
        public static ZuColor DarkBlue { get { return Color.DarkBlue; } }
        public static ZuColor DarkCyan { get { return Color.DarkCyan; } }
        public static ZuColor DarkGray { get { return Color.DarkGray; } }
        public static ZuColor DarkGreen { get { return Color.DarkGreen; } }
        public static ZuColor DarkSlateGray { get { return Color.DarkSlateGray; } }
        public static ZuColor DarkViolet { get { return Color.DarkViolet; } }
        public static ZuColor Gray { get { return Color.Gray; } }
        public static ZuColor Green { get { return Color.Green; } }
        public static ZuColor HotPink { get { return Color.HotPink; } }
        public static ZuColor IndianRed { get { return Color.IndianRed; } }
        public static ZuColor LawnGreen { get { return Color.LawnGreen; } }
        public static ZuColor LemonChiffon { get { return Color.LemonChiffon; } }
        public static ZuColor LightBlue { get { return Color.LightBlue; } }
        public static ZuColor LimeGreen { get { return Color.LimeGreen; } }
        public static ZuColor Orange { get { return Color.Orange; } }
        public static ZuColor Pink { get { return Color.Pink; } }
        public static ZuColor Purple { get { return Color.Purple; } }
        public static ZuColor Red { get { return Color.Red; } }
        public static ZuColor SkyBlue { get { return Color.SkyBlue; } }
        public static ZuColor White { get { return Color.White; } }
        public static ZuColor Yellow { get { return Color.Yellow; } }
        public static ZuColor YellowGreen { get { return Color.YellowGreen; } }

        // WPF members last (see Geometry.cs).
        public ZuColor(System.Windows.Media.Color c) : this(Color.FromArgb(c.A, c.R, c.G, c.B)) { }
        /// <summary>
        /// Builds a new WPF colour from the four byte channels on each read.
        /// </summary>
        public System.Windows.Media.Color BaseColor { get { return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B); } }
    }
}
