using System;
using System.Collections.Generic;
using System.Drawing;
using ZuGraphics;
using SizeF = ZuGraphics.SizeF;

namespace ZuiOSLib
{
	/// <summary>
	/// The title as WPF images for the film view and the editor's preview. Only PrideNix calls
	/// these; nothing else here loads WPF.
	/// </summary>
	public partial class ZuTitle
	{
		/// <summary>The images a title shows. Its bubbles and, while editing, the box outlines are drawn with the text.</summary>
		public class TextBoxImageSet
		{
			public System.Windows.Controls.Image TextImage = new System.Windows.Controls.Image();
			public System.Windows.Controls.Image SpeechBubbleImage;
			public System.Windows.Controls.Image GrabLinesImage;
		}

		// Kept as object so the title's own type never names a WPF one.
		[NonSerialized]
		object uiElements;

		/// <summary>
		/// The title drawn at this tick over a view of this size, without its entrance or exit
		/// effect (GetEffectMatrixAtTick gives that). The same image elements come back on each
		/// call with new pictures. While editing, the boxes being typed into are left out and the
		/// box outlines are drawn, the selected one in red (as DrawTitleImage draws them).
		/// </summary>
		public Dictionary<Guid, TextBoxImageSet> GetUIElementTexboxes(bool editing, int tick, SizeF size)
		{
			var elements = uiElements as Dictionary<Guid, TextBoxImageSet>;
			if (elements == null)
				uiElements = elements = new Dictionary<Guid, TextBoxImageSet> { { TitleID, new TextBoxImageSet() } };
			TextBoxImageSet set = elements[TitleID];
			int w = Math.Max(1, (int)size.Width), h = Math.Max(1, (int)size.Height);
			SetScale(w);
			if (EntranceEffect != TitleEffects.None)
				tick -= FadeInFrameCount;
			var text = new Bitmap(w, h);
			using (Graphics g = Graphics.FromImage(text))
			{
				foreach (TitleTextBox tb in _textBoxes)
					tb.Visible = editing && tb.Editing;
				DrawTitleImage(g, editing, editing ? -1 : Math.Max(0, tick), _textBoxes.FindIndex(t => t.Selected), Rectangle.Empty, new System.Drawing.Size(w, h));
			}
			set.TextImage.Source = new ZuImage(text).Img;
			set.TextImage.Width = w;
			set.TextImage.Height = h;
			text.Dispose();
			return elements;
		}

		public void ClearUIElementTextboxes()
		{
			uiElements = null;
		}
	}
}

namespace ZuGraphics
{
	public static class TitleFontExtensions
	{
		/// <summary>The WPF family of a title box's font.</summary>
		public static System.Windows.Media.FontFamily GetFontFamily(this System.Drawing.Font font)
		{
			return ((ZuFont)font).GetFontFamily();
		}
	}
}
