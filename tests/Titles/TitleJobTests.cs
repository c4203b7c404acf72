/*
 * Drives the title editor through a PrideNix project from start to finish. Each test builds a
 * ten-frame black project and triggers one of the project's title dialogs; the handler wired in
 * NewProject then creates and initialises the shared editor helper, as the window would. Tests
 * change the title through the helper and commit it with TypeAndCommit. They check the result by
 * counting light pixels, either in composited output frames or in images drawn straight from the
 * title. The helper is one static shared instance: the dialog handler creates it and TypeAndCommit
 * disposes it after the commit, so the next dialog starts with a fresh one.
 */
using System;
using System.Drawing;
using Tests.Core;
using Xunit;
using ZuGraphics;
using ZuiOSLib;
using Color = System.Drawing.Color;
using Size = System.Drawing.Size;

namespace Tests.Titles
{
	/// <summary>
	/// The title jobs as PrideNix runs them: a Titles-tab button asks the project to open the
	/// editor, the editor window starts the shared helper, the user works through it, OK commits.
	/// Here the test plays the window: it answers the project's request the way the window does.
	/// </summary>
	[Collection("Core")]
	public class TitleJobTests
	{
		/// <summary>
		/// Size of every composite and title render; it matches the 640 by 480 size given to Init,
		/// so box coordinates map one to one onto bitmap pixels.
		/// </summary>
		static readonly Size Out = new Size(640, 480);
		/// <summary>
		/// Text the helper reads back through GetCurrentEditingTextBoxText; it is set just before
		/// CommitTitle so the commit takes it as the edited box's text.
		/// </summary>
		string typed;

		/// <summary>A project of ten black frames whose title requests start the helper as the window does.</summary>
		PrideNixProject NewProject()
		{
			PrideNixProject p = CoreSetup.NewProject();
			ZuVideoClip clip = p.CreateNewClip(0);
			for (int i = 0; i < 10; i++)
				p.AddNewFrame(CoreSetup.Solid(Color.Black), clip.ClipID, p.ActiveVideoTrackID, true);
			// Rebuilt after adding the frames so that indexes 0 to 9 exist before tests seek to
			// frame 5.
			p.RebuildAllFrameIndexesAndClips();
			// Stands in for the editor window: the callbacks are hooked before Init runs, and
			// EditTextBox only marks the box as editing because there is no on-screen keyboard
			// here.
			p.OpenTitleWindowDialog += (title, frame, mode) =>
			{
				ZuTitleEditorHelper.CreateSharedHelper();
				ZuTitleEditorHelper.SharedHelper.GetCurrentEditingTextBoxText += () => typed;
				ZuTitleEditorHelper.SharedHelper.EditTextBox += (tb, keyboard) => { tb.Editing = true; };
				ZuTitleEditorHelper.SharedHelper.Init(mode, title, frame, new ZuGraphics.SizeF(640, 480));
			};
			return p;
		}

		/// <summary>
		/// Null after DisposeSharedHelper, or when an edit dialog finds nothing to edit, as
		/// UndoStepsAndCancelling checks.
		/// </summary>
		static ZuTitleEditorHelper Helper { get { return ZuTitleEditorHelper.SharedHelper; } }

		/// <summary>Clicks the first box, types the text, presses OK.</summary>
		void TypeAndCommit(string text)
		{
			TitleTextBox tb = Helper.TheTitle[0];
			// A mouse-up 5 pixels inside the first box's corner, with no press-move first, counts
			// as a click on that box and sends it through EditTextBox.
			Helper.TitlePreview_MouseUp(new ZuGraphics.PointF(tb.Rect.X + 5, tb.Rect.Y + 5));
			typed = text;
			Helper.CommitTitle();
			ZuTitleEditorHelper.DisposeSharedHelper();
		}

		static Bitmap Frame(PrideNixProject p, int index)
		{
			Bitmap b;
			// The composite of every frame at the index is drawn into a new Out-sized bitmap,
			// returned through b.
			p.CreateCompositeFrame(p.GetFramesAtIndex(index), Out, out b, true, false);
			return b;
		}

