/*
 * Drives a project's chroma-key, capture-retouch and drawing tools through the user-level calls
 * the interface makes, then reads pixels back from each frame's captured image or from its overlay
 * file. Film builds one clip of small bitmaps painted by a callback and leaves the timeline on
 * frame 0. Drag and Tap replay press/move/lift and press/tap sequences on a 160×120 view. Selector
 * reproduces the main window's choice between a handle, a shape and a rubber band, and it is
 * plugged in through the project's SelectorPressOnFilmView callback. Tests that draw shapes first
 * set the project's colour and fill-mode callbacks. The whole-clip test waits on the finished
 * event raised by the background run.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using Tests.Core;
using Tests.Project;
using Xunit;
using ZuiOSLib;
using ZPointF = ZuGraphics.PointF;
using ZSizeF = ZuGraphics.SizeF;

namespace Tests.Drawing
{
	/// <summary>
	/// The chroma-key tab, the captured-image and drawing tools on the film view, the selector,
	/// apply-to-whole-clip and the grid, through the calls 002's tabs, film view and MainWindow make.
	/// </summary>
	[Collection("Core")]
	public class DrawingJobTests
	{
		/// <summary>A film of frames drawn by paint, on the first frame, as the timeline leaves it.</summary>
		static PrideNixProject Film(int frames, Action<Graphics> paint)
		{
			// Each film gets its own temp folder, so tests do not share frame files.
			PrideNixProject p = ProjectJobTests.NewFilm(ProjectJobTests.TempFolder(), "draw");
			ZuVideoClip clip = p.CreateNewClip(0);
			for (int i = 0; i < frames; i++)
			{
				Bitmap b = new Bitmap(160, 120);
				using (Graphics g = Graphics.FromImage(b))
					paint(g);
				// Every frame is a new 160×120 bitmap, the same size that Drag and Tap pass as the
				// view size, so the points the tests press are also the pixel positions they
				// check.
				p.AddNewFrame(b, clip.ClipID, p.ActiveVideoTrackID, true);
			}
			// Indexes are rebuilt and the length updated before moving to frame 0, so
			// ActivePlaybackFrame is the clip's first frame when the test starts.
			p.RebuildAllFrameIndexesAndClips();
			p.UpdateAnimationLength();
			p.GotoFrameAtIndx(0);
			return p;
		}

		/// <summary>
		/// The left 80 columns (x 0 to 79) take the left colour and the rest take the right; for
		/// example x 20 is left and x 140 is right.
		/// </summary>
		static void Halves(Graphics g, Color left, Color right)
		{
			g.Clear(right);
			using (Brush b = new SolidBrush(left))
				g.FillRectangle(b, 0, 0, 80, 120);
		}

		/// <summary>
		/// The bitmap is disposed after one pixel is read; the returned Color is a value, so it
		/// outlives the bitmap.
		/// </summary>
		static Color Captured(AnimationFrame f, int x, int y)
		{
			using (Bitmap b = f.GetCapturedImage())
				return b.GetPixel(x, y);
		}

		static Color Drawn(AnimationFrame f, int x, int y)
		{
			// Loads the overlay from its file path, so the check sees what the drawing layer last
			// wrote to disk.
			using (Bitmap b = new Bitmap(global::IxbeRix.ZuGraphics.LoadImage(f.FullOverlayImagePath)))
				return b.GetPixel(x, y);
		}

		// ZuFilmView: press, drag (past the 5-pixel threshold), lift; or press and tap.
		internal static void Drag(PrideNixProject p, params float[] xy)
		{
			// The first coordinate pair is the press, each later pair is a move, and the last pair
			// is also the lift point. For example, Drag(p, 0, 0, 10, 10, 20, 20) presses at (0,0),
			// moves to (10,10) and then (20,20), and lifts at (20,20).
			p.UserPressOnFilmView(new ZPointF(xy[0], xy[1]), new ZSizeF(160, 120), 1, new ZPointF(xy[0], xy[1]));
			for (int i = 2; i < xy.Length; i += 2)
				p.UserTouchMoveOverFilmView(new ZPointF(xy[i], xy[i + 1]), new ZPointF(xy[i], xy[i + 1]), new ZPointF(), new ZPointF(), 1, false);
			ZPointF end = new ZPointF(xy[xy.Length - 2], xy[xy.Length - 1]);
			p.UserLiftOffFilmView(end, end, end, end, 1);
		}

		static void Tap(PrideNixProject p, float x, float y)
		{
			p.UserPressOnFilmView(new ZPointF(x, y), new ZSizeF(160, 120), 1, new ZPointF(x, y));
			// A tap is a press followed by a tap call, with no lift.
			p.UserTapOnFilmview(new ZPointF(x, y), new ZPointF(x, y), new ZSizeF(160, 120), 1);
		}

		static void GreenWithRedSquare(Graphics g)
		{
			// The background is green, and the red square covers x 50 to 109 and y 30 to 89; so
			// (5,5) is green and (80,60) is red.
			g.Clear(Color.FromArgb(0, 200, 0));
			g.FillRectangle(Brushes.Red, 50, 30, 60, 60);
		}

		[Fact]
		public void AutoChromaKeysOutAGreenBackgroundAndKeepsTheSubject()
		{
			PrideNixProject p = Film(1, GreenWithRedSquare);
			int changed = 0;
			// Records the ID the project reports, so the test can check that it names the keyed
			// frame.
			p.ChromaKeysChangedForFrameWithID = id => changed = id;
			Assert.True(p.EnableAutoChromaButton);
			// Wait blocks until the asynchronous keying finishes, so the checks below see the
			// keyed image.
			p.UserAutoChromaCurrentFrameAsync(true).Wait();
			AnimationFrame f = p.ActivePlaybackFrame;
			Assert.Single(p.GetActiveChromaKeys());
			Assert.Equal(f.FrameID, changed);
			Assert.Equal(PrideNixProject.ChromaKeyDisplayMode.Controls, p.CurrentChromaKeyDisplayMode);
			// The green corner becomes fully transparent while the red centre stays opaque.
			Assert.Equal(0, Captured(f, 5, 5).A);
			Assert.Equal(255, Captured(f, 80, 60).A);
			// The key is removed: the frame is its unkeyed self again.
			p.UserRemoveActiveFrameChromaKey(p.GetActiveChromaKeys()[0].ID);
			Assert.Empty(p.GetActiveChromaKeys());
			Assert.Equal(255, Captured(f, 5, 5).A);
		}

		[Fact]
		public void AKeyColourPickedByATapKeysThatColourOnly()
		{
			PrideNixProject p = Film(1, g => Halves(g, Color.Blue, Color.Yellow));
			p.UserStartWaitingForChromaKeyColourSelection();
			Assert.Equal(PrideNixProject.ChromaKeyDisplayMode.WaitingForNewColour, p.CurrentChromaKeyDisplayMode);
			// While the project waits for a colour, the tap at (20,60) lands on the blue left
			// half, so blue becomes the key colour.
			Tap(p, 20, 60);
			AnimationFrame f = p.ActivePlaybackFrame;
			// The colours are compared through ToArgb because Color equality also compares whether
			// a colour is named, and Color.Blue would then differ from the same value built from
			// ARGB.
			Assert.Equal(Color.Blue.ToArgb(), ((Color)p.GetActiveChromaKeys()[0].KeyColour).ToArgb());
			Assert.Equal(0, Captured(f, 20, 60).A);
			Assert.Equal(255, Captured(f, 140, 60).A);
			Assert.Equal(PrideNixProject.ChromaKeyDisplayMode.Controls, p.CurrentChromaKeyDisplayMode);
		}

		[Fact]
		public void AddBackgroundPutsTheImageOnTheTrackBelowTheKeyedClip()
		{
			PrideNixProject p = Film(2, GreenWithRedSquare);
			string file = Path.Combine(ProjectJobTests.TempFolder(), "bg.png");
			using (Bitmap bg = CoreSetup.Solid(Color.Orange, 160, 120))
				bg.Save(file, ImageFormat.Png);
			// Adding the background must create a second video track under the clip.
			p.UserAutoAddBackground(file);
			Assert.Equal(2, p.VideoTrackCount);
			// Within a frame index, element 0 is the keyed clip's frame and element 1 is the new
			// background frame.
			AnimationFrame keyed = p.GetFramesAtIndex(0)[0];
			Assert.Equal(0, Captured(keyed, 5, 5).A);
			// The background image must appear at both indexes of the two-frame film.
			for (int i = 0; i < 2; i++)
				Assert.Equal(Color.Orange.ToArgb(), Captured(p.GetFramesAtIndex(i)[1], 5, 5).ToArgb());
		}

		[Fact]
		public void RubberCopyPasteAndFlipChangeTheSelectedPixels()
		{
			PrideNixProject p = Film(1, g => Halves(g, Color.Red, Color.Blue));
			AnimationFrame f = p.ActivePlaybackFrame;
			p.UserSelectChromaTool(PrideNixProject.ChromaTools.ChromaRubber);
			// Size 10 with fuzziness 0 gives a hard-edged spot: the tapped point (20,100) is
			// erased, while (40,100), 20 pixels away, stays opaque.
			p.UserChangeBrushSize(10);
			p.UserChangeBrushFuzzy(0);
			Tap(p, 20, 100);
			Assert.Equal(0, Captured(f, 20, 100).A);
			Assert.Equal(255, Captured(f, 40, 100).A);

			// Copy a red corner and paste it, dragged onto the blue half.
			p.UserSelectChromaTool(PrideNixProject.ChromaTools.RectSelect);
			// Selects the square from (0,0) to (20,20), which lies in the red half.
			Drag(p, 0, 0, 10, 10, 20, 20);
			p.UserCopyCurrentSelection();
			p.UserPasteCurrentSelection();
			Assert.True(p.ShouldDrawFilmViewSelection);
			// Dragging the pasted copy from (10,10) to (110,70) moves it by (100,60), to cover x
			// 100 to 120 and y 60 to 80. So (110,70) turns red and (130,90) stays blue.
			Drag(p, 10, 10, 60, 40, 110, 70);
			// Deselecting commits the pasted pixels into the captured image.
			p.UserDeselectTool();
			Assert.Equal(Color.Red.ToArgb(), Captured(f, 110, 70).ToArgb());
			Assert.Equal(Color.Blue.ToArgb(), Captured(f, 130, 90).ToArgb());

			// A selection across the middle, flipped: its red and blue swap sides. Mono's
			// libgdiplus 6.1 leaves a 32-bit ARGB bitmap unchanged on a flip without a rotation,
			// so there the lifted area only goes back where it was.
			p.UserSelectChromaTool(PrideNixProject.ChromaTools.RectSelect);
			// This selection, from (60,30) to (100,50), straddles the boundary at x 80: its left
			// 20 columns are red and its right 20 are blue.
			Drag(p, 60, 30, 80, 40, 100, 50);
			p.UserFlipHoriztonallyCurrentSelection();
			Assert.True(p.ShouldDrawFilmViewSelection);
			// While the selection is lifted, its original area reads as transparent.
			Assert.Equal(0, Captured(f, 65, 40).A);
			p.UserDeselectTool();
			// Whether the platform really mirrors ARGB bitmaps is measured at run time, and the
			// expected colours follow from it.
			bool flips = FlipsArgb();
			Assert.Equal((flips ? Color.Blue : Color.Red).ToArgb(), Captured(f, 65, 40).ToArgb());
			Assert.Equal((flips ? Color.Red : Color.Blue).ToArgb(), Captured(f, 95, 40).ToArgb());
			// (65,60) lies below the selection and keeps its red.
			Assert.Equal(Color.Red.ToArgb(), Captured(f, 65, 60).ToArgb());
		}

		static bool FlipsArgb()
		{
			// A 2×1 bitmap with red only at x 0. After a horizontal mirror, red must be found at x
			// 1.
			using (Bitmap b = new Bitmap(2, 1, PixelFormat.Format32bppArgb))
			{
				using (Graphics g = Graphics.FromImage(b))
					g.FillRectangle(Brushes.Red, 0, 0, 1, 1);
				b.RotateFlip(RotateFlipType.RotateNoneFlipX);
				return b.GetPixel(1, 0).ToArgb() == Color.Red.ToArgb();
			}
		}

		[Fact]
		public void ABrushStrokeAndAFilledShapeLandOnTheDrawingLayer()
		{
			PrideNixProject p = Film(1, g => g.Clear(Color.White));
			// The drawing tools get their colours and fill mode through these callbacks, so they
			// are set before any stroke.
			p.GetBrushForegroundColor = () => Color.Red;
			p.GetBrushBackgroundColor = () => Color.Blue;
			p.GetShapeFillMode = () => DrawingLayer.ShapeFillMode.Fill;
			p.UserSelectDrawingTool(PrideNixProject.DrawingTools.Brush);
			p.UserChangeBrushSize(8);
			p.UserChangeBrushFuzzy(0);
			// A size-8 horizontal stroke along y 20, from x 20 to x 100.
			Drag(p, 20, 20, 60, 20, 100, 20);
			AnimationFrame f = p.ActivePlaybackFrame;
			// (60,20) is on the stroke and (60,60) is well away from it, where the overlay stays
			// transparent.
			Assert.Equal(Color.Red.ToArgb(), Drawn(f, 60, 20).ToArgb());
			Assert.Equal(0, Drawn(f, 60, 60).A);

			p.UserSelectDrawingTool(PrideNixProject.DrawingTools.Rect);
			// A rectangle from (20,50) to (60,90), filled with the background colour: (40,70) is
			// inside it and (70,70) is outside. The earlier stroke must survive.
			Drag(p, 20, 50, 40, 70, 60, 90);
			Assert.Single(p.GetDrawingLayer(f, true).Shapes);
			Assert.Equal(Color.Blue.ToArgb(), Drawn(f, 40, 70).ToArgb());
			Assert.Equal(0, Drawn(f, 70, 70).A);
			Assert.Equal(Color.Red.ToArgb(), Drawn(f, 60, 20).ToArgb());
		}

		[Fact]
		public void APopOutShapeIsDrawnAndStaysAShapeThroughUndoAndRedo()
		{
			PrideNixProject p = Film(1, g => g.Clear(Color.White));
			p.GetBrushBackgroundColor = () => Color.Blue;
			p.GetShapeFillMode = () => DrawingLayer.ShapeFillMode.Fill;
			// IxbeRixTab: the shape pop-out's star comes as the tool Other.
			p.UserSelectDrawingTool(PrideNixProject.DrawingTools.Other, PrideNixProject.DrawingShapes.Star);
			Drag(p, 20, 20, 40, 40, 60, 60);
			AnimationFrame f = p.ActivePlaybackFrame;
			Assert.Equal(PrideNixProject.DrawingShapes.Star, Assert.Single(p.GetDrawingLayer(f, true).Shapes).Type);
			Assert.Equal(Color.Blue.ToArgb(), Drawn(f, 40, 40).ToArgb());
			// The selection pop-out's lasso is Other too, and draws no shape.
			p.UserSelectDrawingTool(PrideNixProject.DrawingTools.Other);
			Drag(p, 80, 20, 100, 40, 120, 60);
			Assert.Single(p.GetDrawingLayer(f, true).Shapes);

			// Undo must empty the layer and Redo must restore the star. The frame and its overlay
			// file are read again after Redo.
			p.Undo();
			Assert.Empty(p.GetDrawingLayer(p.ActivePlaybackFrame, true).Shapes);
			p.Redo();
			f = p.ActivePlaybackFrame;
			Assert.Single(p.GetDrawingLayer(f, true).Shapes);
			Assert.Equal(Color.Blue.ToArgb(), Drawn(f, 40, 40).ToArgb());
		}

		/// <summary>MainWindow.MouseLeftDownForSelector's choice, as the film view's press reaches it.</summary>
		static void Selector(PrideNixProject p, ZPointF at, bool ctrl)
		{
			// The recorder's layer is the one hit-tested, so only shapes on the active frame's
			// layer can be pressed.
			LayerUndoRecorder recorder = p.ActiveLayerRecorder;
			DrawingLayer layer = recorder.Layer;
			// This placeholder handler only carries the press location in its action info; it is
			// plugged out once the real handler is chosen.
			ActionHandler prideNixAction = new ActionHandler(null, null, recorder);
			prideNixAction.AbstractActionInfo.Location = at;
			FindHitTest.HitShapes(HitTestOptions.FirstShape, HitTestType.Any, at, layer.Shapes, true);
			DrawingLayer.Shape handle = FindHitTest.HitHandle(at, layer.Shapes);
			System.Collections.Generic.List<DrawingLayer.Shape> hit;
			ActionHandler handler;
			// A handle wins over a shape body, so a press on a selected shape's handle sizes or
			// mirrors it rather than moving it.
			if (handle != null)
			{
				// The layer is pushed to the undo stack before the shape changes, so one undo
				// returns to the state before the press.
				recorder.PushCurrentLayerToUndoStack();
				DrawingLayer.ClickedShapeBeforeMoving = handle;
				DrawingLayer.clickedOnHandle = true;
				// With Ctrl held, dragging a handle mirrors the shape; without it, the drag sizes
				// the shape.
				AbstractAction action = ctrl ? new MirrorShapeAction(p, xOSMain.GetInstance(), recorder) : new SizeShapeAction(p, xOSMain.GetInstance(), recorder);
				handler = new SizeShapeActionHandler(null, action, recorder);
				// The chosen handler is plugged into the recorder and the placeholder is plugged
				// out. Only then is the press replayed to the new handler.
				recorder.PlugIn(handler);
				recorder.PlugOut(prideNixAction);
				handler.MouseLeftDown(prideNixAction.AbstractActionInfo);
			}
			else if ((hit = FindHitTest.HitShapes(HitTestOptions.FirstShape, HitTestType.ShapesAndBoundary, at, layer.Shapes, false)) != null)
			{
				recorder.PushCurrentLayerToUndoStack();
				// A clone of the hit shape is kept as its state before the move.
				DrawingLayer.ClickedShapeBeforeMoving = hit[0].Clone();
				// The move action is told whether more than one shape is selected.
				bool some = layer.Shapes.FindAll(s => s.Selected).Count > 1;
				AbstractAction action = new MoveShapeAction(p, xOSMain.GetInstance(), recorder, some);
				handler = new MoveShapeActionHandler(null, action, recorder);
				recorder.PlugIn(handler);
				recorder.PlugOut(prideNixAction);
				// In the move branch, the action and its handler both receive the press; in the
				// other branches, only the handler does.
				action.MouseLeftDown(prideNixAction.AbstractActionInfo);
				handler.MouseLeftDown(prideNixAction.AbstractActionInfo);
			}
			else
			{
				// A press on empty space starts a rubber-band selection.
				handler = new SelectorActionHandler(null, new SelectorAction(p, xOSMain.GetInstance(), recorder), recorder);
				recorder.PlugIn(handler);
				recorder.PlugOut(prideNixAction);
				handler.MouseLeftDown(prideNixAction.AbstractActionInfo);
			}
		}

		[Fact]
		public void AShapeIsMovedResizedAndMirroredWithTheSelector()
		{
			PrideNixProject p = Film(1, g => g.Clear(Color.White));
			p.GetBrushBackgroundColor = () => Color.Blue;
			p.GetShapeFillMode = () => DrawingLayer.ShapeFillMode.Fill;
			p.UserSelectDrawingTool(PrideNixProject.DrawingTools.RightTriangle);
			// The right triangle spans (10,10) to (50,50), so its bounds start as (10, 10, 40,
			// 40).
			Drag(p, 10, 10, 30, 30, 50, 50);
			AnimationFrame f = p.ActivePlaybackFrame;
			DrawingLayer.Shape shape = p.GetDrawingLayer(f, true).Shapes[0];
			bool ctrl = false;
			// The lambda reads ctrl when each press happens, so setting ctrl later changes the
			// next press's choice.
			p.SelectorPressOnFilmView = at => Selector(p, at, ctrl);
			p.UserSelectDrawingTool(PrideNixProject.DrawingTools.RectangularSelectionTool);

			// A press on the shape moves it.
			Drag(p, 15, 45, 60, 55, 95, 65);
			// The drag from (15,45) to (95,65) moves the shape by (80,20), so its bounds go from
			// (10, 10, 40, 40) to (90, 30, 40, 40).
			Assert.Equal(new RectangleF(90, 30, 40, 40), shape.Bounds);
			Assert.True(shape.Selected);
			// The shape's old area on the overlay is now transparent, and its new area is blue.
			Assert.Equal(0, Drawn(f, 15, 45).A);
			Assert.Equal(Color.Blue.ToArgb(), Drawn(f, 95, 65).ToArgb());

			// Its bottom-right handle sizes it; the top-left corner stays.
			Drag(p, 130, 70, 140, 90, 150, 110);
			// The bottom-right handle at (130,70) is dragged by (20,40), so the width grows from
			// 40 to 60 and the height from 40 to 80.
			Assert.Equal(new RectangleF(90, 30, 60, 80), shape.Bounds);

			// With Ctrl, the right handle dragged past the left side mirrors it.
			ctrl = true;
			// The right edge is dragged from x 150 to x 60, past the left edge at x 90. The shape
			// flips and now spans x 60 to 90, a width of 30.
			Drag(p, 150, 110, 100, 110, 60, 110);
			Assert.True(shape.MirroredX);
			Assert.Equal(new RectangleF(60, 30, 30, 80), shape.Bounds);
			// The right angle is now bottom right: the bottom-left corner area is empty.
			Assert.Equal(Color.Blue.ToArgb(), Drawn(f, 87, 105).ToArgb());
			Assert.Equal(0, Drawn(f, 63, 40).A);

			// A press off every shape is the rubber band, which leaves only the shapes inside selected.
			Drag(p, 0, 0, 20, 20, 30, 20);
			// The band from (0,0) to (30,20) contains no part of the shape, so the shape is
			// deselected.
			Assert.False(shape.Selected);
		}

		[Fact]
		public void ApplyToWholeClipRepeatsTheLastRetouchOnEveryFrameOfTheClip()
		{
			PrideNixProject p = Film(3, g => g.Clear(Color.Red));
			p.UserSelectChromaTool(PrideNixProject.ChromaTools.ChromaRubber);
			p.UserChangeBrushSize(10);
			p.UserChangeBrushFuzzy(0);
			// Erases a line along y 20 on frame 0 only; this stroke is what the whole-clip run
			// repeats.
			Drag(p, 20, 20, 40, 20, 60, 20);
			Assert.Equal(PrideNixProject.WholeClipActionDisplayMode.Paint, p.LastWholeClipActionDisplayMode);
			var done = new ManualResetEventSlim();
			// The handler is attached before the run starts, so its finish cannot be missed.
			p.WholeClipProcessingActionFinished += (s, e) => done.Set();
			Assert.True(p.ApplyLastWholeClipActionToCurrentClip());
			// Waits up to 30 seconds for the background run, then checks that the project no
			// longer reports it as under way.
			Assert.True(done.Wait(30000));
			Assert.False(p.WholeClipProcessingActionIsUnderway);
			// Starts at index 1 because frame 0 was erased directly by the stroke.
			for (int i = 1; i < 3; i++)
			{
				AnimationFrame f = p.GetFramesAtIndex(i)[0];
				// Each frame's image access must be released once the run has finished.
				Assert.False(f.LockedImageAccess);
				Assert.Equal(0, Captured(f, 40, 20).A);
				Assert.Equal(255, Captured(f, 40, 80).A);
			}
			// Nothing is left to repeat.
			Assert.False(p.ApplyLastWholeClipActionToCurrentClip());
		}

		[Fact]
		public void TheGridImageHasTheRowsAndColumnsSetAndTheGridIsKeptWithTheSettings()
		{
			PrideNixProject p = Film(1, g => g.Clear(Color.Black));
			// Starts from the thirds preset, then changes the row count to 2.
			p.TheInterfaceSettings.GridSettings = PrideNixProject.GetPresetGridSetup(PrideNixProject.GridPresets.Thirds);
			p.TheInterfaceSettings.GridSettings.numRows = 2;
			using (Bitmap img = (ZuGraphics.ZuImage)p.GetCurrentGridImage(new ZSizeF(301, 151)))
			{
				int columns = 0, rows = 0;
				// Counts runs of visible pixels along y 40, and along x 50 below. Each run counts
				// once, so a line several pixels wide is one line.
				for (int x = 0; x < 301; x++)
					if (img.GetPixel(x, 40).A > 0 && (x == 0 || img.GetPixel(x - 1, 40).A == 0))
						columns++;
				for (int y = 0; y < 151; y++)
					if (img.GetPixel(50, y).A > 0 && (y == 0 || img.GetPixel(50, y - 1).A == 0))
						rows++;
				// The expected 4 vertical and 3 horizontal lines follow from the thirds columns
				// and the 2 rows set above.
				Assert.Equal(4, columns);
				Assert.Equal(3, rows);
			}
			// Ticked "draw grid on export", the exported frame has the grid's lines.
			Func<int> exportedLinePixels = () =>
			{
				Bitmap frame;
				// Renders the frame as an export with both flags false, then counts pixels with
				// red above 100 along y 40 on the black frame.
				p.CreateCompositeFrame(p.GetFramesAtIndex(0), new Size(301, 151), out frame, false, false);
				using (frame)
					return Enumerable.Range(0, 301).Count(x => frame.GetPixel(x, 40).R > 100);
			};
			int without = exportedLinePixels();
			p.TheInterfaceSettings.GridSettings.DrawOnExport = true;
			// Once drawing on export is ticked, the row must gain at least 4 bright pixels, at
			// least one for each vertical line counted above.
			Assert.True(exportedLinePixels() >= without + 4);
			p.TheInterfaceSettings.GridSettings.DisplayGrid = false;
			// With the display turned off, no grid image is made at all.
			Assert.Null(p.GetCurrentGridImage(new ZSizeF(301, 151)));

			// The static settings path is saved and restored in the finally block, so the round
			// trip writes only to a temp file and later tests see the usual path.
			string saved = InterfaceSettings.SettingsFilePath;
			InterfaceSettings.SettingsFilePath = Path.Combine(ProjectJobTests.TempFolder(), "settings.bin");
			try
			{
				p.TheInterfaceSettings.Save();
				// Saving and loading must keep the changed row count of 2.
				Assert.Equal(2, InterfaceSettings.Load().GridSettings.numRows);
			}
			finally
			{
				InterfaceSettings.SettingsFilePath = saved;
			}
		}
	}
}
