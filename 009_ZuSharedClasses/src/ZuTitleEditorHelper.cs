using System;
using System.Collections.Generic;
using System.Drawing;
using ZuGraphics;
using SizeF = ZuGraphics.SizeF;
using PointF = ZuGraphics.PointF;
using RectangleF = ZuGraphics.RectangleF;
using HorizontalAlignment = ZuGraphics.HorizontalAlignment;
using Size = System.Drawing.Size;

namespace ZuiOSLib
{
	/// <summary>
	/// The title editor's logic, shared by the editor window and its tabs while one is open. It
	/// edits a copy of the title (TheTitle) with its own undo steps, and reaches the window only
	/// through the callbacks the window sets. Text boxes are laid out in the preview's pixels;
	/// the title scales them to every other size.
	/// </summary>
	public class ZuTitleEditorHelper
	{
		public enum TitleEffectLocation { Entrance, Exit, IN = Entrance }

		public const string ExampleTitleText = "Title";
		public const string ExampleCreditsText = "Credits\r\n\r\nDirected by\r\n\r\nStarring";

		/// <summary>Set when the only background the title may have is the fisheye one.</summary>
		public static bool FisheyeOnly;

		public static ZuTitleEditorHelper SharedHelper { get; private set; }

		public static void CreateSharedHelper()
		{
			DisposeSharedHelper();
			SharedHelper = new ZuTitleEditorHelper();
		}

		/// <summary>A title that was never committed goes with the helper.</summary>
		public static void DisposeSharedHelper()
		{
			SharedHelper = null;
		}

		// The window's side.
		public Action<bool, bool> SetUndoRedoBtns;
		public event Func<TitleTextBox> GetSelectedStyle;
		public event Func<string> GetCurrentEditingTextBoxText;
		public event Action RefreshPreviewWindow, RemoveCurrentEditingText, UpdateControlsForTextBox, ResetTicker, StartAnimationsBoxPreview;
		public event Action<string> SelectPresetStyle, SetWindowTitle;
		public event Action<int> SelectSpeechBubble, SetTitleOptionsTabIndex;
		public event Action<ZuImage> SetBackgroundImage;
		public event Action<bool> ShowBackgroundButton;
		public event Action<TitleTextBox, bool> EditTextBox;
		public event EventHandler EntranceExitEffectChanged;

		public ZuTitle TheTitle { get; private set; }
		public ZuTitle Title { get { return TheTitle; } }
		/// <summary>The title being edited as it is in the project; null for a new one.</summary>
		public ZuTitle OriginalTitle { get; private set; }
		public TitleTextBox SelectedTextbox { get; private set; }
		public TitleTextBox.ResizeState CurResizeState { get; private set; }
		/// <summary>The background being chosen; the title takes it when it is set.</summary>
		public AutoGenerateInformation BackgroundInfo;
		public AutoGenerateInformation Background { get { return TheTitle.BackgroundGenerateInfo; } }

		ZuTitle.TitleInitMode mode;
		int startFrame;
		bool dragged;
		PointF lastPoint;
		SizeF previewSize = new SizeF(640, 480);
		readonly Stack<ZuTitle> undos = new Stack<ZuTitle>(), redos = new Stack<ZuTitle>();

		public SizeF TitlePreviewWindowSize
		{
			get { return previewSize; }
			set
			{
				if (value.Width < 1) return;
				previewSize = value;
				TheTitle.SetScale((int)value.Width);
				if (SelectedTextbox != null && SelectedTextbox.Editing)
					PlaceEditor(SelectedTextbox);
				Refresh();
			}
		}