		/// <summary>
		/// Samples every second pixel in each direction, so a 640 by 480 image gives 320 × 240 =
		/// 76800 samples; thresholds such as "&gt; 100" count samples, not pixels.
		/// </summary>
		static int Count(Bitmap b, Func<Color, bool> match)
		{
			int n = 0;
			for (int y = 0; y < b.Height; y += 2)
				for (int x = 0; x < b.Width; x += 2)
					if (match(b.GetPixel(x, y))) n++;
			return n;
		}

		/// <summary>
		/// All three channels must be above 200, so the white text matches but black film, blue
		/// backgrounds and red or lime text do not.
		/// </summary>
		static bool Light(Color c) { return c.R > 200 && c.G > 200 && c.B > 200; }

		/// <summary>The title image of the helper's title at a tick, as the output frames draw it.</summary>
		static Bitmap Render(ZuTitle title, int tick)
		{
			var b = new Bitmap(Out.Width, Out.Height);
			// Draws only the title onto an empty bitmap, with no film underneath, so every light
			// sample comes from the title at that tick.
			using (Graphics g = Graphics.FromImage(b)) title.CreateTitlesImage(g, Out, tick);
			return b;
		}

		[Fact]
		public void InsertedTitleShowsInTheOutputFramesOverItsDuration()
		{
			PrideNixProject p = NewProject();
			// The title is inserted at index 5 as frames of its own: the frame count grows by
			// Duration, frame 4 stays dark, and frame 5 + Duration is the first film frame after
			// the title.
			p.GotoFrameAtIndx(5);
			p.UserInsertTitleDialog();
			TypeAndCommit("HELLO");

			ZuTitle title = (ZuTitle)p.Titles[0];
			Assert.Equal("HELLO", title.TextBoxes[0].Text);
			Assert.Equal(5, title.StartFrame);
			Assert.Equal(10 + title.Duration, p.VisibleFrameCount);
			Assert.Equal(0, Count(Frame(p, 4), Light));
			Assert.True(Count(Frame(p, 5 + title.Duration / 2), Light) > 100);
			Assert.Equal(0, Count(Frame(p, 5 + title.Duration), Light));
		}

		[Fact]
		public void OverlayTextLiesOverTheFilm()
		{
			PrideNixProject p = NewProject();
			p.GotoFrameAtIndx(5);
			p.UserOverlayTextDialog();
			// An overlay title has no background of its own, unlike an inserted title.
			Assert.Null(Helper.Background);
			// The preview draws the film from where the title goes, where no title shows yet.
			Assert.Equal(5, Helper.TheTitle.StartFrame);
			// Runs the preview path at the title's start frame into a small 64 by 48 context; only
			// that the call completes is checked.
			p.DrawCompositeFrame(ZuGraphicsContext.ForImage(64, 48), new Size(64, 48), 5, null, null);
			// With no entrance effect the text is fully drawn at frame 9, four frames into the
			// title.
			Helper.SetTitleEffect(ZuTitleEditorHelper.TitleEffectLocation.Entrance, ZuTitle.TitleEffects.None);
			TypeAndCommit("OVER");
			Assert.Equal(5, ((ZuTitle)p.Titles[0]).StartFrame);
			Assert.Equal(0, Count(Frame(p, 4), Light));
			Assert.True(Count(Frame(p, 9), Light) > 100);
		}

		[Fact]
		public void EditorPreviewShowsTheFilmAndOtherTitlesButNotTheOneBeingEdited()
		{
			PrideNixProject p = NewProject();
			// A blue default background cannot pass Light, and the black centre pixel checked
			// below shows that the film, not this colour, fills the preview.
			p.DefaultBackgroundColour = Color.Blue;
			p.UserOverlayTextDialog();
			Helper.SetTitleEffect(ZuTitleEditorHelper.TitleEffectLocation.Entrance, ZuTitle.TitleEffects.None);
			TypeAndCommit("FIRST");
			((ZuTitle)p.Titles[0]).Selected = true;
			p.UserEditTitleDialog();
			// Draws frame 9 while leaving out the given title (null leaves nothing out); lowRes is
			// passed through unchanged.
			Func<ZuTitle, bool, Bitmap> preview = (exclude, lowRes) =>
			{
				var ctx = ZuGraphicsContext.ForImage(Out.Width, Out.Height);
				p.DrawCompositeFrame(ctx, Out, 9, null, exclude, lowRes);
				return ctx.UnderLyingImage;
			};
			// Leaving out the committed FIRST title removes every light sample, while the null
			// call below still shows it.
			Bitmap edited = preview(Helper.OriginalTitle, true);
			Assert.Equal(0, Count(edited, Light));
			Assert.Equal(Color.Black.ToArgb(), edited.GetPixel(320, 240).ToArgb());
			Assert.True(Count(preview(null, false), Light) > 100);
			ZuTitleEditorHelper.DisposeSharedHelper();
		}

