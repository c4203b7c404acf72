using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using ZuGraphicsWPF;

namespace ZuGraphics
{
    /// <summary>
    /// Draws either into its own bitmap (ForImage) with System.Drawing, or into a WPF
    /// DrawingContext handed in by a control's OnRender. Both take the same calls.
    /// </summary>
    public class ZuGraphicsContext
    {
        readonly Graphics g;
        readonly ZuImage image;
        // The WPF DrawingContext, kept as object so the bitmap mode never loads WPF.
        readonly object dc;
        // WPF mode: pushes still open, and the area the last SetClip left for gradients.
        int pushes;
        RectangleF area;
        readonly Stack<object> states = new Stack<object>();

        ZuGraphicsContext(ZuImage image)
        {
            this.image = image;
            g = Graphics.FromImage((Bitmap)image);
            g.SmoothingMode = SmoothingMode.AntiAlias;
        }

        /// <summary>A context drawing into a new transparent bitmap of this pixel size.</summary>
        public static ZuGraphicsContext ForImage(int width, int height)
        {
            return new ZuGraphicsContext(new Bitmap(width, height, PixelFormat.Format32bppArgb));
        }

        /// <summary>The bitmap drawn on; it outlives Dispose.</summary>
        public ZuImage UnderLyingImage { get { return image; } }
        /// <summary>The drawing so far; null for a WPF DrawingContext.</summary>
        public CachedGraphics cachedGraphics { get { return image == null ? null : new CachedGraphics(image); } }

        public void FillRectangle(ZuColor color, RectangleF rect)
        {
            using (var p = new GraphicsPath()) { p.AddRectangle(rect); Draw(color, null, 0, p); }
        }

        public void StrokeRectangle(ZuColor color, double width, RectangleF rect)
        {
            using (var p = new GraphicsPath()) { p.AddRectangle(rect); Draw(null, color, width, p); }
        }

        public void DrawLine(ZuColor color, double width, PointF from, PointF to)
        {
            using (var p = new GraphicsPath()) { p.AddLine(from, to); Draw(null, color, width, p); }
        }

        public void FillPath(ZuColor color, ZuPath path) { Draw(color, null, 0, path); }
        public void StrokePath(ZuColor color, double width, ZuPath path) { Draw(null, color, width, path); }

        void Draw(ZuColor fill, ZuColor stroke, double width, GraphicsPath path)
        {
            if (dc != null) { WpfDraw(fill, stroke, width, path); return; }
            if (fill != null) using (var b = new SolidBrush(fill)) g.FillPath(b, path);
            if (stroke != null) using (var p = new Pen(stroke, (float)width)) g.DrawPath(p, path);
        }

        /// <summary>
        /// Draws the image stretched onto dest. highQuality picks bicubic scaling and antiAlias
        /// half-pixel offsets in bitmap mode; WPF always scales smoothly.
        /// </summary>
        public void DrawImage(ZuImage img, RectangleF dest, bool highQuality = false, bool antiAlias = false)
        {
            if (dc != null) { WpfDrawImage(img, dest); return; }
            GraphicsState state = g.Save();
            g.InterpolationMode = highQuality ? InterpolationMode.HighQualityBicubic : InterpolationMode.Bilinear;
            g.PixelOffsetMode = antiAlias ? PixelOffsetMode.HighQuality : PixelOffsetMode.Default;
            g.DrawImage((Bitmap)img, (System.Drawing.RectangleF)dest);
            g.Restore(state);
        }

        /// <summary>Fills the clip area with a gradient running from start to end.</summary>
        public void DrawLinearGradient(ZuColor startColor, ZuColor endColor, PointF start, PointF end)
        {
            if (dc != null) { WpfDrawLinearGradient(startColor, endColor, start, end); return; }
            using (var b = new LinearGradientBrush(start, end, startColor, endColor))
                g.FillRectangle(b, g.VisibleClipBounds);
        }

        public void SetClip(RectangleF rect)
        {
            if (dc != null) WpfSetClip(rect);
            else g.SetClip(rect, CombineMode.Intersect);
        }

        public void TranslateTransform(double x, double y)
        {
            if (dc != null) WpfTranslate(x, y);
            else g.TranslateTransform((float)x, (float)y);
        }

        /// <summary>Saves the clip and transform; RestoreState brings back the last saved.</summary>
        public void SaveState()
        {
            if (dc != null) states.Push(Tuple.Create(pushes, area));
            else states.Push(g.Save());
        }

        public void RestoreState()
        {
            object state = states.Pop();
            if (dc == null) { g.Restore((GraphicsState)state); return; }
            var saved = (Tuple<int, RectangleF>)state;
            while (pushes > saved.Item1) WpfPop();
            area = saved.Item2;
        }

        /// <summary>Frees the drawing surface, not the image.</summary>
        public void Dispose()
        {
            if (g != null) g.Dispose();
        }

        // WPF members last (see Geometry.cs).
        public ZuGraphicsContext(System.Windows.Media.DrawingContext dc, RectangleF bounds)
        {
            this.dc = dc;
            area = bounds;
        }

        public static System.Windows.Media.Brush GetBrush(ZuColor color) { return Wpf.ToBrush(color); }

        System.Windows.Media.DrawingContext WpfContext { get { return (System.Windows.Media.DrawingContext)dc; } }

        void WpfDraw(ZuColor fill, ZuColor stroke, double width, GraphicsPath path)
        {
            var pen = stroke == null ? null : new System.Windows.Media.Pen(Wpf.ToBrush(stroke), width);
            WpfContext.DrawGeometry(Wpf.ToBrush(fill), pen, Wpf.ToGeometry(path));
        }

        void WpfDrawImage(ZuImage img, RectangleF dest) { WpfContext.DrawImage(img.Img, dest); }

        void WpfDrawLinearGradient(ZuColor startColor, ZuColor endColor, PointF start, PointF end)
        {
            var brush = new System.Windows.Media.LinearGradientBrush(startColor.BaseColor, endColor.BaseColor, start, end)
            {
                MappingMode = System.Windows.Media.BrushMappingMode.Absolute
            };
            WpfContext.DrawRectangle(brush, null, area);
        }

        void WpfSetClip(RectangleF rect)
        {
            WpfContext.PushClip(new System.Windows.Media.RectangleGeometry(rect));
            pushes++;
            area = rect;
        }

        void WpfTranslate(double x, double y)
        {
            WpfContext.PushTransform(new System.Windows.Media.TranslateTransform(x, y));
            pushes++;
        }

        void WpfPop()
        {
            WpfContext.Pop();
            pushes--;
        }
    }
}