		/// <summary>
		/// Starts editing: a copy of titleToEdit, or a new title for the job with one example box in
		/// the style the window has selected (else the first preset). An inserted title or credits
		/// get a plain background; the others lie over the film.
		/// </summary>
		public void Init(ZuTitle.TitleInitMode initMode, ZuTitle titleToEdit, int startFrameIndex, SizeF previewWindowSize)
		{
			mode = initMode;
			startFrame = startFrameIndex;
			OriginalTitle = titleToEdit;
			if (previewWindowSize.Width >= 1) previewSize = previewWindowSize;
			if (titleToEdit != null)
				TheTitle = Utilities.Clone(titleToEdit);
			else
			{
				TheTitle = new ZuTitle(PrideNixProject.theProject);
				TheTitle.startFrame = startFrame;
				Size frame = PrideNixProject.theProject.CaptureFrameSize;
				float h = 640f * frame.Height / frame.Width;
				TitleTextBox tb = NewTextBox(initMode == ZuTitle.TitleInitMode.Credits ? ExampleCreditsText : ExampleTitleText);
				if (initMode == ZuTitle.TitleInitMode.SubTitles)
					tb.Rect = new RectangleF(40, h * 0.72, 560, h * 0.22);
				else
					tb.Rect = new RectangleF(60, h * 0.25, 520, h * 0.5);
				if (initMode == ZuTitle.TitleInitMode.SpeechBubble)
				{
					tb.Rect = new RectangleF(200, h * 0.3, 240, h * 0.25);
					List<ZuSpeechBubble> bubbles = TitleTextBox.LoadSpeechBubbles();
					if (bubbles.Count > 0) tb.SpeechBubble = bubbles[0];
				}
				if (initMode == ZuTitle.TitleInitMode.Credits)
					tb.ScrollDirection = TitleTextBox.ScrollMode.kZuScrollBottomToTop;
				if (initMode == ZuTitle.TitleInitMode.InsertTitle || initMode == ZuTitle.TitleInitMode.Credits)
					TheTitle.BackgroundGenerateInfo = new AutoGenerateInformation();
				TheTitle.Add(tb);
				tb.SetScale(1);
				TheTitle.UpdateLengthAsRequired();
			}
			TheTitle.SetScale((int)previewSize.Width);
			BackgroundInfo = TheTitle.BackgroundGenerateInfo == null ? null : TheTitle.BackgroundGenerateInfo.Clone();
			undos.Clear();
			redos.Clear();
			Select(TheTitle.Count > 0 ? TheTitle[0] : null);

			if (SetWindowTitle != null) SetWindowTitle(LocalizeTools.GetString("_" + initMode));
			bool hasBackground = TheTitle.BackgroundGenerateInfo != null;
			if (ShowBackgroundButton != null) ShowBackgroundButton(hasBackground);
			if (hasBackground) ShowBackground();
			if (SelectedTextbox != null && SelectPresetStyle != null) SelectPresetStyle(SelectedTextbox.Text);
			if (SelectSpeechBubble != null) SelectSpeechBubble(SelectedTextbox != null && SelectedTextbox.SpeechBubble != null ? 1 : 0);
			if (SetTitleOptionsTabIndex != null) SetTitleOptionsTabIndex(initMode == ZuTitle.TitleInitMode.SpeechBubble ? 3 : 0);
			UpdateButtons();
			Refresh();
		}

		TitleTextBox NewTextBox(string text)
		{
			TitleTextBox style = GetSelectedStyle != null ? GetSelectedStyle() : null;
			if (style == null) style = SelectedTextbox;
			if (style == null)
			{
				List<TitleTextBox> presets = TitleTextBox.LoadPresetStyles();
				style = presets.Count > 0 ? presets[0] : new TitleTextBox();
			}
			var tb = new TitleTextBox(style);
			tb.Text = text;
			return tb;
		}

		/// <summary>Adds a box in the current style below the middle of the frame and starts editing it.</summary>
		public void AddNewTextBox()
		{
			SaveStateForUndo();
			StopEditingAllTextBoxes();
			TitleTextBox tb = NewTextBox(ExampleTitleText);
			float scale = previewSize.Width < 1 ? 1 : (float)previewSize.Width / 640f;
			tb.SetScale(scale);
			tb.Rect = new RectangleF(previewSize.Width * 0.15, previewSize.Height * 0.55, previewSize.Width * 0.7, previewSize.Height * 0.25);
			TheTitle.Add(tb);
			tb.UpdateTextLines();
			Select(tb);
			if (EditTextBox != null) EditTextBox(tb, true);
			Refresh();
		}

