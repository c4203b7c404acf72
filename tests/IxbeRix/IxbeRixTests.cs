/*
 * Checks the IxbeRix imaging code on small in-memory bitmaps. The tests cover flood fill and brush
 * strokes, chroma-key distance and keying, magic-wand outlines (including a large area and a
 * hole), Gaussian blur weights, bevelled path effects and vector layers. The Editor subclass hands
 * ImageEditorBase a plain bitmap, so drawing results are read straight from that bitmap. RoundTrip
 * serializes and deserializes through BinaryFormatter so that paths, speech bubbles and layers can
 * be compared with, or reused from, their copies.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using IxbeRix;
using Xunit;

namespace Tests.IxbeRix
{
    public class IxbeRixTests
    {
        // An editor over a plain bitmap, joined to ZuPixelWriter the way 009's DrawingLayer is.
        class Editor : ImageEditorBase
        {
            Bitmap img;
            /// <summary>
            /// baseImageSize is taken from the bitmap, so the points the tests pass land on the
            /// same pixels they later read.
            /// </summary>
            public Editor(Bitmap b) { img = b; baseImageSize = b.Size; }
            protected override Bitmap theImage { get { return img; } set { img = value; } }
        }

        /// <summary>
        /// A 32bpp ARGB canvas keeps an alpha channel, which the keying and alpha-blur checks read
        /// back.
        /// </summary>
        static Bitmap Canvas(int w, int h, Color col)
        {
            Bitmap b = new Bitmap(w, h, PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(b)) g.Clear(col);
            return b;
        }

        /// <summary>
        /// The one-pixel black outline covers x 10..30 and y 10..25, enclosing a white interior of
        /// x 11..29 and y 11..24.
        /// </summary>
        static Bitmap BoxOnWhite()
        {
            Bitmap b = Canvas(40, 40, Color.White);
            using (Graphics g = Graphics.FromImage(b)) g.DrawRectangle(Pens.Black, 10, 10, 20, 15);
            return b;
        }

        /// <summary>
        /// The stream is rewound to 0 before Deserialize, which would otherwise start reading at
        /// the end of what was just written.
        /// </summary>
        static T RoundTrip<T>(T obj)
        {
            BinaryFormatter f = new BinaryFormatter();
            using (MemoryStream ms = new MemoryStream())
            {
                f.Serialize(ms, obj);
                ms.Position = 0;
                return (T)f.Deserialize(ms);
            }
        }

        [Fact]
        public void FloodFillStaysInsideTheBoxAndBrushLineIsDrawn()
        {
            using (Bitmap b = BoxOnWhite())
            {
                global::IxbeRix.ZuGraphics g = global::IxbeRix.ZuGraphics.FromImage(b);
                // Filling from inside the box reaches the interior corner (11, 24) but stops at
                // the black edge at x = 10, leaving the outside white at (5, 5) and (35, 35).
                g.Fill(Color.Red, new Point(20, 20), 10);
                g.Dispose();
                Assert.Equal(Color.Red.ToArgb(), b.GetPixel(20, 20).ToArgb());
                Assert.Equal(Color.Red.ToArgb(), b.GetPixel(11, 24).ToArgb());
                Assert.Equal(Color.Black.ToArgb(), b.GetPixel(10, 20).ToArgb());
                Assert.Equal(Color.White.ToArgb(), b.GetPixel(5, 5).ToArgb());
                Assert.Equal(Color.White.ToArgb(), b.GetPixel(35, 35).ToArgb());
            }
            using (Bitmap b = Canvas(40, 40, Color.White))
            {
                // A size-3 blue circle brush dragged along y = 20 should cover (20, 20) and leave
                // (20, 5), fifteen pixels away, white.
                ZuBrush brush = new ZuBrush(3, 0, Color.Blue, ZuBrush.BrushShape.Circle);
                new Editor(b).DrawLine(brush, new Point(5, 20), new Point(35, 20));
                Color on = b.GetPixel(20, 20), off = b.GetPixel(20, 5);
                // The stroke's centre is checked with bounds (blue above 200, red below 60) rather
                // than for exact blue.
                Assert.True(on.B > 200 && on.R < 60, on.ToString());
                Assert.Equal(Color.White.ToArgb(), off.ToArgb());
            }
        }

        [Fact]
        public void ChromaKeyMeasuresDistanceAndKeysOutTheGreen()
        {
            ChromaKey key = new ChromaKey();
            key.KeyColour = Color.FromArgb(0, 255, 0);
            Assert.Equal(0, key.GetColourDistance(0, 255, 0));
            Assert.Equal(80, key.GetColourDistance(255, 0, 0));
            // With tolerance 50, near-green (10, 240, 10) counts as the key and pure red does not.
            // The key's base colour is reported as Color.Green.
            key.Tolerance = 50;
            Assert.True(key.ColorWithInToleranceOfKey(10, 240, 10));
            Assert.False(key.ColorWithInToleranceOfKey(255, 0, 0));
            Assert.Equal(Color.Green, key.KeyBaseColour);

            // Left half green screen, right half red subject; keyed against a blurred copy as
            // ChromaEngine does.
            using (Bitmap img = Canvas(20, 10, Color.FromArgb(0, 255, 0)))
            {
                using (Graphics g = Graphics.FromImage(img)) g.FillRectangle(Brushes.Red, 10, 0, 10, 10);
                using (Bitmap blur = (Bitmap)img.Clone())
                {
                    BitmapFilter.GaussianBlur(blur, 4);
                    using (Bitmap keyed = ZuPixelWriter.ApplyChroma(img, blur, new[] { key }, true))
                    {
                        // Only pixels well inside each half are checked: x = 2 in the green half
                        // comes out fully transparent, and x = 17 in the red half stays opaque
                        // red. Near the border at x = 10, the blurred copy mixes both colours.
                        Assert.Equal(0, keyed.GetPixel(2, 5).A);
                        Assert.Equal(255, keyed.GetPixel(17, 5).A);
                        Assert.Equal(Color.Red.ToArgb(), keyed.GetPixel(17, 5).ToArgb());
                    }
                }
            }
        }

        [Fact]
        public void MagicWandPathFollowsTheBoxBorder()
        {
            using (Bitmap b = BoxOnWhite())
            {
                // The wand starts inside the box, so the path's bounds should sit on the outline
                // at 10, 10, 30 and 25, allowing about a pixel either way.
                GraphicsPath path = new Editor(b).MagicWandSelect(new Point(20, 20), b.Size, 10, global::IxbeRix.ZuGraphics.ResizeImageMode.Stretch);
                RectangleF r = path.GetBounds();
                Assert.InRange(r.Left, 9, 11.5);
                Assert.InRange(r.Top, 9, 11.5);
                Assert.InRange(r.Right, 29, 31);
                Assert.InRange(r.Bottom, 24, 26);
                Assert.True(path.IsVisible(20, 20));
                Assert.False(path.IsVisible(5, 5));
            }
        }

        [Fact]
        public void GaussianBlurSpreadsColourOrAlphaOnly()
        {
            using (Bitmap b = Canvas(5, 5, Color.Black))
            {
                b.SetPixel(2, 2, Color.White);
                // A lone white pixel on black shows the weights are truncated: 255 × 4 / 16 =
                // 63.75 gives 63, 255 × 2 / 16 gives 31, and 255 / 16 gives 15. (0, 0), two pixels
                // away, stays 0.
                Assert.True(BitmapFilter.GaussianBlur(b, 4));
                // weights 4 (centre), 2 (sides), 1 (corners) over 16
                Assert.Equal(63, b.GetPixel(2, 2).R);
                Assert.Equal(31, b.GetPixel(2, 1).G);
                Assert.Equal(15, b.GetPixel(1, 1).B);
                Assert.Equal(0, b.GetPixel(0, 0).R);
                // Alpha stays 255 because this call blurs colour only.
                Assert.Equal(255, b.GetPixel(1, 1).A);
            }
            using (Bitmap b = Canvas(5, 5, Color.FromArgb(0, 200, 0, 0)))
            {
                b.SetPixel(2, 2, Color.FromArgb(255, 200, 0, 0));
                // With the extra true argument, alpha is what spreads. A lone opaque pixel on a
                // transparent field gives the same 63 at the centre and 31 beside it.
                BitmapFilter.GaussianBlur(b, 4, true);
                Assert.Equal(63, b.GetPixel(2, 2).A);
                Assert.Equal(31, b.GetPixel(3, 2).A);
                Assert.InRange(b.GetPixel(2, 2).R, 196, 200); // libgdiplus keeps ARGB premultiplied
            }
        }

        [Fact]
        public void PathEffectsRenderABevelledPath()
        {
            GraphicsPath p = new GraphicsPath();
            p.AddEllipse(0, 0, 40, 30);
            // Renders the ellipse with a solid white fill and an inner bevel, with inner glow off.
            // All settings are made before CombinedImage is read.
            ZuImagePathEffects fx = new ZuImagePathEffects(p);
            fx.ShowInnerBevel = true;
            fx.FillColorType = ZuImagePathEffects.FillType.Solid;
            fx.SolidFillColor = Color.White;
            fx.ShowInnerGlow = false;
            Bitmap img = fx.CombinedImage;
            Assert.NotNull(fx.InnerBevelImage);
            Color centre = img.GetPixel(img.Width / 2, img.Height / 2);
            Assert.Equal(255, centre.A);
            Assert.Equal(0, img.GetPixel(1, 1).A);
            // The bevel shades the rim inside the edge, so it differs from the plain fill.
            int x = img.Width / 2, y = 0;
            while (img.GetPixel(x, y).A < 255) y++;
            // The loop stops y at the first fully opaque pixel down the centre column. One pixel
            // further in, inside the rim, the colour must differ from the centre's.
            Assert.NotEqual(centre.ToArgb(), img.GetPixel(x, y + 1).ToArgb());
            fx.Dispose();
        }

        [Fact]
        public void PathBuilderAndSpeechBubbleSurviveSerialization()
        {
            ZuPathBuilder pb = new ZuPathBuilder();
            // One line segment through (0, 0), (30, 0) and (30, 20), closed, gives a right-angled
            // triangle. The copy's RefreshPath runs before its points are compared with the
            // original's.
            pb.StartNewSegment(SegmentType.Line);
            pb.AddPointToCurrentSegment(new Point(0, 0));
            pb.AddPointToCurrentSegment(new Point(30, 0));
            pb.AddPointToCurrentSegment(new Point(30, 20));
            pb.CloseSegment(0);
            pb.RefreshPath();
            ZuPathBuilder pb2 = RoundTrip(pb);
            pb2.RefreshPath();
            Assert.Equal(pb.GraphicsPath.PathPoints, pb2.GraphicsPath.PathPoints);

            ZuSpeechBubble sb = new ZuSpeechBubble(new Point(5, 5), new Size(40, 20));
            sb.StartNewSegment(SegmentType.Curve);
            foreach (Point q in new[] { new Point(5, 5), new Point(45, 5), new Point(45, 25), new Point(20, 40) })
                sb.AddPointToCurrentSegment(q);
            sb.CloseSegment(0);
            sb.FillColor = Color.Yellow;
            // The bubble is filled yellow and flipped before serializing, so the copy must keep
            // both the fill and the flipped points.
            sb.FlipHorizontal();
            sb.RefreshPath();
            ZuSpeechBubble sb2 = RoundTrip(sb);
            sb2.RefreshPath();
            // The copy compares equal and keeps the same ID, fill colour and points, and it can
            // still render a sample image.
            Assert.Equal(sb, sb2);
            Assert.Equal(sb.ID, sb2.ID);
            Assert.Equal(Color.Yellow.ToArgb(), sb2.FillColor.ToArgb());
            Assert.Equal(sb.GraphicsPath.PathPoints, sb2.GraphicsPath.PathPoints);
            Assert.NotNull(sb2.GetSampleImage(new Size(50, 40)));
        }

        [Fact]
        public void MagicWandOnALargePlainAreaReturnsItsOutline()
        {
            // A plain 2000 x 2000 area gives an outline of about 8000 steps.
            using (Bitmap b = Canvas(2000, 2000, Color.White))
            {
                // The 1990–2002 width range leaves a few pixels of slack around the 2000-pixel
                // image.
                GraphicsPath path = new Editor(b).MagicWandSelect(new Point(1000, 1000), b.Size, 10, global::IxbeRix.ZuGraphics.ResizeImageMode.Stretch);
                Assert.True(path.IsVisible(1000, 1000));
                Assert.InRange(path.GetBounds().Width, 1990, 2002);
            }
        }

        [Fact]
        public void MagicWandCutsOutAHoleInTheSelection()
        {
            using (Bitmap b = BoxOnWhite())
            {
                using (Graphics g = Graphics.FromImage(b)) g.FillRectangle(Brushes.Black, 17, 15, 6, 5);
                // The black 6×5 block (x 17..22, y 15..19) sits inside the box and is not reached
                // from (12, 12). The path cuts it out, so (19, 17) is outside while the far corner
                // (28, 23) is inside.
                GraphicsPath path = new Editor(b).MagicWandSelect(new Point(12, 12), b.Size, 10, global::IxbeRix.ZuGraphics.ResizeImageMode.Stretch);
                Assert.True(path.IsVisible(12, 12));
                Assert.True(path.IsVisible(28, 23));
                Assert.False(path.IsVisible(19, 17));
            }
        }

        [Fact]
        public void GaussianBlurTakesAnEvenKernelSize()
        {
            using (Bitmap b = Canvas(9, 9, Color.Black))
            {
                b.SetPixel(4, 4, Color.White);
                // This blur takes 1.0 and an even kernel size of 4. It must still leave the centre
                // strictly between 0 and 255 and spread light to the neighbour at (3, 4).
                Assert.True(ZuPixelWriter.GaussianBlur(b, 1.0, 4));
                Assert.InRange(b.GetPixel(4, 4).R, 1, 254);
                Assert.True(b.GetPixel(3, 4).R > 0);
            }
        }

        [Fact]
        public void AutoDistanceOfAFullyTransparentImageReturns()
        {
            // A new ARGB bitmap is all transparent black, so no pixel can match the green key.
            using (Bitmap b = new Bitmap(20, 20, PixelFormat.Format32bppArgb))
            {
                ChromaKey key = new ChromaKey();
                key.KeyColour = Color.FromArgb(0, 255, 0);
                // The search runs on a task with a 10-second wait, so a search that never returns
                // fails this test instead of stalling the run. The result expected is 0.
                var search = System.Threading.Tasks.Task.Run(() => ZuPixelWriter.FindAutoDist(b, key));
                Assert.True(search.Wait(10000), "FindAutoDist did not return");
                Assert.Equal(0, search.Result);
            }
        }

        [Fact]
        public void SpeechBubbleFlipsUndoAfterReload()
        {
            ZuSpeechBubble sb = new ZuSpeechBubble(new Point(5, 5), new Size(40, 20));
            sb.StartNewSegment(SegmentType.Curve);
            foreach (Point q in new[] { new Point(5, 5), new Point(45, 5), new Point(45, 25), new Point(20, 40) })
                sb.AddPointToCurrentSegment(q);
            sb.CloseSegment(0);
            sb.RefreshPath();
            PointF[] plain = sb.GraphicsPath.PathPoints;
            // Flips are applied horizontal then vertical. On the reloaded copy they are undone in
            // reverse order, which must bring back the points saved before flipping.
            sb.FlipHorizontal();
            sb.FlipVertical();

            // A reloaded bubble keeps both flips, and flipping again undoes them.
            ZuSpeechBubble sb2 = RoundTrip(sb);
            sb2.FlipVertical();
            sb2.FlipHorizontal();
            Assert.Equal(plain, sb2.GraphicsPath.PathPoints);
        }

        [Fact]
        public void SquareBrushPaintsTheColourSetAfterIt()
        {
            // As 009's MakeBrush does: the brush is made, then given its colour.
            using (Bitmap b = Canvas(40, 40, Color.White))
            {
                ZuBrush brush = new ZuBrush(3, 0, ZuBrush.BrushMode.Normal, ZuBrush.BrushShape.Square);
                // The colour is set after the brush is made, and drawing at (20, 20) must paint
                // that blue.
                brush.BrushColor = Color.Blue;
                new Editor(b).DrawBrush(brush, new Point(20, 20));
                Assert.Equal(Color.Blue.ToArgb(), b.GetPixel(20, 20).ToArgb());
            }
        }

        [Fact]
        public void VectorLayerRendersItsLineAtAnySize()
        {
            // The path points are offsets from Position (10, 10), so on the 100×100 layer the
            // 4-wide red line runs along y = 50 from x = 10 to 90.
            VectorLayer layer = new VectorLayer(new Size(100, 100), Color.White);
            LineDrawing line = new LineDrawing(LineTypes.Straight, Color.Red, 4);
            line.Position = new PointF(10, 10);
            line.Path.AddPoint(new PointF(0, 40));
            line.Path.AddPoint(new PointF(80, 40));
            layer.Drawings.Add(line);

            // Frames keep their layer through serialization (Utilities.Clone / the project file).
            VectorLayer copy = RoundTrip(layer);
            // At half size the line runs along y = 25 from x = 5 to 45. So (25, 25) is red, while
            // (25, 10) above it and (2, 25) left of its start stay transparent.
            Bitmap img = (Bitmap)copy.GetVectorImage(new Size(50, 50));
            Assert.Equal(new Size(50, 50), img.Size);
            Assert.Equal(Color.Red.ToArgb(), img.GetPixel(25, 25).ToArgb());
            Assert.Equal(0, img.GetPixel(25, 10).A);
            Assert.Equal(0, img.GetPixel(2, 25).A);

            // A new display size scales the drawing with it.
            copy.Update(new Size(200, 200), Color.White);
            img = (Bitmap)copy.GetVectorImage(new Size(200, 200));
            // After Update to 200×200 the line runs along y = 100, so (100, 100) is red and (100,
            // 50) stays transparent.
            Assert.Equal(Color.Red.ToArgb(), img.GetPixel(100, 100).ToArgb());
            Assert.Equal(0, img.GetPixel(100, 50).A);
            copy.Dispose();
        }
    }
}