		[Fact]
		public void FontColourAndOutlineChangeTheRenderedText()
		{
			PrideNixProject p = NewProject();
			p.UserOverlayTextDialog();
			ZuTitle t = Helper.TheTitle;
			t.EntranceEffect = ZuTitle.TitleEffects.None;
			Func<Color, bool> red = c => c.R > 200 && c.G < 60 && c.B < 60;
			Func<Color, bool> green = c => c.G > 200 && c.R < 60 && c.B < 60;
			// Before any colour is set, the default text has no red samples.
			Assert.Equal(0, Count(Render(t, 20), red));

			Helper.SetTextColour(Color.Red);
			Assert.True(Count(Render(t, 20), red) > 100);

			// Width 4 in Lime gives pure-green edge pixels that the green test counts.
			Helper.SetOutlineParams(4, Color.Lime);
			Assert.True(Count(Render(t, 20), green) > 50);

			int before = Count(Render(t, 20), red);
			// Only two things are checked: that the font name is stored and that the red sample
			// count changes.
			Helper.SetFont(ZuFont.WithFontFamilyName("DejaVu Serif", 60));
			Assert.Equal("DejaVu Serif", t.TextBoxes[0].Font.Name);
			Assert.NotEqual(before, Count(Render(t, 20), red));
		}

		[Fact]
		public void ScrollingTitleMovesAndTypeOutShowsMoreLettersLater()
		{
			PrideNixProject p = NewProject();
			p.UserOverlayTextDialog();
			ZuTitle t = Helper.TheTitle;
			t.EntranceEffect = t.ExitEffect = ZuTitle.TitleEffects.None;
			// Scrolling bottom to top moves the text up, so its first light row is higher (smaller
			// y) at tick 20 than at tick 2.
			Helper.SetAnimationType(ZuTitle.AnimationType.kZuAnimationScrolling);
			Helper.SetScrollDirection(TitleTextBox.ScrollMode.kZuScrollBottomToTop);
			Assert.True(t.UsesScrolling);
			Assert.Equal(ZuTitle.TitleEffects.None, t.EntranceEffect);
			Assert.True(TopOfLight(Render(t, 20)) < TopOfLight(Render(t, 2)));

			Helper.SetAnimationType(ZuTitle.AnimationType.kZuAnimationTypeOutHorizontal);
			Assert.False(t.UsesScrolling);
			// Type-out ties Duration to the text: for example, 5 letters at 3 frames per letter
			// give a Duration of 15.
			Assert.Equal(t.TextBoxes[0].Text.Length * t.TextBoxes[0].TypeOutFramesPerLetter, t.Duration);
			Assert.True(Count(Render(t, 2), Light) < Count(Render(t, t.Duration - 1), Light));
		}

		/// <summary>
		/// Scans rows top down and returns the first row holding a light pixel, or Height if there
		/// is none.
		/// </summary>
		static int TopOfLight(Bitmap b)
		{
			for (int y = 0; y < b.Height; y++)
				for (int x = 0; x < b.Width; x++)
					if (Light(b.GetPixel(x, y))) return y;
			return b.Height;
		}