		public void DeleteSelectedTextBox()
		{
			if (SelectedTextbox == null) return;
			SaveStateForUndo();
			TheTitle.Remove(SelectedTextbox);
			Select(TheTitle.Count > 0 ? TheTitle[0] : null);
			TheTitle.UpdateLengthAsRequired();
			Refresh();
		}

		/// <summary>Takes the typed text into the boxes being edited and ends their editing.</summary>
		public void StopEditingAllTextBoxes()
		{
			foreach (TitleTextBox tb in TheTitle.TextBoxes)
			{
				if (!tb.Editing) continue;
				string text = GetCurrentEditingTextBoxText != null ? GetCurrentEditingTextBoxText() : null;
				if (!string.IsNullOrEmpty(text) && text != tb.Text)
				{
					SaveStateForUndo();
					tb.Text = text;
				}
				tb.Editing = false;
				Rebuild(tb);
				if (RemoveCurrentEditingText != null) RemoveCurrentEditingText();
			}
			TheTitle.UpdateLengthAsRequired();
			Refresh();
		}

		/// <summary>Puts the title into the project (see PrideNixProject.CommitTitle).</summary>
		public void CommitTitle()
		{
			StopEditingAllTextBoxes();
			foreach (TitleTextBox tb in TheTitle.TextBoxes) { tb.Selected = false; tb.Editing = false; }
			TheTitle.Selected = false;
			bool insert = mode == ZuTitle.TitleInitMode.InsertTitle || mode == ZuTitle.TitleInitMode.Credits;
			PrideNixProject.theProject.CommitTitle(TheTitle, OriginalTitle, startFrame, insert);
		}

		#region undo
		/// <summary>Keeps the title as it is now, for Undo; a new change clears what Redo had.</summary>
		public void SaveStateForUndo()
		{
			undos.Push(Utilities.Clone(TheTitle));
			redos.Clear();
			UpdateButtons();
		}

		/// <summary>Goes back one step and shows the options tab the user was on.</summary>
		public void Undo(int tabIndex)
		{
			if (undos.Count == 0) return;
			Restore(undos.Pop(), redos, tabIndex);
		}

		public void Redo(int tabIndex)
		{
			if (redos.Count == 0) return;
			Restore(redos.Pop(), undos, tabIndex);
		}

		void Restore(ZuTitle state, Stack<ZuTitle> other, int tabIndex)
		{
			int selected = SelectedTextbox == null ? 0 : TheTitle.TextBoxes.IndexOf(SelectedTextbox);
			if (RemoveCurrentEditingText != null) RemoveCurrentEditingText();
			other.Push(TheTitle);
			TheTitle = state;
			TheTitle.SetScale((int)previewSize.Width);
			Select(TheTitle.Count == 0 ? null : TheTitle[Math.Max(0, Math.Min(selected, TheTitle.Count - 1))]);
			UpdateButtons();
			if (SetTitleOptionsTabIndex != null) SetTitleOptionsTabIndex(tabIndex);
			Refresh();
		}

		void UpdateButtons()
		{
			if (SetUndoRedoBtns != null) SetUndoRedoBtns(undos.Count > 0, redos.Count > 0);
		}
		#endregion

		#region selecting, moving and sizing boxes in the preview
		void Select(TitleTextBox tb)
		{
			foreach (TitleTextBox t in TheTitle.TextBoxes) t.Selected = t == tb;
			SelectedTextbox = tb;
			if (UpdateControlsForTextBox != null) UpdateControlsForTextBox();
		}

		TitleTextBox HitTest(PointF p)
		{
			for (int i = TheTitle.Count - 1; i >= 0; i--)
				if (TheTitle[i].Rect.Contains(p)) return TheTitle[i];
			return null;
		}

