using System;
using System.Collections.Generic;

namespace ZuGraphics
{
    /// <summary>
    /// IxbeRix's chroma key as the views read it: every member reads the key it was made from.
    /// </summary>
    public class ChromaKey
    {
        readonly IxbeRix.ChromaKey key;

        public ChromaKey(IxbeRix.ChromaKey key) { this.key = key; }

        public Guid ID { get { return key.ID; } }
        public ZuColor KeyColour { get { return key.KeyColour; } }
        public int Tolerance { get { return key.Tolerance; } }
        public int Maximum { get { return key.Maximum; } }
        public bool Preserve { get { return key.Preserve; } }

        public static implicit operator IxbeRix.ChromaKey(ChromaKey k) { return k == null ? null : k.key; }
        public static implicit operator ChromaKey(IxbeRix.ChromaKey k) { return k == null ? null : new ChromaKey(k); }
    }

    /// <summary>
    /// The brush shapes a user can pick. Circle and Square have IxbeRix.ZuBrush.BrushShape's
    /// values.
    /// </summary>
    public static class ZuBrush
    {
        public enum BrushShape { Circle, Square, Triangle }
    }

    /// <summary>
    /// IxbeRix's speech bubble as the title views handle it. Two are equal when they stand for
    /// the same bubble.
    /// </summary>
    public class ZuSpeechBubble
    {
        readonly IxbeRix.ZuSpeechBubble bubble;

        public ZuSpeechBubble(IxbeRix.ZuSpeechBubble bubble) { this.bubble = bubble; }

        /// <summary>
        /// IxbeRix's sample drawing at this size, null for a bubble without a shape. It draws its
        /// lines at its own width scale, so lineWidthScale is not applied.
        /// </summary>
        public CachedGraphics GetSampleImage(SizeF size, float lineWidthScale)
        {
            ZuImage sample = bubble.GetSampleImage(new System.Drawing.Size((int)size.Width, (int)size.Height));
            return sample == null ? null : new CachedGraphics(sample);
        }

        public override bool Equals(object obj) { var o = obj as ZuSpeechBubble; return o != null && bubble.Equals(o.bubble); }
        public override int GetHashCode() { return bubble.ID.GetHashCode(); }

        public static implicit operator IxbeRix.ZuSpeechBubble(ZuSpeechBubble b) { return b == null ? null : b.bubble; }
        public static implicit operator ZuSpeechBubble(IxbeRix.ZuSpeechBubble b) { return b == null ? null : new ZuSpeechBubble(b); }
    }

    /// <summary>
    /// IxbeRix's path effects drawn straight into a context: each call sets its effect and draws
    /// the path's combined image at the path's place.
    /// </summary>
    public class ZUPathEffects : IxbeRix.ZuImagePathEffects
    {
        readonly ZuGraphicsContext context;

        public ZUPathEffects(ZuPath path, ZuGraphicsContext context) : base(path) { this.context = context; }

        /// <summary>Fills the path with a gradient from top to bottom.</summary>
        public void FillGradient(ZuColor top, ZuColor bottom)
        {
            ShowFill = true;
            FillColorType = FillType.Gradient;
            FillGradientColor1 = top;
            FillGradientColor2 = bottom;
            ShowInnerGlow = false;
            DrawEffects();
        }

        /// <summary>Draws a glow of this width inside the path's edge, over the path's fill.</summary>
        public void DrawInnerGlow(ZuColor color, int width)
        {
            ShowInnerGlow = true;
            InnerGlowColor = color;
            InnerGlowWidth = width;
            DrawEffects();
        }

        void DrawEffects()
        {
            ClearImages();
            System.Drawing.Bitmap img = CombinedImage;
            int margin = OuterBevelOffset + StrokOffset;
            context.DrawImage(img, new RectangleF(Bounds.X - margin + LeftTrim, Bounds.Y - margin + TopTrim, img.Width, img.Height));
        }
    }

    /// <summary>A font kept as a System.Drawing font; Size is in points.</summary>
    public class ZuFont
    {
        readonly System.Drawing.Font font;

        public ZuFont(System.Drawing.Font font) { this.font = font; }

        public static ZuFont WithFontFamilyName(string familyName, double size) { return new System.Drawing.Font(familyName, (float)size); }

        public float Size { get { return font.Size; } }

        public static implicit operator System.Drawing.Font(ZuFont f) { return f == null ? null : f.font; }
        public static implicit operator ZuFont(System.Drawing.Font f) { return f == null ? null : new ZuFont(f); }

        // WPF members last (see Geometry.cs).
        public System.Windows.Media.FontFamily GetFontFamily() { return new System.Windows.Media.FontFamily(font.FontFamily.Name); }
    }

    /// <summary>Named only by an alias in PrideNix's test view; nothing uses it.</summary>
    public class Shape { }
}