		[Fact]
		public void EntranceEffectTransformsTheFirstFrames()
		{
			PrideNixProject p = NewProject();
			p.UserOverlayTextDialog();
			ZuTitle t = Helper.TheTitle;
			Helper.SetTitleEffect(ZuTitleEditorHelper.TitleEffectLocation.Entrance, ZuTitle.TitleEffects.ZoomIn);
			// ZoomIn starts small, so at tick 1 the title shows under a quarter of the light
			// samples it shows at tick 20.
			Assert.True(Count(Render(t, 1), Light) < Count(Render(t, 20), Light) / 4);

			double alpha = 0;
			// At tick 0 the matrix maps the origin to x = 320, half of the 640 width; by tick 20
			// it is the identity, so the effect has ended.
			ZuMatrix start = t.GetEffectMatrixAtTick(0, new ZuGraphics.SizeF(640, 480), ref alpha);
			Assert.Equal(320, start.TransformPoint(new ZuGraphics.PointF(0, 0)).X, 3);
			Assert.True(t.GetEffectMatrixAtTick(20, new ZuGraphics.SizeF(640, 480), ref alpha).IsIdentity);
		}

		[Fact]
		public void EffectMatrixFadesAndSlidesTowardsTheNamedSide()
		{
			// A bare ZuTitle with effects only, with no project or helper; alpha is passed by ref
			// and set by each call.
			var t = new ZuTitle { EntranceEffect = ZuTitle.TitleEffects.Fade, ExitEffect = ZuTitle.TitleEffects.SlideLeft };
			var size = new ZuGraphics.SizeF(640, 480);
			double alpha = 0;
			t.GetEffectMatrixAtTick(6, size, ref alpha);
			// Tick 6 of the fade gives alpha 0.5; 3 ticks before the end, SlideLeft has pushed the
			// origin left of 0, and alpha is 1 because the exit does not fade.
			Assert.Equal(0.5, alpha, 3);
			ZuMatrix leaving = t.GetEffectMatrixAtTick(t.Duration - 3, size, ref alpha);
			Assert.True(leaving.TransformPoint(new ZuGraphics.PointF(0, 0)).X < 0);
			Assert.Equal(1, alpha);
		}

		[Fact]
		public void GradientBackgroundFillsBehindTheText()
		{
			PrideNixProject p = NewProject();
			p.GotoFrameAtIndx(5);
			p.UserInsertTitleDialog();
			// Read after the dialog because the title starts at the current frame.
			int start = p.CurrentFrameIndex;
			Helper.BackgroundColorUpdated(ColorFillMode.Gradient_linear, Color.Red, Color.Blue);
			TypeAndCommit("SKY");

			Bitmap f = Frame(p, start + 20);
			// Sampled 2 pixels in from the top and bottom edges: a linear gradient runs from the
			// first colour at the top to the second at the bottom.
			Color top = f.GetPixel(5, 2), bottom = f.GetPixel(5, f.Height - 3);
			Assert.True(top.R > 200 && top.B < 60, top.ToString());
			Assert.True(bottom.B > 200 && bottom.R < 60, bottom.ToString());
			Assert.True(Count(f, Light) > 100);
		}

		[Fact]
		public void SpeechBubbleWithTextRendersAndFlips()
		{
			PrideNixProject p = NewProject();
			p.UserOverlaySpeechBubbleDialog();
			ZuTitle t = Helper.TheTitle;
			t.EntranceEffect = ZuTitle.TitleEffects.None;
			Assert.NotNull(t.TextBoxes[0].SpeechBubble);
			Bitmap plain = Render(t, 20);
			// The bubble body is light, so it alone gives far more than the 100 samples plain text
			// reaches.
			Assert.True(Count(plain, Light) > 2000);

			Helper.FlipSpeechBubbleHorizontally();
			Bitmap flipped = Render(t, 20);
			int differing = 0;
			// Compares every fourth pixel; more than 50 differing samples count as a visible flip.
			for (int y = 0; y < Out.Height; y += 4)
				for (int x = 0; x < Out.Width; x += 4)
					if (plain.GetPixel(x, y) != flipped.GetPixel(x, y)) differing++;
			Assert.True(differing > 50);
			// The flipped bubble is a different object from the first stock bubble.
			Assert.NotSame(TitleTextBox.LoadSpeechBubbles()[0], t.TextBoxes[0].SpeechBubble);

			Helper.SetSpeechBubbleShadowSize(0);
			// A shadow size of 0 turns the drop shadow off.
			Assert.False(t.TextBoxes[0].SpeechBubble.DropShadow);
		}