		/// <summary>
		/// A drag that starts on a box moves it, or sizes it when it starts within 12 pixels of
		/// the box's bottom-right corner.
		/// </summary>
		public void TitlePreview_MousePressMove(PointF p)
		{
			if (CurResizeState == TitleTextBox.ResizeState.None)
			{
				TitleTextBox hit = HitTest(p);
				if (hit == null) return;
				SaveStateForUndo();
				Select(hit);
				RectangleF r = hit.Rect;
				CurResizeState = r.Right - p.X < 12 && r.Bottom - p.Y < 12 ? TitleTextBox.ResizeState.Resize : TitleTextBox.ResizeState.Move;
				TheTitle.ShowResizeHandles = true;
				lastPoint = p;
				dragged = false;
				return;
			}
			TitleTextBox tb = SelectedTextbox;
			RectangleF rect = tb.Rect;
			if (CurResizeState == TitleTextBox.ResizeState.Move)
				rect.Offset(p.X - lastPoint.X, p.Y - lastPoint.Y);
			else
				rect.Size = new SizeF(Math.Max(20, rect.Width + p.X - lastPoint.X), Math.Max(20, rect.Height + p.Y - lastPoint.Y));
			lastPoint = p;
			dragged = true;
			tb.Rect = rect;
			PlaceEditor(tb);
			Rebuild(tb);
			Refresh();
		}

		/// <summary>Ends a drag; a click without one edits the box under it, or ends editing off the boxes.</summary>
		public void TitlePreview_MouseUp(PointF p)
		{
			bool wasDrag = CurResizeState != TitleTextBox.ResizeState.None && dragged;
			CurResizeState = TitleTextBox.ResizeState.None;
			TheTitle.ShowResizeHandles = false;
			if (wasDrag) { Refresh(); return; }
			TitleTextBox hit = HitTest(p);
			if (hit == null)
			{
				StopEditingAllTextBoxes();
				return;
			}
			Select(hit);
			if (EditTextBox != null) EditTextBox(hit, false);
			Refresh();
		}

		void PlaceEditor(TitleTextBox tb)
		{
			RectangleF r = tb.Rect;
			if (tb.SetTextBoxLocation != null) tb.SetTextBoxLocation(r.Location);
			if (tb.SetTextBoxSize != null) tb.SetTextBoxSize(r.Size);
		}
		#endregion

		#region styling the selected box
		void Change(Action<TitleTextBox> change, bool undoable)
		{
			TitleTextBox tb = SelectedTextbox;
			if (tb == null) return;
			if (undoable) SaveStateForUndo();
			change(tb);
			Rebuild(tb);
			TheTitle.UpdateLengthAsRequired();
			Refresh();
		}

		static void Rebuild(TitleTextBox tb)
		{
			tb.UpdateTextLines();
			tb.ReCreateTextboxImage();
		}

		public void SetFont(ZuFont font)
		{
			Change(tb => { tb.SetFont(font); if (tb.SetTextBoxFont != null) tb.SetTextBoxFont(tb.Font); }, true);
		}

		/// <summary>The window saves the undo step when the user takes hold of the slider.</summary>
		public void SetFontSize(double size)
		{
			Change(tb =>
			{
				tb.UnScaledFontSize = (float)size;
				tb.SetFont((float)Math.Max(2, Math.Floor(size * tb.CurrentScaledValue)));
				if (tb.SetTextBoxFont != null) tb.SetTextBoxFont(tb.Font);
			}, false);
		}

		public void SetAlignment(HorizontalAlignment alignment)
		{
			Change(tb => { tb.Alignment = alignment; if (tb.SetTextBoxAlignment != null) tb.SetTextBoxAlignment(alignment); }, true);
		}

		public void SetTextColour(ZuColor colour)
		{
			Change(tb =>
			{
				tb.FillMode = ColorFillMode.Solid;
				tb.ForeColor = colour;
				if (tb.SetTextBoxForeColor != null) tb.SetTextBoxForeColor(colour);
			}, true);
		}

