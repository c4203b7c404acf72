/*
 * Keeps an ordered list of TitleTextBox items that occupy a span of the timeline from startFrame
 * for Duration frames, and renders them into video frames and onto the timeline strip.
 * CreateTitlesImage is the per-frame entry point: it rescales the boxes with SetScale, rebuilds
 * the cached titlesImage through RecreateTitlesImg and DrawTitleImage when needed, and then draws
 * that cache directly or through one of the Draw*Title effect methods chosen from the tick and the
 * FadeInFrameCount/FadeOutFrameCount windows. The fields titlesImage, lastTickVal and
 * curFrameWidth carry state from one call to the next. GetObjectData and the serialization
 * constructor write and read the same named keys, with text boxes stored under their index.
 * Identity, equality and hashing all come from TitleID.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Diagnostics;
using System.Security;
using IxbeRix;

namespace ZuiOSLib
{
	/// <summary>
	/// Represents a title, which consists of TitleTextBoxes and an optional background ...
	/// </summary>
	[Serializable]
	public partial class ZuTitle : TimeLineObject, ISerializable, IComparable
	{

		#region Fields / Properties
		// Instance variables
		internal int startFrame;
		/// <summary>
		/// Default length in frames. With startFrame 0 the title covers frames 0 to 47, so EndFrame
		/// is 47.
		/// </summary>
		private int duration = 48;
		/// <summary>
		/// Used only for the label that DrawTitleOnTimeline writes on the timeline strip.
		/// </summary>
		private Font titleFont = new Font("Arial", 8, FontStyle.Bold, GraphicsUnit.Point);
		/// <summary>
		/// Order matters. DrawTitleImage paints boxes in list order, so later boxes cover earlier
		/// ones. The curTBindx highlight matches by position. Serialization stores each box under
		/// its index string.
		/// </summary>
		private System.Collections.Generic.List<TitleTextBox> _textBoxes = new System.Collections.Generic.List<TitleTextBox>();
		public bool Background = true;
		public Image BackgroundImage;
		public Color BackgroundColor =  Color.DarkGray;
		/// <summary>
		/// The tick passed to the previous CreateTitlesImage call. It is compared with the current
		/// tick to decide whether the cached image must be rebuilt, and it is recorded even when no
		/// Graphics is given.
		/// </summary>
		private int lastTickVal;
		/// <summary>
		/// The frame width given to the last SetScale call. It is serialized with the title, and
		/// the box scale is computed from it against a 640-pixel reference.
		/// </summary>
		private int curFrameWidth = 640;
		private GraphicsPath SpeechBubblePath;

		/// <summary>
		/// The single source of identity for ID, Equals and GetHashCode. Each new instance gets a
		/// fresh Guid. Deserialization restores the stored one, and Clone replaces it.
		/// </summary>
		private Guid TitleID = Guid.NewGuid();

		/// <summary>
		/// Fade, ZoomIn, ZoomOut, SpinIn and SpinOut each select a dedicated draw method. Every
		/// other value except None goes to DrawSlideTitle, where the Tracking values match no case
		/// and are drawn without any offset. kZuTitleEffectNone is an alias with the same value as
		/// None.
		/// </summary>
		public enum TitleEffects
		{
			None, 
			Fade,
			ZoomIn,
			ZoomOut,
			SpinIn,
			SpinOut,
			SlideUp,
			SlideDown,
			SlideRight,
			SlideLeft,
			SlideUpLeft,
			SlideUpRight,
			SlideDownLeft,
			SlideDownRight,
			TrackingZoomIn, TrackingZoomOut, kZuTitleEffectNone = None
		}

		/// <summary>
		/// Both effects start as Fade, so a new title reports FadeIn and FadeOut as true until they
		/// are changed.
		/// </summary>
		public TitleEffects EntranceEffect = TitleEffects.Fade;
		public TitleEffects ExitEffect = TitleEffects.Fade;

		public override int StartFrame
		{
			get { return startFrame; }
		}

		/// <summary>
		/// The keys read here must match the names written in GetObjectData. The keys read before
		/// the try block are required, because SerializationInfo.GetValue throws when a name is
		/// absent.
		/// </summary>
		public ZuTitle(SerializationInfo info, StreamingContext ctxt)
		{
			startFrame = (int)info.GetValue("StartFrame", typeof(int));
			Duration = (int)info.GetValue("Duration", typeof(int));
			Background = (bool)info.GetValue("Background", typeof(bool));
			BackgroundColor = (Color)info.GetValue("BackgroundColor", typeof(Color));
			BackgroundImage = (Image)info.GetValue("BackgroundImage", typeof(Image));
			curFrameWidth = (int)info.GetValue("curFrameWidth", typeof(int));
			int NumberOfTextBoxes = (int)info.GetValue("NumberOfTextBoxes", typeof(int));
			TitleID = (Guid)info.GetValue("TitleID", typeof(Guid));

			// Reads stop at the first missing key in this block. For example, if InFrameCount is
			// absent, both effects keep their Fade initializers and the editor values are never
			// read. Assignments made before the failure are kept.
			try // just to watch out for future incompatibilities
			{
				FadeInFrameCount = (int)info.GetValue("InFrameCount", typeof(int));
				FadeOutFrameCount = (int)info.GetValue("OutFrameCount", typeof(int));
				EntranceEffect = (TitleEffects)info.GetValue("EntranceEffect", typeof(TitleEffects));
				ExitEffect = (TitleEffects)info.GetValue("ExitEffect", typeof(TitleEffects));
				ReadEditorValues(info);
			}
			catch {} 
			
			// Boxes are read back under the keys "0" to "N-1", where N is the NumberOfTextBoxes
			// value written by GetObjectData.
			for(int i = 0 ; i < NumberOfTextBoxes ; i++)
			{
				TitleTextBox t = (TitleTextBox)info.GetValue( i.ToString() , typeof(TitleTextBox) );
				_textBoxes.Add(t);
			}
		}

		
		public int Duration
		{
			get { return duration; }
			set { duration = value; }
		}

		/// <summary>
		/// An inclusive last frame. IsTitleShowingAtFrame uses the matching exclusive bound
		/// StartFrame + Duration.
		/// </summary>
		public int EndFrame
		{
			get { return StartFrame + Duration - 1;	}
		}

		/// <summary>
		/// Returns the live list itself, so callers can add or remove boxes without going through
		/// Add, Remove or RemoveRange.
		/// </summary>
		public System.Collections.Generic.List<TitleTextBox> TextBoxes
		{
			get { return _textBoxes; }
		}
		
		public int Count 
		{
			get { return _textBoxes.Count; }
		}
		
		public IEnumerator GetEnumerator() 
		{
			return _textBoxes.GetEnumerator();
		}
		
		public virtual TitleTextBox this[int Index]
		{
			get { return (TitleTextBox) _textBoxes[Index]; }
		}

		/// <summary>
		/// Only detaches the box. RemoveRange and Dispose also dispose the boxes they drop.
		/// </summary>
		public void Remove(TitleTextBox tb)
		{
			_textBoxes.Remove(tb);
		}

		public void Add(TitleTextBox tb)
		{
			_textBoxes.Add(tb);
		}

		/// <summary>
		/// After the fixed keys, each box is stored under its list index as a string.
		/// NumberOfTextBoxes tells the constructor how many index keys to read back.
		/// </summary>
		public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			info.AddValue("StartFrame", StartFrame);
			info.AddValue("Duration", Duration);
			info.AddValue("Background", Background);
			info.AddValue("BackgroundColor", BackgroundColor);
			info.AddValue("BackgroundImage", BackgroundImage);
			info.AddValue ("curFrameWidth", curFrameWidth);
			info.AddValue("NumberOfTextBoxes", _textBoxes.Count);
			info.AddValue("TitleID", TitleID);
			info.AddValue("InFrameCount", FadeInFrameCount);
			info.AddValue("OutFrameCount", FadeOutFrameCount);
			info.AddValue("EntranceEffect", EntranceEffect);
			info.AddValue("ExitEffect", ExitEffect);
			// The counterpart of ReadEditorValues in the serialization constructor.
			WriteEditorValues(info);
			
			int i = 0;
			foreach(TitleTextBox m in _textBoxes)
			{
				info.AddValue(i.ToString() , m);
				i++;
			}
		}

		
		public override object ID
		{
			get { return TitleID; }
		}

		/// <summary>
		/// True for any entrance effect other than None, not only for Fade. The same holds for
		/// FadeOut with the exit effect.
		/// </summary>
		public override bool FadeIn
		{
			get { return (EntranceEffect != TitleEffects.None); }
		}
		
		public override bool FadeOut
		{
			get { return (ExitEffect != TitleEffects.None); }
		}
		
		/// <summary>
		/// A full-frame render of all visible boxes, owned by this title. RecreateTitlesImg
		/// disposes the previous bitmap before replacing it.
		/// </summary>
		private Image titlesImage;
		public Image TitlesImage
		{
			get { return titlesImage; }
		}

		/// <summary>
		/// True when at least one box is neither TypeOut nor scrolling in a direction other than
		/// Up. An empty list gives false. A single box scrolling Left gives false, and adding one
		/// static box makes it true. UpdateLengthAsRequired clears EntranceEffect when this is
		/// false.
		/// </summary>
		public bool EntranceEffectsAllowed
		{
			get 
			{ 
				bool bAllow = false;
				foreach(TitleTextBox tb in _textBoxes)
					if(!((tb.Scroll && tb.ScrollDirection != TitleTextBox.Direction.Up) || tb.TypeOut))
						bAllow = true;
				return bAllow;
			}
		}

		/// <summary>
		/// Titles are equal when their TitleIDs match. A title copied with Clone therefore differs
		/// from its source. An argument that is not a ZuTitle makes the cast throw.
		/// </summary>
		public override bool Equals(object obj)
		{
			ZuTitle t = (ZuTitle)obj;
			if(t.TitleID == this.TitleID)
				return true;
			else
				return false;
		}

		/// <summary>
		/// Packs the first four bytes of the Guid into an int, low byte first. For example, bytes
		/// 01 02 03 04 give 0x04030201. GetHashCode below computes the same value.
		/// </summary>
		public int hashCode()
		{
			byte[] HashCode = TitleID.ToByteArray();
			int hc = HashCode[0] | (HashCode[1] << 8) | (HashCode[2] << 16) | (HashCode[3] << 24);
			return hc;
		}

		/// <summary>
		/// Consistent with Equals because both depend on TitleID alone.
		/// </summary>
		public override int GetHashCode()
		{
			byte[] HashCode = TitleID.ToByteArray();
			int hc = HashCode[0] | (HashCode[1] << 8) | (HashCode[2] << 16) | (HashCode[3] << 24);
			return hc;		
		}

		/// <summary>
		/// Keeps every field initializer: 48 frames, Fade in and out, start frame 0 and no boxes.
		/// </summary>
		public ZuTitle() // used when creating in empty project
		{
		}

		/// <summary>
		/// A render-mode shortcut. With editing false, every box is marked not visible and drawn,
		/// and no outlines are drawn.
		/// </summary>
		public void DrawTitleImage(Graphics g, int tickNumber, Size imgSize)
		{
			DrawTitleImage(g, false, tickNumber, 0, new Rectangle(0,0,0,0), imgSize);
		}

		private Pen GetDashPen()
		{
			Pen p = new Pen(Color.Red, 2);
			p.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
			return p;
		}

		/// <summary>
		/// Draws each box's TextBoxBitmap at its Rect, shifted by tickNumber when the box scrolls.
		/// A tickNumber of -1 disables the scroll offset. In editing mode it also draws outlines:
		/// red 4 px for the box at curTBindx and blue 2 px for the others.
		/// </summary>
		public void DrawTitleImage(Graphics g, bool editing, int tickNumber, int curTBindx, Rectangle textRect, Size imgSize)
		{
			// Draws the dashed outline for textRect only when the rectangle is non-empty and
			// editing is true. Inflate(1,1) keeps the dash just outside the text.
			if(!textRect.IsEmpty)
			{
				Rectangle r = textRect;
				r.Inflate(1,1);
				if(editing)
				{
					Pen dash = GetDashPen();
					g.DrawRectangle(dash, r);
					dash.Dispose();
				}
			}

			g.SmoothingMode = SmoothingMode.HighQuality;
			g.InterpolationMode = InterpolationMode.HighQualityBilinear;
			g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias; 

			int curTextBoxIndx = 0;


			foreach(TitleTextBox t in _textBoxes)
			{
				// Outside editing, every box is forced to Visible = false so the drawing branch
				// below handles it. In editing, a box whose Visible is true gets only its speech
				// bubble from this method.
				try
				{
					if(!editing)
						t.Visible = false;
				} catch {}
				// Adds a 2 px margin on each side. The bubble, the clip and the outline are all
				// based on this enlarged rectangle.
				Rectangle ttRect = (Rectangle)t.Rect;
				ttRect.Inflate(2,2);

				// Scales the box by √2 about its centre. For a 100×40 rectangle, w is about 141.4,
				// left is X − 20 and top is Y − 8 (truncated then halved), which gives a 141×56
				// bubble rectangle.
				if(t.SpeechBubble != null)
				{
					double root2 = Math.Sqrt(2);
					double w = ttRect.Width * root2;
					double h = ttRect.Height * root2;
					int left = ttRect.X - (int)(w - ttRect.Width) / 2;
					int top = ttRect.Y - (int)(h - ttRect.Height) / 2;
					Rectangle r = new Rectangle(left, top, (int)w, (int)h);
					t.SpeechBubble.DrawScaledImage(g, r, t.CurrentScaledValue, false);
				}

				if(!t.Visible)
				{
					// Handles vertical or no scrolling. The clip is a full-width band one box tall
					// plus 2 px above and below, so text scrolled outside the band is hidden.
					if(t.ScrollDirection != TitleTextBox.Direction.Left && 
						t.ScrollDirection != TitleTextBox.Direction.Right)
					{
						g.SetClip(new RectangleF(0, ttRect.Y - 2, g.VisibleClipBounds.Width, ttRect.Height + 4),CombineMode.Replace);

						float top = ttRect.Y;
						// The step per tick is ceil(ScrollSpeed × CurrentScaledValue). For a speed
						// of 1.5 at scale 1 the step is 2, so at tick 10 Up text has risen 20 px.
						// Other directions start one text height (Font.Height × line count) above
						// the box and move down by the same step.
						if(t.Scroll && !editing && tickNumber != -1)
						{
							if(t.ScrollDirection == TitleTextBox.Direction.Up)
							{
								top -= tickNumber * (int)Math.Ceiling(t.ScrollSpeed * t.CurrentScaledValue);
							}
							else
							{
								top += tickNumber * (int)Math.Ceiling(t.ScrollSpeed * t.CurrentScaledValue) - t.Font.Height * t.TextLines.Count;
							}
						}

						// CurrentTick is set before TextBoxBitmap is read below. It is -1 while
						// editing and the real tick otherwise.
						if (editing)
							t.CurrentTick = -1;
						else
							t.CurrentTick = tickNumber;
						// Non-scrolling text shorter than the box is centred vertically. For a box
						// 100 px tall and a bitmap 60 px tall, top becomes Y + 20. Horizontal
						// centring is always applied.
						if(!t.Scroll && ttRect.Height - t.TextBoxBitmap.Height > 0)
						{
							top = ttRect.Y + (ttRect.Height - t.TextBoxBitmap.Height) / 2;
						}
						int left = ttRect.X + (ttRect.Width - t.TextBoxBitmap.Width) / 2;
						g.DrawImage(t.TextBoxBitmap, left, top);

					}
					else if(t.TextLines.Count > 0)
					{
						// Handles Left or Right scrolling, and only when the box has lines. The
						// clip is the box widened by 4 px on each side and 2 px above and below.
						g.SetClip(new RectangleF(ttRect.Left - 4, ttRect.Y - 2, ttRect.Width + 8, ttRect.Height + 4),CombineMode.Replace);

						if (editing)
							t.CurrentTick = -1;
						else
							t.CurrentTick = tickNumber;
						float top = ttRect.Y;
						float left = ttRect.X;

						// Horizontal motion uses twice the vertical step. Right starts with the
						// bitmap's right edge at the box's left edge. Left starts at the box's
						// right edge. With a step of 2, the text has moved 40 px by tick 10.
						if(t.Scroll && !editing && tickNumber != -1)
						{
							if(t.ScrollDirection == TitleTextBox.Direction.Right)
							{
								left = ttRect.X + (int)(tickNumber * 2 *
									Math.Ceiling(t.ScrollSpeed * t.CurrentScaledValue)) - t.TextBoxBitmap.Width;
							}
							else
							{
								left = ttRect.X - (int)(tickNumber * 2 *
									Math.Ceiling(t.ScrollSpeed * t.CurrentScaledValue)) + ttRect.Width;
							}

						}

						g.DrawImage(t.TextBoxBitmap, left, top);
					}

					// In Left/Right scrolling mode the outline is only one line tall (Font.Height
					// + 4). Otherwise it wraps the whole box, widened 2 px horizontally.
					if(editing)
					{
						Pen p;
						if(curTextBoxIndx == curTBindx)
							p = new Pen(Color.Red, 4);
						else
							p = new Pen(Color.Blue, 2);
						ttRect.Inflate(2,0);
						if(!t.Scroll || (t.ScrollDirection != TitleTextBox.Direction.Left && 
							t.ScrollDirection != TitleTextBox.Direction.Right))
							g.DrawRectangle(p, ttRect);
						else
							g.DrawRectangle(p, ttRect.X, ttRect.Y, ttRect.Width, t.Font.Height + 4);
						p.Dispose();
					}

					// The clip is set only inside this branch, so it is reset here before the next
					// box is drawn.
					g.ResetClip();
				}
				// Counts every box, including skipped ones, so curTBindx always refers to a list
				// position.
				curTextBoxIndx++;
			}
		}

		/// <summary>
		/// Uses a 640×480 output at tick 0.
		/// </summary>
		public void CreateTitlesImage(Graphics g)
		{
			CreateTitlesImage(g, new Size(640, 480), 0);
		}

		public void CreateTitlesImage(Graphics tG, Size OutputSize, int tickVal)
		{
			CreateTitlesImage(tG, Rectangle.Empty, OutputSize, tickVal);
		}

		/// <summary>
		/// A null Graphics only records the tick. Otherwise the cache is rebuilt when it is
		/// missing, when any box uses TypeOut, or when the output size changed. The tick test below
		/// may then rebuild it again in the same call.
		/// </summary>
		public void CreateTitlesImage(Graphics tG, Rectangle sourceRect, Size OutputSize, int tickVal)
		{
			if (tG == null)
			{
				lastTickVal = tickVal;
				return;
			}
			SetScale(OutputSize.Width);
			// Check for existence of titlesImage, if null create it
			if (this.titlesImage == null || UsesTypeOut)		// forcing because typeout uses timing from before
				this.RecreateTitlesImg(OutputSize, tickVal);
			else if (OutputSize != this.titlesImage.Size)
				this.RecreateTitlesImg(OutputSize, tickVal);
				
			// The cache is kept only when both this tick and the last one fall inside the entrance
			// window and the tick did not change, or the exit test fails. With FadeIn 12, FadeOut
			// 12 and Duration 48: tick 5 after tick 5 reuses the cache, tick 5 after tick 4
			// rebuilds, and tick 20 or 40 always rebuilds.
			if (!((this.EntranceEffect != TitleEffects.None) && tickVal < this.FadeInFrameCount &&
				lastTickVal < this.FadeInFrameCount) ||

				(!((this.ExitEffect != TitleEffects.None) && tickVal > (this.Duration - this.FadeOutFrameCount))
				&& (lastTickVal < (this.Duration - this.FadeOutFrameCount)) && (lastTickVal != tickVal)))
			{
				RecreateTitlesImg(OutputSize, tickVal);
			}

			Rectangle outRect = new Rectangle(0,0,OutputSize.Width, OutputSize.Height);
			if(sourceRect == Rectangle.Empty)
				sourceRect = outRect;
			// An empty sourceRect means the whole output. Either way, it is adjusted by
			// ZuGraphics.ScaleSourceRect with the project's ImageResizeMode and then serves as the
			// crop for every draw below.
			sourceRect = IxbeRix.ZuGraphics.ScaleSourceRect(sourceRect, outRect, OutputSize, PrideNixProject.theProject.ImageResizeMode);
			
			// The entrance window is tick < FadeInFrameCount. The exit window is tick > Duration −
			// FadeOutFrameCount. The entrance wins if both match, and a tick in neither window
			// draws the cache unchanged.
			if(((this.EntranceEffect != TitleEffects.None) && tickVal < this.FadeInFrameCount))
			{
				switch (EntranceEffect)
				{
					case TitleEffects.Fade:
						DrawFadedTitle(tG, tickVal, sourceRect, OutputSize, true);
						break;
					case TitleEffects.ZoomIn:
						DrawZoomInTitle(tG, tickVal, sourceRect, OutputSize, true);
						break;
					case TitleEffects.ZoomOut:
						DrawZoomOutTitle(tG, tickVal, sourceRect, OutputSize, true);
						break;
					case TitleEffects.SpinIn:
						DrawSpinInTitle(tG, tickVal, sourceRect, OutputSize, true);
						break;
					case TitleEffects.SpinOut:
						DrawSpinOutTitle(tG, tickVal, sourceRect, OutputSize, true);
						break;
					default:
						DrawSlideTitle(tG, tickVal, sourceRect, OutputSize, true);
						break;
				}
			}
			else if (((this.ExitEffect != TitleEffects.None) && tickVal > 
				(this.Duration - this.FadeOutFrameCount)))
			{
				// Zoom and spin exits call the opposite method with In = false. ExitEffect ZoomIn
				// grows the title and ZoomOut shrinks it toward nothing.
				switch (ExitEffect)
				{
					case TitleEffects.Fade:
						DrawFadedTitle(tG, tickVal, sourceRect, OutputSize, false);
						break;
					case TitleEffects.ZoomIn:
						DrawZoomOutTitle(tG, tickVal, sourceRect, OutputSize, false);
						break;
					case TitleEffects.ZoomOut:
						DrawZoomInTitle(tG, tickVal, sourceRect, OutputSize, false);
						break;
					case TitleEffects.SpinOut:
						DrawSpinInTitle(tG, tickVal, sourceRect, OutputSize, false);
						break;
					case TitleEffects.SpinIn:
						DrawSpinOutTitle(tG, tickVal, sourceRect, OutputSize, false);
						break;
					default:
						DrawSlideTitle(tG, tickVal, sourceRect, OutputSize, false);
						break;
				}
			}
			else
			{
				tG.DrawImage(titlesImage, outRect, sourceRect, GraphicsUnit.Pixel);
			}
			// Stored after drawing so the next call's rebuild test compares against this tick.
			lastTickVal = tickVal;
		}

		/// <summary>
		/// The integer division happens before the multiply. With FadeIn 12, 255/12 = 21, so tick 5
		/// gives alpha 105 and tick 11 gives 231. On exit with Duration 48 and FadeOut 12, tick 40
		/// gives 21 × 7 = 147 and tick 47 gives 0.
		/// </summary>
		private void DrawFadedTitle(Graphics tG, int tickVal, Rectangle sourceRect, Size OutputSize, bool FadeIn)
		{
			byte alphaChannel;
			if (FadeIn)
				alphaChannel = (byte)(255 / this.FadeInFrameCount * tickVal);
			else
				alphaChannel = (byte)(255 / this.FadeOutFrameCount * (this.Duration - tickVal - 1));

			
			Bitmap toDraw = Utilities.AdjustAlphaLayerOfBitmap((System.Drawing.Bitmap)titlesImage, alphaChannel);
			Rectangle outRect = new Rectangle(0, 0, OutputSize.Width, OutputSize.Height);
            tG.DrawImage(toDraw, outRect, sourceRect, GraphicsUnit.Pixel);
			toDraw.Dispose();
		}

		/// <summary>
		/// The scale grows as tick/FadeIn on entry and shrinks as (Duration − tick)/FadeOut on
		/// exit, centred in the frame. At FadeIn 12 and tick 6, a 640×480 cache is drawn at 320×240
		/// at (160,120). When cropping is needed, the zoomed frame is composed in a temporary
		/// full-size bitmap first so the crop applies to the composed frame.
		/// </summary>
		private void DrawZoomInTitle(Graphics tG, int tickVal, Rectangle sourceRect, Size OutputSize, bool In)
		{
			double zoomAmount;
			if(In)
				zoomAmount = 1.0 / (double)this.FadeInFrameCount * tickVal;
			else
				zoomAmount = 1.0 / (double)this.FadeOutFrameCount * (this.Duration - tickVal);

			Size newSize = new Size((int)(OutputSize.Width * zoomAmount),(int)(OutputSize.Height * zoomAmount));

			Rectangle outRect = new Rectangle(0, 0, OutputSize.Width, OutputSize.Height);
			if(sourceRect != outRect)
			{
				Bitmap tempImg = new Bitmap(OutputSize.Width, OutputSize.Height);
				Graphics ttG = Graphics.FromImage(tempImg);
				ttG.InterpolationMode = InterpolationMode.HighQualityBicubic;
				ttG.SmoothingMode = SmoothingMode.AntiAlias;
				ttG.DrawImage(titlesImage, ((OutputSize.Width - newSize.Width) / 2), ((OutputSize.Height - newSize.Height) / 2), newSize.Width, newSize.Height);
				ttG.Dispose();
				tG.DrawImage(tempImg, outRect, sourceRect, GraphicsUnit.Pixel);
				tempImg.Dispose();
			}
			else
			{
				tG.InterpolationMode = InterpolationMode.HighQualityBicubic;
				tG.SmoothingMode = SmoothingMode.AntiAlias;
				tG.DrawImage(titlesImage, ((OutputSize.Width - newSize.Width) / 2), ((OutputSize.Height - newSize.Height) / 2), newSize.Width, newSize.Height);
			}
		}

		/// <summary>
		/// Entry starts at 12× and shrinks: 12 − 11·tick/FadeIn gives about 1.92× at tick 11 of 12.
		/// Exit cubes 3 − 2·(Duration − tick)/FadeOut, which runs from 1× at the window start to
		/// about 22.7× at the last frame when FadeOut is 12. Trace.Write logs each exit frame's
		/// value.
		/// </summary>
		private void DrawZoomOutTitle(Graphics tG, int tickVal, Rectangle sourceRect, Size OutputSize, bool In)
		{
			double zoomAmount;
			if(In)
				zoomAmount = 12.0 - 11.0 / (double)this.FadeInFrameCount * tickVal;
			else
			{
				zoomAmount = 3.0 - 2.0 / (double)this.FadeOutFrameCount * (this.Duration - tickVal);
				Trace.Write("(this.Duration - tickVal): " + (this.Duration - tickVal) + ", zoomamount:" + zoomAmount + "\r\n");
				zoomAmount *= zoomAmount * zoomAmount;
			}

			Size newSize = new Size((int)(OutputSize.Width * zoomAmount),(int)(OutputSize.Height * zoomAmount));

			tG.InterpolationMode = InterpolationMode.HighQualityBicubic;
			tG.SmoothingMode = SmoothingMode.AntiAlias;
			Rectangle outRect = new Rectangle(0, 0, OutputSize.Width, OutputSize.Height);
			if(sourceRect != outRect)
			{
				Bitmap tempImg = new Bitmap(OutputSize.Width, OutputSize.Height);
				Graphics ttG = Graphics.FromImage(tempImg);
				ttG.InterpolationMode = InterpolationMode.HighQualityBicubic;
				ttG.SmoothingMode = SmoothingMode.AntiAlias;
				ttG.DrawImage(titlesImage, ((OutputSize.Width - newSize.Width) / 2), ((OutputSize.Height - newSize.Height) / 2), newSize.Width, newSize.Height);
				ttG.Dispose();
				tG.DrawImage(tempImg, outRect, sourceRect, GraphicsUnit.Pixel);
				tempImg.Dispose();
			}
			else
			{
				tG.InterpolationMode = InterpolationMode.HighQualityBicubic;
				tG.SmoothingMode = SmoothingMode.AntiAlias;
				tG.DrawImage(titlesImage, ((OutputSize.Width - newSize.Width) / 2), ((OutputSize.Height - newSize.Height) / 2), newSize.Width, newSize.Height);
			}
		}

		/// <summary>
		/// rotateImage returns a canvas twice the cache's size, so a zoom of 1 draws the content at
		/// native scale. The angle is 180 + 540·tick/FadeIn. At FadeIn 12 and tick 6 that is 450°,
		/// a quarter turn, and it nears 720° (upright) as tick reaches FadeIn. The scale uses
		/// tick/FadeIn, or (Duration − tick)/FadeOut on exit.
		/// </summary>
		private void DrawSpinInTitle(Graphics tG, int tickVal, Rectangle sourceRect, Size OutputSize, bool In)
		{
			double zoomAmount;
			if(In)
				zoomAmount = 1.0 / FadeInFrameCount * tickVal;
			else
				zoomAmount = 1.0 / FadeOutFrameCount * (this.Duration - tickVal);
			float rotAmount;
			if(In)
				rotAmount = 180 + (540f / FadeInFrameCount * (float)tickVal);
			else
				rotAmount = 180 + (540f / FadeOutFrameCount * (float)(this.Duration - tickVal));

			Image rotImg = rotateImage((Bitmap)titlesImage, rotAmount);
			Size newSize = new Size((int)(rotImg.Width * zoomAmount), (int)(rotImg.Height * zoomAmount));

			Rectangle outRect = new Rectangle(0, 0, OutputSize.Width, OutputSize.Height);
			if(sourceRect != outRect)
			{
				Bitmap tempImg = new Bitmap(OutputSize.Width, OutputSize.Height);
				Graphics ttG = Graphics.FromImage(tempImg);
				ttG.InterpolationMode = InterpolationMode.HighQualityBicubic;
				ttG.SmoothingMode = SmoothingMode.AntiAlias;
				ttG.DrawImage(rotImg, ((OutputSize.Width - newSize.Width) / 2), ((OutputSize.Height - newSize.Height) / 2), newSize.Width, newSize.Height);
				ttG.Dispose();
				tG.DrawImage(tempImg, outRect, sourceRect, GraphicsUnit.Pixel);
				tempImg.Dispose();
			}
			else
			{
				tG.InterpolationMode = InterpolationMode.HighQualityBicubic;
				tG.SmoothingMode = SmoothingMode.AntiAlias;
				tG.DrawImage(rotImg, ((OutputSize.Width - newSize.Width) / 2), ((OutputSize.Height - newSize.Height) / 2), newSize.Width, newSize.Height);
			}
			// The rotated canvas is created per frame and released here.
			rotImg.Dispose();
		}

		/// <summary>
		/// Uses the same rotation as DrawSpinInTitle but a shrinking or growing scale. Entry runs
		/// from 12× down toward 1×. Exit cubes 2 − (Duration − tick)/FadeOut, reaching about 7.04×
		/// on the last frame when FadeOut is 12.
		/// </summary>
		private void DrawSpinOutTitle(Graphics tG, int tickVal, Rectangle sourceRect, Size OutputSize, bool In)
		{
			double zoomAmount;
			if(In)
				zoomAmount = 12.0 - 11.0 / FadeInFrameCount * tickVal;
			else
			{
				zoomAmount = 2.0 - 1.0 / (double)FadeOutFrameCount * (this.Duration - tickVal);
				Trace.Write("(this.Duration - tickVal): " + (this.Duration - tickVal) + ", zoomamount:" + zoomAmount + "\r\n");
				zoomAmount *= zoomAmount * zoomAmount;
			}

			float rotAmount;
			if(In)
				rotAmount = 180 + (540f / FadeInFrameCount * (float)tickVal);
			else
				rotAmount = 180 + (540f / this.FadeOutFrameCount * (float)(this.Duration - tickVal));

			Image rotImg = rotateImage((Bitmap)titlesImage, rotAmount);
			Size newSize = new Size((int)(rotImg.Width * zoomAmount), (int)(rotImg.Height * zoomAmount));

			Rectangle outRect = new Rectangle(0, 0, OutputSize.Width, OutputSize.Height);
			if(sourceRect != outRect)
			{
				Bitmap tempImg = new Bitmap(OutputSize.Width, OutputSize.Height);
				Graphics ttG = Graphics.FromImage(tempImg);
				ttG.InterpolationMode = InterpolationMode.HighQualityBicubic;
				ttG.SmoothingMode = SmoothingMode.AntiAlias;
				ttG.DrawImage(rotImg, ((OutputSize.Width - newSize.Width) / 2), ((OutputSize.Height - newSize.Height) / 2), newSize.Width, newSize.Height);
				ttG.Dispose();
				tG.DrawImage(tempImg, outRect, sourceRect, GraphicsUnit.Pixel);
				tempImg.Dispose();
			}
			else
			{
				tG.InterpolationMode = InterpolationMode.HighQualityBicubic;
				tG.SmoothingMode = SmoothingMode.AntiAlias;
				tG.DrawImage(rotImg, ((OutputSize.Width - newSize.Width) / 2), ((OutputSize.Height - newSize.Height) / 2), newSize.Width, newSize.Height);
			}
			
			rotImg.Dispose();
		}

		/// <summary>
		/// The offset uses integer division first. For height 480, FadeIn 12 and tick 3, 480/12 × 3
		/// = 120, so SlideUp starts 360 px low and is still 40 px low at tick 11. On exit,
		/// multipliedBy = Duration − tick − 1, so SlideUp moves from −80 px at tick 37 to −480 px
		/// at tick 47 with Duration 48.
		/// </summary>
		private void DrawSlideTitle(Graphics tG, int tickVal, Rectangle sourceRect, Size OutputSize, bool In)
		{
			int x = 0, y = 0;
			int dividedBy, multipliedBy;
			if(In)
			{
				dividedBy = this.FadeInFrameCount;
				multipliedBy = tickVal;
				switch (EntranceEffect)
				{
					case TitleEffects.SlideUpLeft:
						y = (OutputSize.Height - (OutputSize.Height / dividedBy * multipliedBy));
						x = (OutputSize.Width - (OutputSize.Width / dividedBy * multipliedBy));
						break;
					case TitleEffects.SlideDownLeft:
						y = ((OutputSize.Height / dividedBy * multipliedBy) - OutputSize.Height);
						x = (OutputSize.Width - (OutputSize.Width / dividedBy * multipliedBy));
						break;
					case TitleEffects.SlideLeft:
						x = (OutputSize.Width - (OutputSize.Width / dividedBy * multipliedBy));
						break;
					case TitleEffects.SlideUpRight:
						y = (OutputSize.Height - (OutputSize.Height / dividedBy * multipliedBy));
						x = ((OutputSize.Width / dividedBy * multipliedBy) - OutputSize.Width);
						break;
					case TitleEffects.SlideDownRight:
						y = ((OutputSize.Height / dividedBy * multipliedBy) - OutputSize.Height);
						x = ((OutputSize.Width / dividedBy * multipliedBy) - OutputSize.Width);
						break;
					case TitleEffects.SlideRight:
						x = ((OutputSize.Width / dividedBy * multipliedBy) - OutputSize.Width);
						break;
					case TitleEffects.SlideUp:
						y = (OutputSize.Height - (OutputSize.Height / dividedBy * multipliedBy));
						break;
					case TitleEffects.SlideDown: // slide down
						y = ((OutputSize.Height / dividedBy * multipliedBy) - OutputSize.Height);
						break;
				}
			}
			else
			{
				// Any exit value that matches no case leaves x and y at 0, so the cache is drawn
				// in place.
				dividedBy = this.FadeOutFrameCount;
				multipliedBy = this.Duration - tickVal - 1;
				switch (ExitEffect)
				{
					case TitleEffects.SlideUpLeft:
						y = ((OutputSize.Height / dividedBy * multipliedBy) - OutputSize.Height);
						x = ((OutputSize.Width / dividedBy * multipliedBy) - OutputSize.Width);
						break;
					case TitleEffects.SlideDownLeft:
						y = (OutputSize.Height - (OutputSize.Height / dividedBy * multipliedBy));
						x = ((OutputSize.Width / dividedBy * multipliedBy) - OutputSize.Width);
						break;
					case TitleEffects.SlideLeft:
						x = ((OutputSize.Width / dividedBy * multipliedBy) - OutputSize.Width);
						break;
					case TitleEffects.SlideUpRight:
						y = ((OutputSize.Height / dividedBy * multipliedBy) - OutputSize.Height);
						x = (OutputSize.Width - (OutputSize.Width / dividedBy * multipliedBy));
						break;
					case TitleEffects.SlideDownRight:
						y = (OutputSize.Height - (OutputSize.Height / dividedBy * multipliedBy));
						x = (OutputSize.Width - (OutputSize.Width / dividedBy * multipliedBy));
						break;
					case TitleEffects.SlideRight:
						x = (OutputSize.Width - (OutputSize.Width / dividedBy * multipliedBy));
						break;
					case TitleEffects.SlideUp:
						y = ((OutputSize.Height / dividedBy * multipliedBy) - OutputSize.Height);
						break;
					case TitleEffects.SlideDown: // slide down
						y = (OutputSize.Height - (OutputSize.Height / dividedBy * multipliedBy));
						break;
				}
			}

			Rectangle outRect = new Rectangle(0, 0, OutputSize.Width, OutputSize.Height);
			if(sourceRect != outRect)
			{
				Bitmap tempImg = new Bitmap(OutputSize.Width, OutputSize.Height);
				Graphics ttG = Graphics.FromImage(tempImg);
				// The cache is drawn at its own size, moved only by the computed x and y.
				ttG.DrawImage(titlesImage, x, y, titlesImage.Width, titlesImage.Height);
				ttG.Dispose();
				tG.DrawImage(tempImg, outRect, sourceRect, GraphicsUnit.Pixel);
				tempImg.Dispose();
			}
			else
			{
				tG.DrawImage(titlesImage, x, y, titlesImage.Width, titlesImage.Height);
			}
		}

		/// <summary>
		/// The source is drawn centred on a canvas twice its size, rotated about the canvas centre,
		/// which is also the image centre. The caller disposes the returned bitmap.
		/// </summary>
		private Bitmap rotateImage(Bitmap b, float angle)
		{
			//create a new empty bitmap to hold rotated image
			Bitmap returnBitmap = new Bitmap(b.Width * 2, b.Height * 2);
			//make a graphics object from the empty bitmap
			Graphics g = Graphics.FromImage(returnBitmap);
			//move rotation point to center of image
			g.TranslateTransform((float)b.Width, (float)b.Height);
			//rotate
			g.RotateTransform(angle);
			//move image back
			g.TranslateTransform(-(float)b.Width, -(float)b.Height);
			//draw passed in image onto graphics object
			g.DrawImage(b, new Point(b.Width / 2, b.Height / 2));
			g.Dispose();
			return returnBitmap;
		}

		/// <summary>
		/// Replaces the cache with a fresh FrameSize bitmap. When an entrance effect is set, the
		/// tick is moved back by FadeInFrameCount and clamped at 0, so scrolling starts after the
		/// entrance. With FadeIn 12, tick 5 renders as tick 0 and tick 20 as tick 8.
		/// </summary>
		public void RecreateTitlesImg(Size FrameSize, int tickVal)
		{
			// assuming that the titles image is only linked with one frame size
			SetScale(FrameSize.Width);
			if(titlesImage != null)
			{
				titlesImage.Dispose();
			}
			titlesImage = new System.Drawing.Bitmap(FrameSize.Width, FrameSize.Height);
			Graphics titleGraphic = Graphics.FromImage(titlesImage);
			titleGraphic.SmoothingMode = SmoothingMode.HighQuality;
			titleGraphic.InterpolationMode = InterpolationMode.HighQualityBicubic;
			if(EntranceEffect != TitleEffects.None)
				tickVal -= FadeInFrameCount;
			if(tickVal < 0)
				tickVal = 0;

			DrawTitleImage(titleGraphic, tickVal, FrameSize);
			titleGraphic.Dispose();
		}

		/// <summary>
		/// True if any box uses TypeOut. CreateTitlesImage then rebuilds the cache on every call.
		/// </summary>
		public bool UsesTypeOut
		{
			get 
			{ 
				foreach(TitleTextBox tb in _textBoxes)
					if(tb.TypeOut)
						return true;
				return false;
			}
		}
		
		/// <summary>
		/// The scale is relative to a 640-pixel reference width: 1280 gives 2.0 and 320 gives 0.5.
		/// The same ratio is passed to every box.
		/// </summary>
		public void SetScale(int FrameWidth)
		{
			curFrameWidth = FrameWidth;
			float r = curFrameWidth / 640f;
			foreach(TitleTextBox t in _textBoxes)
				t.SetScale(r);
		}

		#endregion

		#region Public Methods
		/// <summary>
		/// A half-open range. A title starting at frame 10 with Duration 48 shows on frames 10 to
		/// 57.
		/// </summary>
		public bool IsTitleShowingAtFrame(int Frame)
		{
			if(Frame >= StartFrame && Frame < (StartFrame + Duration))
				return true;
			else
				return false;
		}

		/// <summary>
		/// The strip starts one pixel right of the start frame's edge at y 30. Its width is
		/// Duration frames less one pixel and its height is the project track height less one
		/// pixel.
		/// </summary>
		public override RectangleF DisplayRect
		{
			get
			{
				return (new RectangleF(AnimationFrame.FrameLeftEdge(startFrame) + 1,
					30,
					(int)(this.Duration * AnimationFrame.FrameWidth) - 1,
					PrideNixProject.theProject.TitleTrackHeight - 1));
			}
		}

		private int DraggingStartFrame;

		/// <summary>
		/// Same as DisplayRect but placed at DraggingStartFrame and one pixel lower.
		/// </summary>
		public RectangleF DraggingDisplayRect
		{
			get
			{
				return (new RectangleF(AnimationFrame.FrameLeftEdge(DraggingStartFrame) + 1,
					31,
					(int)(this.Duration * AnimationFrame.FrameWidth - 1),
					PrideNixProject.theProject.TitleTrackHeight - 1));

			}
		}

		public void DrawTitleOnTimeline(Graphics g, Rectangle VisibleArea, Point curMousePos, TimelineMouseMoveAction curMouseMoveAction, FadeDrag fadeDrag)
		{
			DrawTitleOnTimeline(g, VisibleArea, false, curMousePos, curMouseMoveAction, fadeDrag);
		}

		public bool BeingDragged = false;
		public bool bChopLineShowing = false;
		public int ChopLineX = 0;
		public int ChopLineFrame = 0;
		
		/// <summary>
		/// actualRect is the strip cut to VisibleArea. A strip from 100 to 300 with a visible area
		/// from 150 to 250 gives a rectangle at 150 that is 100 wide. Dragging draws a translucent
		/// red box. Otherwise the fill and outline depend on Selected.
		/// </summary>
		public void DrawTitleOnTimeline(Graphics g, Rectangle VisibleArea, bool Dragging, Point curMousePos, TimelineMouseMoveAction curMouseMoveAction, FadeDrag fadeDrag)
		{
			RectangleF finalDrawingRect = DisplayRect;
			float left = Math.Max(VisibleArea.Left, finalDrawingRect.Left);
			RectangleF actualRect = new RectangleF(left, finalDrawingRect.Y, Math.Min(finalDrawingRect.Right, VisibleArea.Right) - left, finalDrawingRect.Height);

			int WidthAmount = (int)finalDrawingRect.Width;
			int HeightAmount = (int)finalDrawingRect.Height;
			g.InterpolationMode = InterpolationMode.Low;
			g.SmoothingMode = SmoothingMode.HighSpeed;

			if(Dragging)
			{
				SolidBrush sb = new SolidBrush(Color.FromArgb(70,255,0,0));
				g.FillRectangle(sb, actualRect);
				sb.Dispose();
				Pen p = new Pen(Color.Red, 1f);
				p.DashStyle = DashStyle.Dash;
				g.DrawRectangle(p, actualRect.X, actualRect.Y, actualRect.Width, actualRect.Height);
				p.Dispose();
			}
			else
			{
				if(!Selected)
				{
					SolidBrush sb = new SolidBrush(Color.FromArgb(150, 144, 0, 255));
					g.FillRectangle(sb, actualRect);
					sb.Dispose();
				}
				else
				{
					g.FillRectangle(Brushes.Yellow, actualRect);

				}
				if(!Selected)
				{
					g.DrawRectangle(Pens.DarkBlue, actualRect.X, actualRect.Y, actualRect.Width, actualRect.Height);
				}
				else
				{
					using(Pen p = new Pen(Color.Red, 2f))
					{
						p.DashStyle = DashStyle.Dash;
						g.DrawRectangle(p, actualRect.X, actualRect.Y, actualRect.Width, actualRect.Height);
					}
				}
				// The label is the first box's text, laid out over the whole DisplayRect rather
				// than the clipped actualRect.
				if(_textBoxes.Count > 0)
				{
					TitleTextBox ttb = (TitleTextBox)_textBoxes[0];
					if(!Selected)
						g.DrawString(ttb.Text, titleFont, Brushes.White, new RectangleF((float)DisplayRect.Left, (float)DisplayRect.Top + 2, (float)DisplayRect.Width, (float)DisplayRect.Height - 4));
					else
						g.DrawString(ttb.Text, titleFont, Brushes.Black, new RectangleF((float)DisplayRect.Left, (float)DisplayRect.Top + 2, (float)DisplayRect.Width, (float)DisplayRect.Height - 4));

				}

			}
			// The chop marker is drawn at ChopLineX across the clipped strip's height, both while
			// dragging and otherwise.
			if(bChopLineShowing)
			{
				using(Pen p = new Pen(Color.Red, 2f))
				{
					p.DashStyle = DashStyle.Dash;
					g.DrawLine(p, ChopLineX, actualRect.Top, ChopLineX, actualRect.Bottom);

				}
			}


			Pen bluePen = new Pen(Color.Blue);
			if(Dragging)
				bluePen.Color = Color.Red;
		}

		/// <summary>
		/// Shifts by the scroll offsets, draws a dashed outline with a translucent red fill
		/// spanning endFrame − startFrame frames, then applies the opposite shift to restore the
		/// transform.
		/// </summary>
		public static void DrawFloatingTitle(Graphics g, int startFrame, int endFrame, int HscrollVal, int VscrollVal)
		{
			g.TranslateTransform(-HscrollVal, -VscrollVal);
			int divisionLength = endFrame - startFrame;
			RectangleF rect;
			rect = new RectangleF(AnimationFrame.FrameLeftEdge(startFrame), 
					30,
					(int)(AnimationFrame.FrameWidth * divisionLength),
					PrideNixProject.theProject.TitleTrackHeight);
			Pen p = new Pen(Color.Red, 1);
			p.DashStyle = DashStyle.Dash;
			g.DrawRectangle(p, rect.X, rect.Y, rect.Width,
				rect.Height);
			p.Dispose();
			SolidBrush sb = new SolidBrush(Color.FromArgb(120, 255, 0, 0));
			g.FillRectangle(sb, rect);
			sb.Dispose();
			g.TranslateTransform(HscrollVal, VscrollVal);

		}

		/// <summary>
		/// Orders titles by StartFrame only, so two titles at the same start compare as 0 even
		/// though Equals is false. A null or any other type throws ArgumentException.
		/// </summary>
		public int CompareTo(Object obj)
		{
			if (obj is ZuTitle) 
			{
				ZuTitle t = (ZuTitle) obj;
				return this.StartFrame.CompareTo(t.StartFrame);
			}
			else 
				throw new ArgumentException("Object is not a Title");
		}

		/// <summary>
		/// Disposes every box and empties the list. The title can still be drawn afterwards, but it
		/// renders no text.
		/// </summary>
		public void Dispose()
		{
			foreach(TitleTextBox tb in _textBoxes)
				tb.Dispose();
			_textBoxes.Clear();
		}

		/// <summary>
		/// Gives the title a new identity, which changes Equals and the hash code. Clone relies on
		/// this.
		/// </summary>
		public void GenerateNewID()
		{
			TitleID = Guid.NewGuid();
		}

		/// <summary>
		/// Disposes the boxes at positions index to index + count − 1, then removes them from the
		/// list.
		/// </summary>
		public void RemoveRange(int index, int count)
		{
			for(int i = index ; i < index + count ; i++)
				((TitleTextBox)_textBoxes[i]).Dispose();
			_textBoxes.RemoveRange(index, count);
		}

		public void UpdateAllTextLines()
		{
			foreach(TitleTextBox ttb in _textBoxes)
				ttb.UpdateTextLines();
		}

		#endregion


		// Updates Title Duration is necessary, returns the number of frames this title should be
		public int UpdateLengthAsRequired()
		{
			// The entrance effect is cleared first when it is not allowed, so its frames are not
			// added below.
			if(!EntranceEffectsAllowed)
				EntranceEffect = TitleEffects.None;
			int length = 0;
			// The required length is the largest GetRequiredLength among the boxes. With no boxes,
			// or when every box needs 0, Duration is left unchanged and returned.
			foreach(TitleTextBox tb in _textBoxes)
				length = Math.Max(length, tb.GetRequiredLength());
			if(length == 0)
				length = this.Duration;
			else
			{
				// Effect frames are added on top of the content length. A required length of 30
				// with both effects at 12 frames gives Duration 54 while the method returns 30.
				Duration = length;
				if(EntranceEffect != TitleEffects.None)
					Duration += FadeInFrameCount;
				if(ExitEffect != TitleEffects.None)
					Duration += FadeOutFrameCount;
			}
			return length;
		}

		/// <summary>
		/// The copy from Utilities.Clone is given a fresh TitleID, so Equals against the source
		/// returns false.
		/// </summary>
		public ZuTitle Clone()
		{
			ZuTitle newTitle = (ZuTitle)Utilities.Clone(this);
			newTitle.GenerateNewID();
			return newTitle;
		}
	}
}
