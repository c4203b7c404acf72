using System;
using System.Drawing;
using ZuGraphics;
using HorizontalAlignment = ZuGraphics.HorizontalAlignment;
using SizeF = ZuGraphics.SizeF;
using PointF = ZuGraphics.PointF;

namespace ZuiOSLib
{
	/// <summary>
	/// What the title editor reads and sets on a text box: scroll mode, editing state, font size,
	/// shadow as an offset and radius, and the callbacks that keep its on-screen editor in step.
	/// </summary>
	public partial class TitleTextBox
	{
		/// <summary>Which way the text scrolls; none when it stands still.</summary>
		public enum ScrollMode { kZuScrollNone, kZuScrollBottomToTop, kZuScrollTopToBottom, kZuScrollRightToLeft, kZuScrollLeftToRight }

		/// <summary>The directions by their older names: Up moves the text up, Left moves it left.</summary>
		public static class Direction
		{
			public const ScrollMode Up = ScrollMode.kZuScrollBottomToTop, Down = ScrollMode.kZuScrollTopToBottom,
				Left = ScrollMode.kZuScrollRightToLeft, Right = ScrollMode.kZuScrollLeftToRight;
		}

		/// <summary>What a drag on the editor's preview does to the box.</summary>
		public enum ResizeState { None, Move, Resize }

		public bool Editing;
		public bool Selected;

		public Action<HorizontalAlignment> SetTextBoxAlignment;
		public Action<ZuFont> SetTextBoxFont;
		public Action<ZuColor> SetTextBoxForeColor;
		public Action<PointF> SetTextBoxLocation;
		public Action<SizeF> SetTextBoxSize;

		/// <summary>The size the font is given in, before scaling to the frame.</summary>
		public float FontSize { get { return UnScaledFontSize; } }

		/// <summary>The box's family and style at the font's size, which becomes its unscaled size.</summary>
		public bool SetFont(ZuFont font)
		{
			Font f = font;
			UnScaledFontSize = f.Size;
			return SetFont(ZuFontMode.System, f.FontFamily.Name, f.Size * CurrentScaledValue, f.Style);
		}

		/// <summary>The shadow is drawn the same distance right and down, so the offset's two sides are one distance.</summary>
		public SizeF ShadowOffset
		{
			get { return new SizeF(ShadowDistance, ShadowDistance); }
			set { ShadowDistance = (int)Math.Round((value.Width + value.Height) / 2); }
		}

		public int ShadowRadius { get { return ShadowSize; } }

		/// <summary>The rendered text as the views draw it.</summary>
		public CachedGraphics TextBoxImg { get { return new CachedGraphics(new ZuImage(TextBoxBitmap)); } }

		/// <summary>The editing text box knows no justify, so justified text is laid out from the left.</summary>
		static System.Windows.Forms.HorizontalAlignment FormsAlignment(HorizontalAlignment a)
		{
			return a == HorizontalAlignment.Center ? System.Windows.Forms.HorizontalAlignment.Center
				: a == HorizontalAlignment.Right ? System.Windows.Forms.HorizontalAlignment.Right : System.Windows.Forms.HorizontalAlignment.Left;
		}
	}

	/// <summary>The fill kinds by the names the title editor compares a box's FillMode with.</summary>
	public static class TextPaintInfo
	{
		public static class FillMode
		{
			public const ColorFillMode SolidColour = ColorFillMode.Solid, LinearGradient = ColorFillMode.LinearGradient;
		}
	}
}