		[Fact]
		public void EditingAnExistingTitleAndUndoingTheEdit()
		{
			PrideNixProject p = NewProject();
			p.UserOverlayTextDialog();
			TypeAndCommit("FIRST");
			ZuTitle first = (ZuTitle)p.Titles[0];
			first.Selected = true;

			p.UserEditTitleDialog();
			// The edit dialog opens on the selected title; edits are made to TheTitle, and
			// OriginalTitle is the committed object.
			Assert.Same(first, Helper.OriginalTitle);
			Helper.SetTextColour(Color.Red);
			// Undo and Redo step through the helper's own history; the argument is 0 everywhere
			// here.
			Helper.Undo(0);
			Assert.Equal(first.TextBoxes[0].ForeColor, Helper.TheTitle.TextBoxes[0].ForeColor);
			Helper.Redo(0);
			Assert.Equal(Color.Red.ToArgb(), ((Color)Helper.TheTitle.TextBoxes[0].ForeColor).ToArgb());
			TypeAndCommit("SECOND");

			// Committing an edit replaces the title instead of adding one, and the project's Undo
			// restores the FIRST text.
			Assert.Single(p.Titles);
			Assert.Equal("SECOND", ((ZuTitle)p.Titles[0]).TextBoxes[0].Text);
			p.Undo();
			Assert.Equal("FIRST", ((ZuTitle)p.Titles[0]).TextBoxes[0].Text);
		}

		[Fact]
		public void UndoStepsAndCancelling()
		{
			PrideNixProject p = NewProject();
			bool undo = true, redo = true;
			p.UserOverlayTextDialog();
			// Receives whether undo and redo are available; the locals change only when the helper
			// calls it.
			Helper.SetUndoRedoBtns = (u, r) => { undo = u; redo = r; };
			// With nothing to undo, the box count stays at 1, as the count of 2 after
			// AddNewTextBox shows.
			Helper.Undo(0);
			Helper.AddNewTextBox();
			Assert.Equal(2, Helper.TheTitle.Count);
			Assert.True(undo);
			Helper.Undo(0);
			Assert.Equal(1, Helper.TheTitle.Count);
			Assert.True(redo);
			// A new action after an undo clears redo; deleting the only box leaves 0.
			Helper.DeleteSelectedTextBox();
			Assert.False(redo);
			Assert.Equal(0, Helper.TheTitle.Count);

			// Disposing without a commit acts as cancel: no title is added, so the edit dialog has
			// nothing to open and creates no helper.
			ZuTitleEditorHelper.DisposeSharedHelper();
			Assert.Empty(p.Titles);
			p.UserEditTitleDialog();
			Assert.Null(Helper);
		}

		[Fact]
		public void DraggingMovesTheBoxAndFromItsCornerSizesIt()
		{
			PrideNixProject p = NewProject();
			p.UserOverlayTextDialog();
			TitleTextBox tb = Helper.TheTitle[0];
			ZuGraphics.RectangleF r = tb.Rect;
			// The first press-move grabs the box 10 pixels inside, and the second moves the
			// pointer by (20, 5): X shifts by 20, the width is kept, and a drag is not a click, so
			// Editing stays false.
			Helper.TitlePreview_MousePressMove(new ZuGraphics.PointF(r.X + 10, r.Y + 10));
			Helper.TitlePreview_MousePressMove(new ZuGraphics.PointF(r.X + 30, r.Y + 15));
			Helper.TitlePreview_MouseUp(new ZuGraphics.PointF(r.X + 30, r.Y + 15));
			Assert.Equal(r.X + 20, tb.Rect.X, 0);
			Assert.Equal(r.Width, tb.Rect.Width, 0);
			Assert.False(tb.Editing);

			r = tb.Rect;
			// Pressing 3 pixels inside the bottom-right corner grabs the resize handle: moving 40
			// pixels left shrinks the width by 40 while X stays put.
			Helper.TitlePreview_MousePressMove(new ZuGraphics.PointF(r.Right - 3, r.Bottom - 3));
			Helper.TitlePreview_MousePressMove(new ZuGraphics.PointF(r.Right - 43, r.Bottom - 3));
			Helper.TitlePreview_MouseUp(new ZuGraphics.PointF(r.Right - 43, r.Bottom - 3));
			Assert.Equal(r.X, tb.Rect.X, 0);
			Assert.Equal(r.Width - 40, tb.Rect.Width, 0);
		}
	}
}
