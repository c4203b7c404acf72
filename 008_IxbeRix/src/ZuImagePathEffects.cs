/*
 * Renders a GraphicsPath as a layered bitmap: optional outer bevel, drop shadow, a fill with
 * optional inner glow, optional inner bevel and optional stroke, composed in that order by
 * CombinedImage. Each layer is built lazily on first read and held in its own field. CombinedImage
 * and InnerBevelImage first ask CachedImages.CachedImages for an image under a key made from the
 * path points and every setting. Settings are public members that don't discard cached layers, so
 * after changing them ClearImages (or OuterBevelDirection's setter) must run before the next read.
 * The Path setter derives Bounds and HitPath from the stroke and trim values current at that
 * moment.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.Diagnostics;

namespace IxbeRix {
    public class ZuImagePathEffects {
        public enum FillType { Solid, Gradient };
        /// <summary>
        /// Shared with the caller: MainImage shifts it in place while drawing, and Dispose disposes
        /// it.
        /// </summary>
        private GraphicsPath _path;
        /// <summary>
        /// Copy of _path moved by StrokOffset minus the left/top trims; CombinedImage draws the
        /// stroke along it.
        /// </summary>
        private GraphicsPath _hitPath;
        private Rectangle _bounds;
        /// <summary>
        /// Rectangle.Empty means "take it from the path": the Path setter fills it only while it is
        /// still Empty, so a value set before Path is kept.
        /// </summary>
        public Rectangle GradientFillBounds = Rectangle.Empty;
        public bool ShowOuterBevel;
        private BevelDirection outerBevelDir = BevelDirection.Down;
        public int OuterBevelDepth = 2;
        public int OuterBevelBlurSize = 3;
        public double OuterBevelBlurAmount = 0.9;
        public bool ShowDropShadow;
        /// <summary>
        /// Backing value for DropShadowDistance, which reads 0 while ShowDropShadow is false; the
        /// ID key uses this raw value.
        /// </summary>
        public int dropShadowDistantnce = 5;
        public int DropShadowBlurSize = 7;
        public double DropShadowBlurAmount = 3.2;
        public bool ShowFill = true;
        public FillType FillColorType = FillType.Gradient;
        public Color FillGradientColor1 = Color.White;
        public Color FillGradientColor2 = Color.Red;
        public Color SolidFillColor = Color.White;
        public bool ShowInnerGlow = true;
        public Color InnerGlowColor = Color.FromArgb(100, 0, 0);
        public int InnerGlowWidth = 6;
        public int InnerGlowBlurrSize = 5;
        public double InnerGlowBlurrAmount = 2;
        public bool ShowInnerBevel;
        public BevelDirection InnerBevelDirection = BevelDirection.Down;
        public int InnerBevelWidth = 7;
        public int InnerBevelDepth = 2;
        public int InnerBevelBlurrSize = 5;
        public double InnerBevelBlurrAmount = 2;
        /// <summary>
        /// Trims cut pixels from the combined image: they shrink its size and shift every layer up
        /// and left.
        /// </summary>
        public int LeftTrim;
        public int RightTrim;
        public int TopTrim;
        public int BottomTrim;
        /// <summary>
        /// Lazily built layer bitmaps; null means not built yet.
        /// </summary>
        private Bitmap _outerBevel;
        private Bitmap _dropShadowImage;
        private Bitmap _mainImage;
        private Bitmap _innerBevel;
        private Bitmap _combinedImage;
        /// <summary>
        /// Kept even when the stroke is hidden; StrokeWidth reads 0 then.
        /// </summary>
        private float strokeWidth = 3f;
        public bool ShowStroke;
        public Color StrokeColour = Color.Black;
        
        public enum BevelDirection {Up,Down};
        /// <summary>
        /// Field initializers have run, but ShowStroke and the trims are still at their defaults
        /// here, so the hit path gets no offset; set those and assign Path again if they matter.
        /// </summary>
        public ZuImagePathEffects(GraphicsPath path) {
            this.Path = path;
        }

        public ZuImagePathEffects() { }

        public GraphicsPath Path{
            get{return _path;}
            set{
                _path = value;
                RectangleF rect = _path.GetBounds();
                // Each part is rounded up, with the size padded by one first: Left 2.3 and Width
                // 10.2 become Left 3 and Width 12. A null value throws at GetBounds.
                _bounds = new Rectangle((int)Math.Ceiling(rect.Left), (int)Math.Ceiling(rect.Top), (int)Math.Ceiling(rect.Width+1), (int)Math.Ceiling(rect.Height+1));

                if (GradientFillBounds == Rectangle.Empty) {
                    GradientFillBounds = this._bounds;
                }

                // The hit path uses StrokOffset and the trims as they are now; later changes to
                // them don't move it until Path is set again.
                _hitPath = (GraphicsPath)this.Path.Clone();
                Matrix trans = new Matrix();
                trans.Reset();
                trans.Translate(StrokOffset - LeftTrim, StrokOffset - TopTrim);
                _hitPath.Transform(trans);
                
                trans.Dispose();
            }
            
        }
        public GraphicsPath HitPath {
            get { return _hitPath; }
        }
        public Rectangle Bounds { get { return _bounds; } }

        public BevelDirection OuterBevelDirection {
            get { return outerBevelDir; }
            // Only this setting discards the outer bevel and combined image, so both are rebuilt
            // with the new direction on the next read.
            set {
                outerBevelDir = value;
                if (_outerBevel != null)
                    _outerBevel.Dispose();
                if (_combinedImage != null)
                    _combinedImage.Dispose();
                _combinedImage = null;
                _outerBevel = null;
            }
        }
        /// <summary>
        /// Margin the outer bevel needs around the shape: depth plus blur size, 2 + 3 = 5 by
        /// default, or 0 when hidden.
        /// </summary>
        public int OuterBevelOffset {
            get {
                int val = 0;
                if (ShowOuterBevel)
                    val += OuterBevelDepth + OuterBevelBlurSize;

                return val;
            }
        }
        public int DropShadowDistance {
            get {
                if (ShowDropShadow)
                    return dropShadowDistantnce;
                else
                    return 0;
            }
            set { dropShadowDistantnce = value; }
        }
        /// <summary>
        /// Extra width and height for the shadow: distance plus blur size (5 + 7 = 12 by default),
        /// added on the right and bottom only.
        /// </summary>
        public int DropShadowOffset {
            get {
                int val = 0;
                if (ShowDropShadow)
                    val += DropShadowDistance + DropShadowBlurSize;
                return val;
            }
        }
        public float StrokeWidth {
            get {
                if (ShowStroke == false) return 0;
                return strokeWidth;
            }
            set {
                strokeWidth = value;
            }
        }
        /// <summary>
        /// Whole-pixel margin for the stroke: the ceiling of StrokeWidth, so 3f gives 3, or 0 when
        /// ShowStroke is false.
        /// </summary>
        public int StrokOffset {
            get {
                int val = 0;
                if (ShowStroke == true) {
                    val += (int)Math.Ceiling(StrokeWidth);
                }
                return val;
            }
        }

        /// <summary>
        /// Fixed values applied by ApplyInterfaceStyle.
        /// </summary>
        public static Rectangle InterfaceGradientFillBounds {
            get { return new Rectangle(0, 0, 350, 430); }
        }
        public static Color InterfaceFillColor1 {
            get { return Color.FromArgb(223, 223, 223); }
        }
        public static Color InterfaceFillColor2 {
            get { return Color.FromArgb(127, 127, 127); }
        }
        
        /// <summary>
        /// Key for the external inner bevel cache; it depends on every setting in
        /// CombinedImageIDString.
        /// </summary>
        public string InnerBevelImageIDString {
            get {
                return "inBev" + CombinedImageIDString;
            }
        }

        /// <summary>
        /// Builds a cache key from the integer parts of every path point and each setting, joined
        /// without separators. It then strips punctuation and halves the key until it is at most
        /// 100 characters.
        /// </summary>
        public string CombinedImageIDString {
            get {
                string val = "";
                if (_path != null) {
                    // Each point adds its truncated X digits then its Y digits, so a long path
                    // alone can exceed 100 characters.
                    foreach (PointF p in _path.PathPoints) {
                        val += ((int)p.X).ToString() + ((int)p.Y).ToString();
                    }
                }
                
                string com = "";
                val += GradientFillBounds.X.ToString() + com;
                val += GradientFillBounds.Y.ToString() + com;
                val += GradientFillBounds.Width.ToString() + com;
                val += GradientFillBounds.Height.ToString() + com;
                val += ShowOuterBevel.ToString() + com;
                val += outerBevelDir.ToString() + com;
                val += OuterBevelDirection.ToString() + com;
                val += OuterBevelDepth.ToString() + com;
                val += OuterBevelBlurSize.ToString() + com;
                val += OuterBevelOffset.ToString() + com;
                val += OuterBevelBlurAmount.ToString() + com;
                val += dropShadowDistantnce.ToString() + com;
                val += DropShadowBlurSize.ToString() + com;
                val += DropShadowOffset.ToString() + com;
                val += DropShadowBlurAmount.ToString() + com;
                val += ShowFill.ToString() + com;
                val += FillColorType.ToString() + com;
                val += FillGradientColor1.ToString() + com;
                val += FillGradientColor2.ToString() + com;
                val += SolidFillColor.ToString() + com;
                val += ShowInnerGlow.ToString() + com;
                val += InnerGlowColor.ToString() + com;
                val += InnerGlowWidth.ToString() + com;
                val += InnerGlowBlurrSize.ToString() + com;
                val += InnerGlowBlurrAmount.ToString() + com;
                val += ShowInnerBevel.ToString() + com;
                val += InnerBevelDirection.ToString() + com;
                val += InnerBevelWidth.ToString() + com;
                val += InnerBevelDepth.ToString() + com;
                val += InnerBevelBlurrSize.ToString() + com;
                val += InnerBevelBlurrAmount.ToString() + com;
                val += LeftTrim.ToString() + com;
                val += RightTrim.ToString() + com;
                val += LeftTrim.ToString() + com;
                val += TopTrim.ToString()+ com;
                val += BottomTrim.ToString() + com;
                val += ShowStroke.ToString() + com;
                val += StrokeWidth.ToString() + com;
                val += StrokeColour.ToString() + com;
                val += StrokOffset.ToString() + com;
                val += ShowStroke.ToString() + com;

                // Strips the brackets, equals signs and commas that Color.ToString adds, plus
                // spaces, dots and minus signs.
                val = this.ProcessString(val);
                val = this.ShorternString(val);                

                val = "m" + val;
                return val;
            }
        }

        private string ProcessString(string s) {
            string retrn = "";
            for (int i = 0; i < s.Length; i++) {
                if (s[i] != '=' && s[i] != '[' & s[i] != ']' && s[i] != '-' && s[i] != ',' && s[i] != ' ' && s[i] != '.')
                    retrn += s[i];
            }

            return retrn;
        }

        /// <summary>
        /// Each pass keeps the characters at even indices (the extra i++ skips the odd one), so
        /// length n becomes ceil(n/2). It recurses while the length is over 100: 250, then 125,
        /// then 63.
        /// </summary>
        private string ShorternString(string s) {
            if (s.Length > 100) {
                string st = "";
                for (int i = 0; i < s.Length; i++) {
                    if (i % 2 == 0) {
                        st += s[i];
                        i++;
                    }
                }
                s = st;
                return ShorternString(s);
            } else {
                return s;
            }

            
        }
        
        /// <summary>
        /// Draws the shape twice, offset by (0.7·depth, depth) and then by the opposite amount, in
        /// light and dark 200-alpha fills whose order depends on OuterBevelDirection, then blurs.
        /// The bitmap is the bounds plus OuterBevelOffset on every side.
        /// </summary>
        private Bitmap OuterBevelImage {
            get {
                if (_outerBevel != null)
                    return _outerBevel;

                _outerBevel = new Bitmap(Bounds.Width + OuterBevelOffset*2, Bounds.Height + OuterBevelOffset*2, PixelFormat.Format32bppArgb);
                Graphics g = Graphics.FromImage(_outerBevel);
                g.CompositingQuality = CompositingQuality.HighQuality;
                g.SmoothingMode = SmoothingMode.HighQuality;
                
                
                GraphicsPath path = new GraphicsPath();
                path.AddPath(Path, true);
                Matrix trans = new Matrix();

                // First moves the shape into the margin, then shifts it down-right by the depth;
                // depth 2 puts this copy at +1.4, +2.
                trans.Translate(OuterBevelOffset, OuterBevelOffset);
                path.Transform(trans);
                trans.Reset();
                trans.Translate((float)OuterBevelDepth*0.7f, (float)OuterBevelDepth);
                path.Transform(trans);
                using (SolidBrush upBrush = new SolidBrush(Color.FromArgb(200, 255, 255, 255)))
                using (SolidBrush downBrush = new SolidBrush(Color.FromArgb(200, 0, 0, 0)))
                {
                    if (OuterBevelDirection == BevelDirection.Down)
                        g.FillPath(upBrush, path);
                    else
                        g.FillPath(downBrush, path);
                    trans.Reset();
                    // Moving back by twice the shift puts the second copy at -1.4, -2 relative to
                    // the margin position; it is painted over the first where they overlap.
                    trans.Translate(-((float)OuterBevelDepth * 0.7f*2), -((float)OuterBevelDepth * 2));
                    path.Transform(trans);
                    if (OuterBevelDirection == BevelDirection.Down)
                        g.FillPath(downBrush, path);
                    else
                        g.FillPath(upBrush, path);

                }

                trans.Reset();
                path.Dispose();

                // Without a fill, SourceCopy with a transparent brush erases the shape's own area,
                // so only the bevel rims around it remain before the blur.
                if (!ShowFill) {
                    path = new GraphicsPath();
                    path.AddPath(Path, true);
                    trans.Translate(OuterBevelOffset, OuterBevelOffset);

                    path.Transform(trans);
                    g.CompositingMode = CompositingMode.SourceCopy;
                    g.FillPath(Brushes.Transparent, path);
                }
                
                trans.Dispose();
                path.Dispose();
                g.Dispose();
                    
                
                ZuPixelWriter.GaussianBlur(_outerBevel, OuterBevelBlurAmount, OuterBevelBlurSize);
                
                

                return _outerBevel;
            }

           
        }

        /// <summary>
        /// Fills the shape shifted by DropShadowDistance in 100-alpha black, then blurs. The bitmap
        /// grows by DropShadowOffset only on the right and bottom, leaving room for the shift and
        /// the blur.
        /// </summary>
        private Bitmap DropShadowImage {
            get {
                if (_dropShadowImage != null)
                    return _dropShadowImage;

                _dropShadowImage = new Bitmap(Bounds.Width + DropShadowOffset, Bounds.Height + DropShadowOffset, PixelFormat.Format32bppArgb);
                Graphics g = Graphics.FromImage(_dropShadowImage);
                g.CompositingQuality = CompositingQuality.HighQuality;
                g.SmoothingMode = SmoothingMode.HighQuality;

                GraphicsPath path = new GraphicsPath();
                path.AddPath(Path, true);
                Matrix trans = new Matrix();
                trans.Translate(DropShadowDistance, DropShadowDistance);

                path.Transform(trans);

                using (SolidBrush shadowBrush = new SolidBrush(Color.FromArgb(100, 0, 0, 0)))
                g.FillPath(shadowBrush, path);

                g.Dispose();
                path.Dispose();
                trans.Dispose();

                ZuPixelWriter.GaussianBlur(_dropShadowImage, DropShadowBlurAmount, DropShadowBlurSize);
                
                
                

                return _dropShadowImage;
            }
            
        }

        /// <summary>
        /// Builds the optional glow first, then fills the shape in a bitmap padded by StrokOffset
        /// on every side and merges the glow in with ZuPixelWriter.DrawImageMasked.
        /// </summary>
        private Bitmap MainImage {
            get {
                if (_mainImage != null)
                    return _mainImage;

                Bitmap btm = null;
                // The glow is the shape's outline drawn with an InnerGlowWidth pen and blurred, on
                // a bitmap the size of Bounds with no stroke padding.
                if (ShowInnerGlow) {
                    Rectangle p = this.Bounds;
                    btm = new Bitmap(p.Width, Bounds.Height, PixelFormat.Format32bppArgb);
                    Graphics g = Graphics.FromImage(btm);
                    g.CompositingQuality = CompositingQuality.HighQuality;
                    g.SmoothingMode = SmoothingMode.HighQuality;
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;


                    using (Pen glowPen = new Pen(InnerGlowColor, InnerGlowWidth))
                    g.DrawPath(glowPen, Path);

                    ZuPixelWriter.GaussianBlur(btm, InnerGlowBlurrAmount, InnerGlowBlurrSize);
                    g.Dispose();
                }

                _mainImage = new Bitmap(Bounds.Width + StrokOffset*2, Bounds.Height + StrokOffset*2, PixelFormat.Format32bppArgb);
                Graphics grph = Graphics.FromImage(_mainImage);
                grph.CompositingQuality = CompositingQuality.HighQuality;
                grph.SmoothingMode = SmoothingMode.AntiAlias;

                Matrix mtrx = new Matrix();
                mtrx.Translate(StrokOffset, StrokOffset);
                // Path itself is moved by StrokOffset for the fill and moved back below; an
                // exception in between leaves the shared path shifted.
                Path.Transform(mtrx);
                mtrx.Reset();

                if (ShowFill) {
                    if (FillColorType == FillType.Gradient) {
                        Rectangle fillBounds = GradientFillBounds;
                        fillBounds.Offset(StrokOffset, StrokOffset);
                        // Angle 90 runs the gradient top to bottom, Color1 to Color2, over
                        // GradientFillBounds moved by the same stroke offset as the path.
                        using (LinearGradientBrush bt = new LinearGradientBrush(fillBounds, FillGradientColor1, FillGradientColor2, 90, false))
                        grph.FillPath(bt, Path);
                    } else {
                        using (SolidBrush bt = new SolidBrush(SolidFillColor))
                        grph.FillPath(bt, Path);
                    }
                }

                if (ShowInnerGlow && btm != null) {
                    ZuPixelWriter.DrawImageMasked(_mainImage, btm, true);
                }
                mtrx.Translate(-StrokOffset, -StrokOffset);
                Path.Transform(mtrx);
                mtrx.Reset();

                mtrx.Dispose();
                if (btm != null)
                    btm.Dispose();
                grph.Dispose();

                return _mainImage;
            }


        }
        
        /// <summary>
        /// Public and cached like the other layers, but looked up by InnerBevelImageIDString first;
        /// ClearImages doesn't release it.
        /// </summary>
        public Bitmap InnerBevelImage {
            get {
                if (_innerBevel != null)
                    return _innerBevel;

                _innerBevel = (Bitmap)CachedImages.CachedImages.GetImage(this.InnerBevelImageIDString);
                if (_innerBevel != null)
                    return _innerBevel;

                // Places the shape inside the outer bevel and stroke margins, so it lines up when
                // CombinedImage draws this layer at the trim origin.
                int offset = 0;
                offset = OuterBevelOffset + StrokOffset;


                Rectangle p = this.Bounds;
                Bitmap btm = new Bitmap(p.Width + offset, Bounds.Height + offset, PixelFormat.Format32bppArgb);
                Graphics g = Graphics.FromImage(btm);
                g.CompositingQuality = CompositingQuality.HighQuality;
                g.SmoothingMode = SmoothingMode.HighQuality;
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;


                GraphicsPath inPath = new GraphicsPath();
                inPath.AddPath(Path, true);
                Matrix ofset = new Matrix();

                ofset.Translate(offset, offset);
                inPath.Transform(ofset);
                ofset.Reset();
                ofset.Translate(InnerBevelDepth, InnerBevelDepth);
                inPath.Transform(ofset);
                ofset.Reset();


                // upColor is the 190-alpha black and downColor the 190-alpha white; Down clears
                // with upColor first.
                Color upColor = Color.FromArgb(190, 0, 0, 0);
                Color downColor = Color.FromArgb(190, 255, 255, 255);

                // The shape is moved by +InnerBevelDepth and everything outside it is cleared to
                // one colour. It is then moved to -InnerBevelDepth and everything outside that is
                // cleared to the other colour. Only the area inside the second copy but outside
                // the first keeps the first colour, and the area inside both stays transparent.
                g.SetClip(inPath, CombineMode.Exclude);
                if (InnerBevelDirection == BevelDirection.Down) {
                    g.Clear(upColor);
                } else {
                    g.Clear(downColor);
                }


                g.ResetClip();
                ofset.Translate(-InnerBevelDepth * 2, -InnerBevelDepth * 2);
                inPath.Transform(ofset);
                ofset.Reset();
                g.SetClip(inPath, CombineMode.Exclude);

                if (InnerBevelDirection == BevelDirection.Down) {
                    g.Clear(downColor);
                } else {
                    g.Clear(upColor);
                }

                g.ResetClip();
                ZuPixelWriter.GaussianBlur(btm, InnerBevelBlurrAmount, InnerBevelBlurrSize);
                g.Dispose();
                inPath.Dispose();
                ofset.Dispose();

                
                // A fresh copy at the same offset, without the depth shift, is filled solid and
                // combined with the blurred strips through DrawImageMasked.
                inPath = new GraphicsPath();
                inPath.AddPath(Path, true);
                ofset = new Matrix();
                ofset.Translate(offset, offset);
                inPath.Transform(ofset);
                _innerBevel = new Bitmap(Bounds.Width + offset, Bounds.Height + offset, PixelFormat.Format32bppArgb);
                Graphics g2 = Graphics.FromImage(_innerBevel);
                g2.CompositingQuality = CompositingQuality.HighQuality;
                g2.SmoothingMode = SmoothingMode.HighQuality;
                g2.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g2.FillPath(Brushes.Yellow, inPath);

                g2.Dispose();

                ZuPixelWriter.DrawImageMasked(_innerBevel, btm, false);
                inPath.Dispose();
                btm.Dispose();


                return _innerBevel;
            }
        }

        /// <summary>
        /// Reports true when LicenseManager is in design-time mode or the process name, compared in
        /// upper case, is DEVENV.
        /// </summary>
        public static bool IsInDesignMode() {
            bool designMode = false;
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime) {
                designMode = true;
            } else if (System.Diagnostics.Process.GetCurrentProcess().ProcessName.ToUpper().Equals("DEVENV")) {
                designMode = true;
            }
            return designMode;
        }
        /// <summary>
        /// Drops the combined, main, outer bevel and shadow bitmaps so the next CombinedImage read
        /// rebuilds them; the inner bevel is kept.
        /// </summary>
        public void ClearImages() {
            if (_combinedImage != null)
                _combinedImage.Dispose();
            _combinedImage = null;
            
            if (_mainImage != null)
                _mainImage.Dispose();
            _mainImage = null;
            if (_outerBevel != null)
                _outerBevel.Dispose();
            _outerBevel = null;
            if (_dropShadowImage != null)
                _dropShadowImage.Dispose();
            _dropShadowImage = null;
        }
        /// <summary>
        /// Sizes the canvas from MainImage, so reading it builds that layer first. The size is
        /// MainImage minus the trims, plus both margins on each side and the shadow margin. For
        /// example, Bounds 100×50 with only the drop shadow shown gives 100 + 12 by 50 + 12, which
        /// is 112×62.
        /// </summary>
        public Bitmap CombinedImage {
            get {
                if (_combinedImage != null)
                    return _combinedImage;

                _combinedImage = (Bitmap)CachedImages.CachedImages.GetImage(this.CombinedImageIDString);
                if (_combinedImage != null)
                    return _combinedImage;

                _combinedImage = new Bitmap(MainImage.Width - (LeftTrim + RightTrim) + (OuterBevelOffset + StrokOffset) * 2 + DropShadowOffset, MainImage.Height - (TopTrim + BottomTrim) + (OuterBevelOffset + StrokOffset) * 2 + DropShadowOffset, PixelFormat.Format32bppArgb);
                Graphics g = Graphics.FromImage(_combinedImage);
                g.CompositingQuality = CompositingQuality.HighQuality;
                g.SmoothingMode = SmoothingMode.AntiAlias;
                int placeX = -LeftTrim;
                int placeY = -TopTrim;
                if (ShowOuterBevel)
                    g.DrawImage(OuterBevelImage, placeX, placeY);
                // The shadow image already carries its DropShadowDistance shift inside. Adding and
                // then removing the distance leaves it and the main image at the same place,
                // OuterBevelOffset in from the trim origin.
                placeX += OuterBevelOffset + DropShadowDistance;
                placeY += OuterBevelOffset + DropShadowDistance;
                if (ShowDropShadow)
                    g.DrawImage(DropShadowImage, placeX - DropShadowDistance, placeY - DropShadowDistance);


                placeX -= DropShadowDistance;
                placeY -= DropShadowDistance;
                g.DrawImage(MainImage, placeX, placeY);
                // The inner bevel has its own margin built in, so it goes at the trim origin like
                // the outer bevel.
                if (ShowInnerBevel)
                    g.DrawImage(InnerBevelImage, -LeftTrim, -TopTrim);

                // Outset alignment draws the stroke outside the hit path's outline, which is
                // already moved by StrokOffset and the trims.
                if (ShowStroke) {
                    using (Pen pnen = new Pen(StrokeColour, StrokeWidth)) {
                        pnen.Alignment = PenAlignment.Outset;
                        g.DrawPath(pnen, _hitPath);
                    }
                }
                g.Dispose();
                return _combinedImage;
            }
        }

        /// <summary>
        /// Changes settings only: images already built keep the old look until ClearImages runs.
        /// GradientFillBounds set here is kept by a later Path assignment.
        /// </summary>
        public void ApplyInterfaceStyle() {
            InnerGlowBlurrAmount = 3;
            InnerGlowWidth = 9;
            InnerGlowBlurrSize = 11;
            ShowOuterBevel = false;
            InnerGlowColor = Color.FromArgb(98, 98, 98);
            FillGradientColor1 = InterfaceFillColor1;
            FillGradientColor2 = InterfaceFillColor2;
            GradientFillBounds = InterfaceGradientFillBounds;
        }

        /// <summary>
        /// Disposes every cached bitmap plus both paths, including the GraphicsPath the caller
        /// passed in, and nulls the fields. After this, reading a layer needs a new Path.
        /// </summary>
        public void Dispose() {
            if (_dropShadowImage != null)
                _dropShadowImage.Dispose();
            if (_innerBevel != null)
                _innerBevel.Dispose();
            if (_mainImage != null)
                _mainImage.Dispose();
            if (_outerBevel != null)
                _outerBevel.Dispose();
            if (_path != null)
                _path.Dispose();
            if (_hitPath != null)
                _hitPath.Dispose();
            if (_combinedImage != null)
                _combinedImage.Dispose();
            _combinedImage = null;
            _dropShadowImage = null;
            _innerBevel = null;
            _hitPath = null;
            _mainImage = null;
            _outerBevel = null;
            _path = null;
        }
    }   
}