		public void SetTextGradientColours(ZuColor top, ZuColor bottom)
		{
			Change(tb => { tb.FillMode = ColorFillMode.LinearGradient; tb.FirstFillColour = top; tb.SecondFillColour = bottom; }, true);
		}

		/// <summary>A size of 0 turns the outline off.</summary>
		public void SetOutlineSize(float size)
		{
			Change(tb => { tb.OutlineSize = (int)Math.Round(size); tb.Outline = tb.OutlineSize > 0; }, false);
		}

		public void SetOutlineParams(float size, ZuColor colour)
		{
			Change(tb => { tb.OutlineSize = (int)Math.Round(size); tb.Outline = tb.OutlineSize > 0; tb.OutlineColour = colour; }, true);
		}

		public void SetShadow(bool on) { Change(tb => tb.DropShadow = on, true); }
		public void SetShadowColor(ZuColor colour) { Change(tb => tb.ShadowColour = colour, true); }
		public void SetShadowOffset(SizeF offset) { Change(tb => tb.ShadowOffset = offset, false); }
		public void SetShadowBlur(float size) { Change(tb => tb.ShadowSize = (int)Math.Round(size), false); }

		/// <summary>Takes the preset's look; the box keeps its text and place.</summary>
		public void PresetStyleSelected(TitleTextBox style)
		{
			Change(tb =>
			{
				tb.SetStyle(style);
				if (tb.SetTextBoxFont != null) tb.SetTextBoxFont(tb.Font);
				if (tb.SetTextBoxForeColor != null) tb.SetTextBoxForeColor(tb.ForeColor);
				if (tb.SetTextBoxAlignment != null) tb.SetTextBoxAlignment(tb.Alignment);
			}, true);
			if (UpdateControlsForTextBox != null) UpdateControlsForTextBox();
		}
		#endregion

		#region animation and effects
		public void SetAnimationType(ZuTitle.AnimationType type)
		{
			Change(tb =>
			{
				tb.TypeOut = type == ZuTitle.AnimationType.kZuAnimationTypeOutHorizontal;
				if (type != ZuTitle.AnimationType.kZuAnimationScrolling)
					tb.ScrollDirection = TitleTextBox.ScrollMode.kZuScrollNone;
				else if (tb.ScrollDirection == TitleTextBox.ScrollMode.kZuScrollNone)
					tb.ScrollDirection = TitleTextBox.ScrollMode.kZuScrollBottomToTop;
			}, true);
			AnimationChanged();
		}

		public void SetScrollDirection(TitleTextBox.ScrollMode direction)
		{
			Change(tb => tb.ScrollDirection = direction, true);
			AnimationChanged();
		}

		public void SetScrollSpeed(float speed) { Change(tb => tb.ScrollSpeed = speed, false); AnimationChanged(); }
		public void SetTypeOutSpeed(float framesPerLetter) { Change(tb => tb.TypeOutFramesPerLetter = Math.Max(1, (int)framesPerLetter), false); AnimationChanged(); }

		void AnimationChanged()
		{
			if (ResetTicker != null) ResetTicker();
			if (StartAnimationsBoxPreview != null) StartAnimationsBoxPreview();
		}

		public void SetTitleEffect(TitleEffectLocation location, ZuTitle.TitleEffects effect)
		{
			SaveStateForUndo();
			if (location == TitleEffectLocation.Entrance) TheTitle.EntranceEffect = effect;
			else TheTitle.ExitEffect = effect;
			TheTitle.UpdateLengthAsRequired();
			EffectChanged();
		}

		/// <summary>How many frames the effect lasts.</summary>
		public void SetTitleEffectSpeed(TitleEffectLocation location, float frames)
		{
			if (location == TitleEffectLocation.Entrance) TheTitle.FadeInFrameCount = Math.Max(1, (int)frames);
			else TheTitle.FadeOutFrameCount = Math.Max(1, (int)frames);
			EffectChanged();
		}

