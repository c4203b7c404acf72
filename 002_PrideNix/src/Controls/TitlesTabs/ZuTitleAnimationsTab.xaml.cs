/*
 * Drives the title editor's animation tab, where the user picks no animation, scrolling or
 * type-out, a scroll direction and a speed. Each choice is shown on a looping preview and sent to
 * the shared title editor helper. Two example titles are built once the control has loaded, and
 * the preview is pointed at one of them or at nothing. Setup copies the selected text box's
 * settings into the buttons and slider. Checking a button in code fires its Checked handler, so
 * code and clicks run the same path, and UpdateDisplay advances the preview one tick per call.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ZuGraphics;
using ZuiOSLib;

namespace PrideNix.Controls.TitlesTabs
{
	public partial class ZuTitleAnimationsTab : UserControl
	{
		/// <summary>
		/// Setup does nothing until this is set, because the example titles and the slider range
		/// only exist after Loaded.
		/// </summary>
		bool isViewLoaded = false;

		//Example titles for display in the preview panel.
		ZuTitle scrollExampleTitle;
		ZuTitle typeOutExampleTitle;

		public ZuTitleAnimationsTab()
		{
			InitializeComponent();

            viewTitlePreview.UseCustomTitle = true;
			this.Loaded += new RoutedEventHandler(ZuTitleAnimationsTab_Loaded);
		}

		void ZuTitleAnimationsTab_Loaded(object sender, RoutedEventArgs e)
		{//Fired when this control is loaded by the system
			isViewLoaded = true;
			// The example titles are built before the slider is changed, so ValueChanged finds
			// them and does not return early; they also read RenderSize, which holds the laid-out
			// size by Loaded.
			SetupExampleAnimationTitles();

			sliderAnimationSpeed.Minimum = 1;
			sliderAnimationSpeed.Maximum = 15;
			// The range is 1 to 15. Scroll speed uses the slider value as is, while type-out uses
			// Maximum minus value plus 1 frames per letter, so 15 gives 1 frame and 1 gives 15;
			// starting at 15 means fastest in both modes.
			sliderAnimationSpeed.Value = 15;
		}

		public void UpdateDisplay()
		{
			// IsChecked is a nullable bool, so an indeterminate None button also stops the ticker.
			if (btnNone.IsChecked == false)
			{
                viewTitlePreview.IncTicker();
				viewTitlePreview.Refresh();
			}
		}

		private void SetupExampleAnimationTitles()
		{//Create example, animated titles to show the choisces available
			viewTitlePreview.PreviewMode = ZuTitlePreview.TitlePreviewMode.DisplayLoop;

			//Scrolling title
			scrollExampleTitle = new ZuTitle(PrideNixProject.theProject);
			scrollExampleTitle.EntranceEffect = ZuTitle.TitleEffects.kZuTitleEffectNone;
			scrollExampleTitle.ExitEffect = ZuTitle.TitleEffects.kZuTitleEffectNone;


			TitleTextBox scrollTextBox = new TitleTextBox();
			int x = 660;
			int y = 480;
			// With x = 660 and y = 480, the scroll box sits at (60, 100) and measures 580 by 280.
			scrollTextBox.Rect = new RectangleF(60, 100, x - 80, y - 200);
			scrollTextBox.Text = string.Format("{0}{0}{0}{0}{0}The quick brown fox jumped over the lazy dog. {0}The quick brown fox jumped over the lazy dog. {0} The quick brown fox jumped over the lazy dog. {0}", " ");

			scrollTextBox.UnScaledFontSize = 52;

			scrollTextBox.SetFont(ZuGraphics.ZuFont.WithFontFamilyName("Arial", scrollTextBox.UnScaledFontSize));
			scrollTextBox.ForeColor = ZuColor.White;
			scrollTextBox.OutlineSize = 0;
			scrollTextBox.Alignment = ZuGraphics.HorizontalAlignment.Justify;
			scrollTextBox.ShadowOffset = SizeF.Empty;

			scrollTextBox.ScrollDirection = TitleTextBox.ScrollMode.kZuScrollTopToBottom;
			scrollTextBox.ScrollSpeed = 3;
			scrollTextBox.SetScale(1);
			scrollExampleTitle.Add(scrollTextBox);
			// The scale comes from the preview's laid-out width, so this must run after layout.
			scrollExampleTitle.SetScale((int) viewTitlePreview.RenderSize.Width);
			scrollExampleTitle.Duration = 100;
            scrollTextBox.UpdateTextLines();
            scrollTextBox.ReCreateTextboxImage();
		

			//Type out style title
			typeOutExampleTitle = new ZuTitle(PrideNixProject.theProject);
			typeOutExampleTitle.EntranceEffect = ZuTitle.TitleEffects.kZuTitleEffectNone;
			typeOutExampleTitle.ExitEffect = ZuTitle.TitleEffects.kZuTitleEffectNone;

			TitleTextBox typeOutTextBox = new TitleTextBox();
			// Integer division gives x/8 = 82 and y/5 = 96; the width is 82 * 6 = 492 and the
			// height is (int)(480 / 1.5) = 320.
			typeOutTextBox.Rect = new RectangleF(x / 8, y / 5, x / 8 * 6, (int) (y / 1.5));
			typeOutTextBox.Text = string.Format("The quick brown fox jumped over the lazy dog. {0}The quick brown fox jumped over the lazy dog. {0} The quick brown fox jumped over the lazy dog. {0}", " ");
			typeOutTextBox.UnScaledFontSize = 58;

			typeOutTextBox.SetFont(ZuGraphics.ZuFont.WithFontFamilyName("Arial", typeOutTextBox.UnScaledFontSize));
			typeOutTextBox.ForeColor = ZuColor.White;
			typeOutTextBox.OutlineSize = 0;
			typeOutTextBox.Alignment = ZuGraphics.HorizontalAlignment.Justify;
			typeOutTextBox.ShadowOffset = SizeF.Empty;

            typeOutTextBox.TypeOut = true;
            typeOutTextBox.TypeOutFramesPerLetter = 2;
			typeOutTextBox.SetScale(1);
			// The duration allots TypeOutFramesPerLetter frames to each character, so with 2
			// frames it is Text.Length * 2.
			typeOutExampleTitle.Duration = typeOutTextBox.Text.Length* typeOutTextBox.TypeOutFramesPerLetter;
			typeOutExampleTitle.Add(typeOutTextBox);
			typeOutExampleTitle.SetScale((int) viewTitlePreview.RenderSize.Width);
            typeOutTextBox.UpdateTextLines();
            typeOutTextBox.ReCreateTextboxImage();

		}

		public void Setup()
		{//Called by the title editor when this control is loaded/initialized
			// With no helper there is no selected text box to read, so nothing is synced.
			if (ZuTitleEditorHelper.SharedHelper == null)	return;

			TitleTextBox tb = ZuTitleEditorHelper.SharedHelper.SelectedTextbox;
			if (isViewLoaded)
			{
				// Scrolling takes priority over TypeOut: a box that has both set is shown as
				// scrolling.
				if (tb.ScrollDirection != TitleTextBox.ScrollMode.kZuScrollNone)
				{
					//For scrolling titles
					btnScroll.IsChecked = true;
					// Checking btnScroll first runs its handler, which pushes the old slider
					// speed; this assignment then fires ValueChanged and pushes tb's speed, with
					// values outside 1 to 15 clamped by the slider.
					sliderAnimationSpeed.Value = tb.ScrollSpeed;
					SetDirectionButtons(tb.ScrollDirection);
                    scrollExampleTitle.TextBoxes[0].ScrollSpeed = tb.ScrollSpeed;
					scrollExampleTitle.TextBoxes[0].ScrollDirection = tb.ScrollDirection;
					scrollExampleTitle.UpdateLengthAsRequired();
					viewTitlePreview.theTitle = scrollExampleTitle;
				}
				else if (tb.TypeOut)
				{
					//Typeout mode
					btnTypeOut.IsChecked = true;
					SetDirectionButtons(tb.ScrollDirection);
					// This inverts the type-out mapping: 2 frames per letter gives 15 - 2 + 1 =
					// 14, and the next line maps 14 back to 2.
					sliderAnimationSpeed.Value = sliderAnimationSpeed.Maximum - tb.TypeOutFramesPerLetter + 1;
					typeOutExampleTitle.TextBoxes[0].TypeOutFramesPerLetter = (int)(sliderAnimationSpeed.Maximum - sliderAnimationSpeed.Value) + 1;

					typeOutExampleTitle.EntranceEffect = ZuTitle.TitleEffects.kZuTitleEffectNone;
					typeOutExampleTitle.ExitEffect = ZuTitle.TitleEffects.kZuTitleEffectNone;

					typeOutExampleTitle.UpdateLengthAsRequired();
					viewTitlePreview.theTitle = typeOutExampleTitle;
				}
				else
				{//None
					btnNone.IsChecked = true;
					SetDirectionButtons(tb.ScrollDirection);

					viewTitlePreview.theTitle = null;
				}

				viewTitlePreview.Refresh();
			}
		}

		void SetDirectionButtons(TitleTextBox.ScrollMode dir)
		{
			// Each case clears the other three buttons and checks its own only if it is not
			// already checked. When that button's Checked handler calls back through SetDirection,
			// the second pass finds it checked and stops. ScrollNone matches no case and only
			// updates the length.
			switch (dir)
			{
				case TitleTextBox.ScrollMode.kZuScrollBottomToTop:
					btnUp.IsChecked = false;
					btnLeft.IsChecked = false;
					btnRight.IsChecked = false;
					if (btnDown.IsChecked != true) btnDown.IsChecked = true;
					scrollExampleTitle.TextBoxes[0].Alignment = ZuGraphics.HorizontalAlignment.Justify;
					break;

				case TitleTextBox.ScrollMode.kZuScrollTopToBottom:
					btnDown.IsChecked = false;
					btnLeft.IsChecked = false;
					btnRight.IsChecked = false;
					if (btnUp.IsChecked != true) btnUp.IsChecked = true;
					scrollExampleTitle.TextBoxes[0].Alignment = ZuGraphics.HorizontalAlignment.Justify;
					break;

				case TitleTextBox.ScrollMode.kZuScrollLeftToRight:
					btnDown.IsChecked = false;
					btnLeft.IsChecked = false;
					btnUp.IsChecked = false;
					if (btnRight.IsChecked != true) btnRight.IsChecked = true;
					scrollExampleTitle.TextBoxes[0].Alignment = ZuGraphics.HorizontalAlignment.Center;
					break;

				case TitleTextBox.ScrollMode.kZuScrollRightToLeft:
					btnDown.IsChecked = false;
					btnUp.IsChecked = false;
					btnRight.IsChecked = false;
					if (btnLeft.IsChecked != true) btnLeft.IsChecked = true;
					// Vertical scrolls justify the example text, left-to-right centres it and
					// right-to-left left-aligns it.
					scrollExampleTitle.TextBoxes[0].Alignment = ZuGraphics.HorizontalAlignment.Left;
					break;
			}

			scrollExampleTitle.UpdateLengthAsRequired();
		}

		void SetDirection(TitleTextBox.ScrollMode dir)
		{
			SetDirectionButtons(dir);
			if (scrollExampleTitle == null) return;

			scrollExampleTitle.TextBoxes[0].ScrollDirection = dir;
			// The helper receives the direction just stored on the example box, and then the
			// preview ticker is reset.
			ZuTitleEditorHelper.SharedHelper.SetScrollDirection(scrollExampleTitle.TextBoxes[0].ScrollDirection);
			viewTitlePreview.ResetTicker();
		}

		void SetAnimationOptionChanged(ZuTitle.AnimationType type)
		{
			// Each case sets the preview title, the helper's animation type and the three mode
			// buttons together. UpdateTitleSpeeds sends only the checked mode's speed; when this
			// is reached from a Checked handler, that button is already checked.
			switch (type)
			{
				case ZuTitle.AnimationType.kZuAnimationNone:
					DispayDirection(false);

					canvSpeedControls.Visibility = System.Windows.Visibility.Collapsed;
					viewTitlePreview.theTitle = null;
					viewTitlePreview.Refresh();
					ZuTitleEditorHelper.SharedHelper.SetAnimationType(ZuTitle.AnimationType.kZuAnimationNone);

					btnNone.IsChecked = true;
					btnScroll.IsChecked = false;
					btnTypeOut.IsChecked = false;
					break;

				case ZuTitle.AnimationType.kZuAnimationScrolling:
					DispayDirection(true);
					
					canvSpeedControls.Visibility = System.Windows.Visibility.Visible;
					viewTitlePreview.ResetTicker();
					viewTitlePreview.theTitle = scrollExampleTitle;
					viewTitlePreview.Refresh();

					ZuTitleEditorHelper.SharedHelper.SetAnimationType(ZuTitle.AnimationType.kZuAnimationScrolling);
					UpdateTitleSpeeds();

					btnNone.IsChecked = false;
					btnScroll.IsChecked = true;
					btnTypeOut.IsChecked = false;
					break;

				// Type-out has no direction, so the direction buttons are hidden while the speed
				// controls stay visible.
				case ZuTitle.AnimationType.kZuAnimationTypeOutHorizontal:
					viewTitlePreview.ResetTicker();
					viewTitlePreview.theTitle = typeOutExampleTitle;
					viewTitlePreview.Refresh();
					
                    DispayDirection(false);
					
					canvSpeedControls.Visibility = System.Windows.Visibility.Visible;

					ZuTitleEditorHelper.SharedHelper.SetAnimationType(ZuTitle.AnimationType.kZuAnimationTypeOutHorizontal);
					UpdateTitleSpeeds();

					btnNone.IsChecked = false;
					btnScroll.IsChecked = false;
					btnTypeOut.IsChecked = true;
					break;
			}

			viewTitlePreview.ResetTicker();
		}

		private void DispayDirection(bool display)
		{
			Visibility vis = Visibility.Visible;
			// Hidden keeps the buttons' layout space, unlike the Collapsed used for the speed
			// controls.
			if (!display) vis = Visibility.Hidden;

			btnDown.Visibility = vis;
			btnUp.Visibility = vis;
			btnLeft.Visibility = vis;
			btnRight.Visibility = vis;
		}

		private void sliderAnimationSpeed_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			UpdateTitleSpeeds();
		}

		private void UpdateTitleSpeeds()
		{
			// This guards against ValueChanged firing before Loaded has built the example titles.
			if (scrollExampleTitle == null || typeOutExampleTitle == null) return;

			// Both examples are updated whatever the mode, so switching mode later already shows
			// the current speed; each duration is recomputed from the new speed.
			scrollExampleTitle.TextBoxes[0].ScrollSpeed = (int) sliderAnimationSpeed.Value;
			scrollExampleTitle.Duration = scrollExampleTitle.TextBoxes[0].GetRequiredLength();

			typeOutExampleTitle.TextBoxes[0].TypeOutFramesPerLetter = (int)( sliderAnimationSpeed.Maximum - sliderAnimationSpeed.Value) + 1;
			typeOutExampleTitle.Duration = typeOutExampleTitle.TextBoxes[0].GetRequiredLength();

			// Only the checked mode's speed is sent to the helper; with None checked, nothing is
			// sent.
			if (btnScroll.IsChecked == true)
			{
				ZuTitleEditorHelper.SharedHelper.SetScrollSpeed((float)scrollExampleTitle.TextBoxes[0].ScrollSpeed);
			}
			else if (btnTypeOut.IsChecked == true)
			{
				ZuTitleEditorHelper.SharedHelper.SetTypeOutSpeed((float)typeOutExampleTitle.TextBoxes[0].TypeOutFramesPerLetter);
			}
			viewTitlePreview.ResetTicker();
		}

		private void btnUp_Checked(object sender, RoutedEventArgs e)
		{
			SetDirection(TitleTextBox.ScrollMode.kZuScrollTopToBottom);
		}

		private void btnDown_Checked(object sender, RoutedEventArgs e)
		{
			SetDirection(TitleTextBox.ScrollMode.kZuScrollBottomToTop);
		}

		private void btnLeft_Checked(object sender, RoutedEventArgs e)
		{
			SetDirection(TitleTextBox.ScrollMode.kZuScrollRightToLeft);
		}

		private void btnRight_Checked(object sender, RoutedEventArgs e)
		{
			SetDirection(TitleTextBox.ScrollMode.kZuScrollLeftToRight);
		}

		private void btnNone_Checked(object sender, RoutedEventArgs e)
		{
			SetAnimationOptionChanged(ZuTitle.AnimationType.kZuAnimationNone);
		}

		private void btnScroll_Checked(object sender, RoutedEventArgs e)
		{
			SetAnimationOptionChanged(ZuTitle.AnimationType.kZuAnimationScrolling);
		}

		private void btnTypeOut_Checked(object sender, RoutedEventArgs e)
		{
			SetAnimationOptionChanged(ZuTitle.AnimationType.kZuAnimationTypeOutHorizontal);
		}
	}
}
