/*
 * Exercises the WinForms controls on a real 900×700 form that is shown, usually by calling each
 * control's protected mouse handlers through reflection and then pumping messages with
 * Application.DoEvents. Helpers find nested controls recursively and read private fields by name,
 * so the tests rely on those field names as they stand. Since xUnit creates a class instance for
 * each test, every test gets its own form, disposed afterwards. The eye-dropper test is the
 * exception: it posts a left-button message through the toolkit's internal XplatUI class and pumps
 * the loop until the dropper reports.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ColorPicker;
using LorriBex;
using MB.Controls;
using Xunit;

namespace Tests.Forms
{
	/// <summary>
	/// The WinForms library (001, 007) driven through its controls on a shown form under Xvfb.
	/// Mouse input is delivered through each control's own mouse handlers.
	/// </summary>
	[Collection("WinForms")]
	public class FormsTests : IDisposable
	{
		readonly Form form = new Form { ClientSize = new Size(900, 700) };

		public void Dispose() { form.Dispose(); }

		void ShowWith(params Control[] controls)
		{
			// Controls are added before the form is shown, and DoEvents lets handles and layout
			// settle before any press.
			form.Controls.AddRange(controls);
			form.Show();
			Application.DoEvents();
		}

		static void Invoke(Control c, string method, EventArgs e)
		{
			// The handlers are protected members of Control and are found there; Invoke dispatches
			// virtually, so each control's own override runs.
			typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, new object[] { e });
		}

		/// <summary>Press and release a mouse button on c at p; a left click also clicks.</summary>
		static void Press(Control c, Point p, MouseButtons button = MouseButtons.Left)
		{
			// One click, with a wheel delta of zero; the same arguments serve for the down, up and
			// click calls.
			MouseEventArgs e = new MouseEventArgs(button, 1, p.X, p.Y, 0);
			Invoke(c, "OnMouseDown", e);
			Invoke(c, "OnMouseUp", e);
			// A right press raises no Click, as with a real mouse.
			if (button == MouseButtons.Left)
				Invoke(c, "OnClick", e);
			Application.DoEvents();
		}

		static Point Centre(Control c) { return new Point(c.Width / 2, c.Height / 2); }

		static IEnumerable<T> All<T>(Control root) where T : Control
		{
			// Depth first, yielding each control before its descendants, so First and Single see
			// the outermost match first.
			foreach (Control c in root.Controls)
			{
				if (c is T) yield return (T)c;
				foreach (T t in All<T>(c)) yield return t;
			}
		}

		static T Field<T>(object o, string name)
		{
			// Looks only on the object's runtime type, because GetField with NonPublic does not
			// return private fields declared in a base class.
			return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
		}

		[Fact]
		public void TheInnerBevelBlurOfAButtonShapesItsPressedLook()
		{
			Func<float, Bitmap> pressed = blur =>
			{
				// A fresh button for each blur value, so the two overlays are built independently
				// by DoSetupImages2.
				ZuRoundButton b = new ZuRoundButton { Size = new Size(60, 40), InnerBevelBlurrAmount = blur };
				b.DoSetupImages2();
				return Field<Bitmap>(b, "_mDepressedImageOverlay");
			};
			Bitmap sharp = pressed(0.5f), soft = pressed(6f);
			// Passes if any pixel differs between blur 0.5 and blur 6. Index i maps to (i % width,
			// i / width); at width 60, i = 125 is (5,2).
			Assert.Contains(Enumerable.Range(0, sharp.Width * sharp.Height),
				i => sharp.GetPixel(i % sharp.Width, i / sharp.Width) != soft.GetPixel(i % sharp.Width, i / sharp.Width));
		}

		[Fact]
		public void ButtonClickSelectsItWithinItsGroupAndItsPopupSetsTheChoice()
		{
			ZuRoundButtonGroup group = new ZuRoundButtonGroup { Size = new Size(300, 120) };
			ZuToolBtnBlue a = new ZuToolBtnBlue { Value = 1 };
			ZuToolBtnBlue b = new ZuToolBtnBlue { Value = 2, Left = 70 };
			group.Controls.Add(a);
			group.Controls.Add(b);
			ZuToolBtnGreen multi = new ZuToolBtnGreen { Top = 150 };
			ShowWith(group, multi);
			// The popup is built for the green button before any press, and it stays hidden until
			// the right press.
			HoverBoxCutJoinTimeline box = new HoverBoxCutJoinTimeline(multi, form);
			int clicks = 0, changes = 0;
			a.Click += delegate { clicks++; };
			// Both presses change the group's selection, so two changes are expected.
			group.SelectedButtonChanged += delegate { changes++; };

			Press(a, Centre(a));
			Assert.Equal(1, clicks);
			Assert.True(a.Selected);
			Press(b, Centre(b));
			Assert.True(b.Selected);
			Assert.False(a.Selected);
			Assert.Equal(2, group.SelectedValue);
			Assert.Equal(2, changes);

			// The right press opens the popup but raises no Click.
			Press(multi, Centre(multi), MouseButtons.Right);
			Assert.True(box.Visible);
			// The first outline button in the popup is expected to be the split choice.
			ZuRoundButton split = All<ZuOutlineToolBtn>(box).First();
			Press(split, Centre(split));
			Assert.Equal(SplitJoinMode.Split, multi.Value);
			Assert.False(box.Visible);
		}

		[Fact]
		public void SelectingATabShowsItsPage()
		{
			LorriBex.WinForms.ZuTabCtrl tabs = new LorriBex.WinForms.ZuTabCtrl();
			Zu3TabCtrl tabs3 = new Zu3TabCtrl { Left = 400, Size = new Size(200, 200) };
			ShowWith(tabs, tabs3);
			int changed = 0;
			tabs.TabChanged += delegate { changed++; };

			// Tab rectangles run down the right edge, 62 px apart from y 25; tab 1 is Sound.
			Press(tabs, new Point(296 + 18, 25 + 62 + 26));
			Assert.Equal(LorriBex.WinForms.ZuTabCtrl.VisblePanel.Sound, tabs.CurrentPanel);
			Assert.True(tabs.Panel2.Visible);
			Assert.False(tabs.Panel5.Visible);
			Assert.Equal(1, changed);

			// Presses the third tab 5 px below its top, at its horizontal centre, using its
			// private rectangle.
			Rectangle tab3 = Field<Rectangle>(tabs3, "Panel3Tab");
			Press(tabs3, new Point(tab3.X + tab3.Width / 2, tab3.Y + 5));
			Assert.Equal(Zu3TabCtrl.CurrentTab.Tab3, tabs3.CurrentMode);
			Assert.True(tabs3.Panel3.Visible);
			Assert.False(tabs3.Panel1.Visible);
		}

		[Fact]
		public void ColourDialogReturnsTheColourPickedInItsListOrEditorWithOpacity()
		{
			using (ColorPickerDialog dlg = new ColorPickerDialog(true))
			{
				dlg.Show();
				Application.DoEvents();
				ColorPickerCtrl editor = All<ColorPickerCtrl>(dlg).Single();
				ColorListBox list = All<ColorListBox>(dlg).Single();
				Assert.Equal(840, list.Items.Count);

				// The square's top-right corner is full colour; the opacity bar beside the hue bar is
				// half way at its middle.
				int side = Math.Min(editor.Width - 16 - 56, editor.Height - 48);
				// The square starts at (8,8), so this press is its top-right pixel, the fully
				// saturated colour.
				Press(editor, new Point(8 + side - 1, 8));
				// Past the square come a gap of 8, a hue bar 20 wide, and another gap of 8; the
				// press lands 10 px into the opacity bar, at half the square's height, so alpha
				// comes out near half.
				Press(editor, new Point(8 + side + 8 + 20 + 8 + 10, 8 + side / 2));
				Color edited = dlg.SelectedColour;
				Assert.InRange(edited.A, 120, 135);
				Assert.Equal(255, Math.Max(edited.R, Math.Max(edited.G, edited.B)));

				// Entering the list shows the nearest colour there; picking an item returns it.
				TabControl tabs = All<TabControl>(dlg).Single();
				// Switching to the list tab selects the list entry nearest the edited colour; item
				// 7 is then expected to be black.
				tabs.SelectedIndex = 1;
				Application.DoEvents();
				Assert.NotEqual(-1, list.SelectedIndex);
				list.SelectedIndex = 7;
				Assert.Equal(Color.Black, dlg.SelectedColour);
			}
		}

		[Fact]
		public void DualColourSelectorPicksFromItsPaletteAndThroughTheDialog()
		{
			ZuDualColorSelector selector = new ZuDualColorSelector { Size = new Size(300, 60) };
			ShowWith(selector);
			ColourPicker palette = All<ColourPicker>(selector).Single();
			// The palette's private swatch rectangles. A left press sets the fill colour and a
			// right press sets the line colour.
			List<Rectangle> swatches = Field<List<Rectangle>>(palette, "colorRects");
			Press(palette, new Point(swatches[4].X + 2, swatches[4].Y + 2));
			Assert.Equal(Color.Orange, selector.FillColour);
			Press(palette, new Point(swatches[3].X + 2, swatches[3].Y + 2), MouseButtons.Right);
			Assert.Equal(Color.IndianRed, selector.LineColour);

			// The triangle opens the dialog; a colour picked there becomes the active colour.
			Timer timer = new Timer { Interval = 100 };
			// The timer ticks inside the message loop while the dialog is up. Once it finds the
			// visible dialog, it stops, picks list item 0 and sets DialogResult to OK, which
			// closes the dialog.
			timer.Tick += delegate
			{
				ColorPickerDialog dlg = Application.OpenForms.OfType<ColorPickerDialog>().FirstOrDefault(d => d.Visible);
				if (dlg == null) return;
				timer.Stop();
				All<TabControl>(dlg).Single().SelectedIndex = 1;
				All<ColorListBox>(dlg).Single().SelectedIndex = 0;
				dlg.DialogResult = DialogResult.OK;
			};
			timer.Start();
			// Presses inside the 20-px square at the bottom-right corner, 6 px in from its left
			// and 2 px down from its top.
			Press(selector, new Point(selector.Width - 20 + 6, selector.Height - 20 + 2));
			timer.Dispose();
			Assert.Equal(Color.AliceBlue, selector.FillColour);
			// Picking through the dialog changes only the fill colour, so the line colour stays
			// IndianRed.
			Assert.Equal(Color.IndianRed, selector.LineColour);
		}

		[Fact]
		public void MovingTheZoomSliderChangesTheZoom()
		{
			ZuZoomControl zoom = new ZuZoomControl();
			ShowWith(zoom);
			// Starts at zoom 1, so pressing the slider's minimum is a real change and raises the
			// event.
			zoom.ZoomAmount = 1;
			int changed = 0;
			zoom.ZoomWindowChanged += delegate { changed++; };
			ColorSlider slider = All<ColorSlider>(zoom).Single();

			// The vertical slider has its minimum at the bottom; value 0 is zoom 10.
			Press(slider, new Point(slider.Width / 2, slider.Height - 1));
			Assert.Equal(10, zoom.ZoomAmount);
			Assert.True(changed > 0);
			Assert.Equal("1000%", All<Label>(zoom).Single().Text);
		}

		[Fact]
		public void ToolPalettesRaiseTabChangedWhenAToolButtonIsPressed()
		{
			ZuPaintControls paint = new ZuPaintControls();
			ZuBlueScreenControls chroma = new ZuBlueScreenControls { Left = 280 };
			ZuCaptureHomeCtrls home = new ZuCaptureHomeCtrls { Left = 560 };
			ShowWith(paint, chroma, home);
			int changed = 0;
			paint.TabChanged += delegate { changed++; };
			chroma.TabChanged += delegate { changed++; };
			home.TabChanged += delegate { changed++; };

			// Tool buttons are found by the enum value stored on each button, not by their
			// position.
			ZuRoundButton fill = All<ZuRoundButton>(paint).First(b => DrawingTools.Fill.Equals(b.Value));
			Press(fill, Centre(fill));
			Assert.Equal(DrawingTools.Fill, paint.CurrentTool);
			Assert.True(paint.FillPanel.Visible);
			Assert.False(paint.BrushPanel.Visible);

			ZuRoundButton rubber = All<ZuRoundButton>(chroma).First(b => ChromaTools.Rubber.Equals(b.Value));
			Press(rubber, Centre(rubber));
			Assert.Equal(ChromaTools.Rubber, chroma.CurrentTool);
			Assert.True(chroma.RubberPanel.Visible);

			ZuRoundButton export = All<ZuRoundButton>(home).First(b => CaptureHomeModes.Export.Equals(b.Value));
			Press(export, Centre(export));
			Assert.Equal(CaptureHomeModes.Export, home.CurrentMode);
			Assert.True(home.ExportFilmPanel.Visible);
			// Each palette raised TabChanged at least once, so the three presses give at least 3.
			Assert.True(changed >= 3);
		}

		[Fact]
		public void EyeDropperPicksThePixelColourOfAWindow()
		{
			Panel target = new Panel { BackColor = Color.FromArgb(10, 200, 30), Bounds = new Rectangle(300, 10, 60, 40) };
			ZuEyeDropper dropper = new ZuEyeDropper();
			ShowWith(dropper, target);
			bool picked = false;
			dropper.LeftClickColorChanged += delegate { picked = true; };
			dropper.Start();
			try
			{
				// A left button press on the window, through the application's message loop.
				Type msg = typeof(Control).Assembly.GetType("System.Windows.Forms.Msg");
				MethodInfo post = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI")
					.GetMethod("PostMessage", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public, null, new[] { typeof(IntPtr), msg, typeof(IntPtr), typeof(IntPtr) }, null);
				// 0x201 is the Win32 left-button-down message. A wParam of 1 marks the left
				// button, and lParam packs y in the high 16 bits and x in the low 16, giving
				// (20,12) inside the 60×40 panel.
				post.Invoke(null, new object[] { target.Handle, Enum.ToObject(msg, 0x201), (IntPtr)1, (IntPtr)((12 << 16) | 20) });
				// Pumps the loop up to 20 times, stopping as soon as the dropper reports a pick.
				for (int i = 0; i < 20 && !picked; i++)
					Application.DoEvents();
			}
			finally
			{
				// The dropper is stopped even if posting the message throws.
				dropper.Stop();
			}

			Assert.True(picked);
			// The picked colour must equal the panel's background.
			Assert.Equal(target.BackColor.ToArgb(), dropper.LeftClickedColor.ToArgb());
		}

		[Fact]
		public void ImageListInAScrollBoxShowsItsItemsAndReportsTheOneSelected()
		{
			ZuScrollBox box = new ZuScrollBox { Size = new Size(260, 200) };
			ZuMultiColumnImageListBox list = new ZuMultiColumnImageListBox { Dock = DockStyle.Fill };
			box.ContentPanel.Controls.Add(list);
			ShowWith(box);
			foreach (string name in new[] { "a", "b", "c" })
				list.AddItem(new Bitmap(20, 20), name);
			Application.DoEvents();
			object reported = null;
			list.SelectedIndexChanged += delegate { reported = list.SelectedValue; };

			// The list's first child holds one control per item, in the order they were added.
			Control[] items = list.Controls[0].Controls.Cast<Control>().ToArray();
			Assert.Equal(3, items.Length);
			// Each item must be visible and lie at least partly inside the inner panel's client
			// area.
			Assert.All(items, item => Assert.True(item.Visible && list.Controls[0].ClientRectangle.IntersectsWith(item.Bounds)));
			Press(items[1], Centre(items[1]));
			// The value reported for the second item is its name, "b".
			Assert.Equal("b", reported);
			Assert.Equal(1, list.SelectedIndex);
		}
	}
}