		/// <summary>The point a zoom centres on, from a click in a view of this size.</summary>
		public void SetTitleZoomLocation(PointF p, SizeF viewSize, TitleEffectLocation location)
		{
			var c = new PointF(p.X / viewSize.Width, p.Y / viewSize.Height);
			if (location == TitleEffectLocation.Entrance) TheTitle.EntranceZoomCenterPoint = c;
			else TheTitle.ExitZoomCenterPoint = c;
			Refresh();
		}

		void EffectChanged()
		{
			if (EntranceExitEffectChanged != null) EntranceExitEffectChanged(this, EventArgs.Empty);
			if (ResetTicker != null) ResetTicker();
			Refresh();
		}
		#endregion

		#region background
		/// <summary>A solid colour, or a gradient from first to second colour, behind the title.</summary>
		public void BackgroundColorUpdated(ColorFillMode fillMode, ZuColor first, ZuColor second)
		{
			var info = new AutoGenerateInformation { BackgroundFillMode = fillMode };
			if (fillMode == ColorFillMode.Solid) info.BackgroundSolidColor = first;
			else { info.BackgroundFirstColor = first; info.BackgroundSecondColor = second; }
			SetTitleBackground(info);
		}

		/// <summary>An embedded background by name, or the picture file the user chose; null is the list's fisheye entry.</summary>
		public void BackgroundInfoSelected(ZuTitle.BackgroundImageInfo image)
		{
			if (image == null) { SetRadialGradientBackground(); return; }
			var info = new AutoGenerateInformation { BackgroundFillMode = ColorFillMode.Image };
			if (image.SourceImageFilename != null)
			{
				info.BackgroundImageLocation = AutoGenerateInformation.ImageLocation.UserSelect;
				info.UserImagePath = image.SourceImageFilename;
			}
			else
				info.EmbeddImgName = image.Name;
			SetTitleBackground(info);
		}

		/// <summary>The fisheye background: a radial gradient the editor makes itself.</summary>
		public AutoGenerateInformation SetRadialGradientBackground()
		{
			var info = new AutoGenerateInformation { BackgroundFillMode = ColorFillMode.RadialGradient, BackgroundFirstColor = Color.SkyBlue, BackgroundSecondColor = Color.DarkBlue, Autogenerate = true };
			SetTitleBackground(info);
			return info;
		}

		/// <summary>Null takes the background away.</summary>
		public void SetTitleBackground(AutoGenerateInformation info)
		{
			SaveStateForUndo();
			TheTitle.BackgroundGenerateInfo = info;
			BackgroundInfo = info == null ? null : info.Clone();
			if (info == null) { if (SetBackgroundImage != null) SetBackgroundImage(null); }
			else ShowBackground();
			Refresh();
		}

		void ShowBackground()
		{
			if (SetBackgroundImage != null)
				SetBackgroundImage(ZuVideoClip.CreateBackgroundImage(TheTitle.BackgroundGenerateInfo, new Size((int)previewSize.Width, (int)previewSize.Height)));
		}
		#endregion

		#region speech bubbles
		/// <summary>The box gets its own copy of the bubble, so flipping it leaves the list's alone; null removes it.</summary>
		public void SpeechBubbleSelected(ZuSpeechBubble bubble)
		{
			Change(tb => tb.SpeechBubble = bubble == null ? null : Utilities.Clone((IxbeRix.ZuSpeechBubble)bubble), true);
		}

		public void FlipSpeechBubbleHorizontally() { Change(tb => tb.FlipSpeechBubbleHorizontal(), true); }
		public void FlipSpeechBubbleVertically() { Change(tb => tb.FlipSpeechBubbleVertical(), true); }

		public void SetSpeechBubbleShadowSize(float size)
		{
			Change(tb => { if (tb.SpeechBubble != null) tb.SpeechBubble.ShadowSize = size; }, false);
		}
		#endregion

		void Refresh()
		{
			if (RefreshPreviewWindow != null) RefreshPreviewWindow();
		}
	}
}
