/*
 * Wraps a hidden RichTextBox that lays out a title's text, and renders that text into a bitmap
 * with optional drop shadow, glow, outline, 3D extrusion and solid or gradient fill, optionally
 * typed out letter by letter per tick. The RichTextBox is created lazily, its word-wrapped lines
 * are read back into TextLines, and ReCreateTextboxImage draws those lines, so a change to text,
 * size or font should be followed by UpdateTextLines and then an image rebuild. Geometry and font
 * size are kept both unscaled and scaled: SetScale multiplies the unscaled values into the pixel
 * properties, and the Rect setter divides back. Styles round-trip through ISerializable, with
 * mLoading holding back textbox work while fields are read, and preset styles, speech bubbles and
 * custom fonts are loaded from embedded resources.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Collections;
using System.Runtime.Serialization;
using System.IO;
using System.Runtime.InteropServices;
using ErrorLogging;
using IxbeRix;
using ZuSharedClasses.ResourceFiles;
using HorizontalAlignment = ZuGraphics.HorizontalAlignment;



namespace ZuiOSLib
{
	[ Serializable() ]
	public partial class TitleTextBox : ISerializable, IComparable
	{
		public const int DefaultScrollSpeed = 1;

		#region accessors

		public Boolean Scroll							{ 
			get { return mScroll; }
			set { mScroll = value;
				// Turning scrolling off sets the direction to none, which takes the multiline
				// branch and leaves the text unchanged.
				if (mScroll == false) ScrollDirection = ScrollMode.kZuScrollNone;
			}
		}
		private Boolean mScroll;

		/// <summary>
		/// Setting a direction also derives mScroll, so any value other than kZuScrollNone turns
		/// scrolling on. Vertical or no scrolling just makes the box multiline. Horizontal
		/// scrolling joins every wrapped line into one string, with CR and LF swapped for spaces so
		/// nothing breaks it, then switches to single line and re-reads the lines, which should
		/// leave a single entry. While mLoading is set only the fields change.
		/// </summary>
		public ScrollMode ScrollDirection				{ get { return mScrollDirection; }
			set { mScrollDirection = value; mScroll = value != ScrollMode.kZuScrollNone;
				if (mLoading) return;
				if (mScrollDirection == Direction.Up || mScrollDirection == Direction.Down || !mScroll)
				{
					theTextBox.Multiline = true;
					return;
				}

				UpdateTextLines();
				string newText = "";
				for (int i = 0; i < TextLines.Count; i++) newText += ((string)TextLines[i]).Replace('\r',' ').Replace('\n',' ');
				theTextBox.Multiline = false;
				theTextBox.Text = newText;
				UpdateTextLines();

			}
		}
		private ScrollMode mScrollDirection;

		private float mScrollSpeed = 2F;											// this is the speed for scroll per 5 frames

		/// <summary>
		/// The Font Mode, Custom or system.
		/// </summary>
		public ZuFontMode FontMode						{ get { return _FontMode; } }		
		private ZuFontMode _FontMode;
		public string SystemFontName					{ get { return _systemFontName; } }
		private string _systemFontName;
		public string CustomFontFamilyName				{ get { return _customFontFamilyName; } }
		private string _customFontFamilyName;


		/// <summary>
		/// Built lazily from the textbox's current layout. Each entry is the text of one displayed
		/// (wrapped) line, so the entries change whenever width, font or text change and
		/// UpdateTextLines is not called.
		/// </summary>
		public ArrayList TextLines {
			get 
			{ 
				if (mTextLines == null) RecreateTextLines();
				return mTextLines; 
			}	
		}
		private	ArrayList		mTextLines				= null;		// each line of the title splits out into these

		/// <summary>
		/// The title will update its drawing according to this tick.  Make sure
		/// to set it each tick if you need the title to be displayed according to the
		/// frame.
		/// </summary>
		public int CurrentTick {
			// Write-only. TextBoxBitmap passes this tick to ReCreateTextboxImage, where it drives
			// the type-out effect.
			set { this.curTick = value; }
		}

		public float ScrollSpeed						{ get { return mScrollSpeed; }
			set { mScrollSpeed = value; }
		}

		public HorizontalAlignment Alignment			{
			get { return _alignment; }
			// During deserialization only the field is stored. Otherwise the alignment is pushed
			// to the RichTextBox by selecting all text, because SelectionAlignment applies only to
			// the selected paragraphs. The selection is then collapsed again. Any exception from
			// the control is swallowed.
			set
			{
				_alignment = value;
				if (mLoading) return;
				try
				{
					TextBox.SelectAll();					// to set the paragraph alignment
					TextBox.SelectionAlignment = FormsAlignment(value);
					TextBox.SelectionLength = 0;
				}
				catch {}
			}
		}
		
		/// <summary>
		/// Shadow settings are in unscaled units. ReCreateTextboxImage multiplies size and distance
		/// by CurrentScaledValue, and derives the alpha from ShadowTransparency.
		/// </summary>
		public ZuGraphics.ZuColor ShadowColour	= Color.Black;
		public byte ShadowTransparency			= 40;
		public int ShadowSize					= 4;
		public int ShadowDistance				= 7;

		//Outline

		public bool Outline						= true;												// Outline or not
		public ZuGraphics.ZuColor OutlineColour	= System.Drawing.Color.Black;						// outline border color
		public int OutlineSize					= 5;														// outline border width

		public Boolean TypeOut = false;								// type out title - recommended for very large files

		public int TypeOutFramesPerLetter = 1;						// the speed at which the titles are typed out with the typewriter effect


		public Boolean DropShadow;										// blends the color into the background

		public Boolean Effect3D;											// use rudimentary 3d extrusion in DrawText Method

		public Boolean OuterGlow;											// draw a dynamic outerglow, as if the title was glowing
		public Color OuterGlowColour			= Color.Yellow;								// colour of glow
		public int OuterGlowSize				= 14;										// radius of glow

		// color fill
		public ColorFillMode FillMode			= ColorFillMode.Solid;								// what method of fill
		public Color FirstFillColour			= Color.Blue;								// solid color, and first linear gradient
		public Color SecondFillColour			= Color.White;								// for linear gradient


		// listbox
		public int ListBoxDisplayOffset = 0;							//  the y offset for icon display in listbox


		// support for scaling
		public int UnScaledWidth;									// the unscaled width of the object
		/// <summary>
		/// The unscaled geometry is the stored form of the layout. SetScale floors each value times
		/// CurrentScaledValue into Width, Height, Top and Left, and the Rect setter divides by it
		/// to update them.
		/// </summary>
		public int UnScaledHeight;									// unscaled height
		public int UnScaledTop;										// unscaled top
		public int UnScaledLeft;										// unscaled left
		public float UnScaledFontSize;								// unscaled font size
		
		/// <summary>
		/// Set by ReCreateTextboxImage. It is true when a full render stopped because lines ran
		/// below Height, and TextBoxBitmap then re-renders on each new tick.
		/// </summary>
		private bool FullImageNotDrawn						= true;	// No need to draw this out every frame if we don't have to - we will know when it is fully drawn
		public float CurrentScaledValue						= 1F;	// the current scale that this object should be drawn out at

		/// <summary>
		/// TextBoxBitmap compares curTick against LastTick to decide whether a tick-based re-render
		/// is due. Both start at -1.
		/// </summary>
		private int LastTick = -1;
		private int curTick = -1;
		#endregion

		#region members

		private RichTextBox theTextBox;
		/// <summary>
		/// True only while the deserialization constructor runs. Setters that would touch the
		/// RichTextBox check it and skip that work.
		/// </summary>
		private Boolean mLoading;
		private int _width;
		private int _height;
		private int _left;
		private int _top;
		private int _rightmargin;
		private Boolean _visible;
		private Image mTextBoxImg;

		public string Text														{ 
			get { return _text; }
			// The value is always kept in _text, even when no textbox exists yet, so InitTextBox
			// can copy it in later. The TextChanged handler writes edits made in the control back
			// into _text.
			set
				{
					_text = value;
					try
					{
						if (theTextBox == null) return;
						theTextBox.Text = value;
					}
					catch {}
				}
		}
		private string _text = "";

		public int Width														{ 
			get { return _width; }
			set
				{
					_width = value;
					try
					{
					if (theTextBox != null) {
						theTextBox.Width = value;
					}
					}
					catch {}
				}
		}
		private HorizontalAlignment _alignment;
		
		public int Height														{ 
			get { return _height; }
			set
				{
					_height = value;
					try
					{
						if (theTextBox != null) {
							theTextBox.Height = value;
						}
					}
					catch {}
				}
		}


		public int Left															{ 
			get { return _left;	 }
			set 
				{
					_left = value;
					try
					{
						if (theTextBox != null) {
							theTextBox.Left = value;
						}
					}
					catch {}
				}
		}

		public int Top															{
			get { return _top; }
			set
				{
					_top = value;
					try
					{
						if (theTextBox != null) {
							theTextBox.Top = value;
						}
					}
					catch {}
				}
		}
		public Point Location													{
			get { return new Point(Left,Top); }											
		}

		public int Bottom														{ get { return Top + Height; } }
		public int Right														{ get { return Left + Width; } }

		private Color _foreColor = Color.Black;
		public int RightMargin													{
			get { return _rightmargin; }
			set
				{
					_rightmargin = value;
					try
					{
						if (theTextBox != null) {
							theTextBox.RightMargin = value;
						}
					}
					catch {}
				}
		}
		/// <summary>
		/// Keeps the textbox background at the inverse grey of the text colour, so typed text stays
		/// readable in the editing control whatever its colour.
		/// </summary>
		public ZuGraphics.ZuColor ForeColor										{
			get { return _foreColor; }
			set
				{
					_foreColor = value;
					try
					{
						if (this.theTextBox != null) {
							theTextBox.ForeColor = value;
							theTextBox.BackColor = this.GetInverseColor(value);
						}
					}
					catch {}
				}
		}
		public Color BackColor													{
			get { return this.GetInverseColor(this._foreColor); }
		}
		/// <summary>
		/// The field is written before the control is touched, so it holds even if the control is
		/// missing and the exception is swallowed.
		/// </summary>
		public Boolean Visible													{
			get { return _visible;	}
			set 
				{
					try
					{
						_visible = value;
						theTextBox.Visible = value;
					}
					catch {}
				}
		}
		
		/// <summary>
		/// The underlying textbox used for editing and laying out the title text.
		/// </summary>
		public RichTextBox TextBox												{
			// Creates the RichTextBox on first access. Objects built by deserialization have none
			// until something reads this property or calls a method that creates it.
			get 
			{
				if (this.theTextBox == null) this.InitTextBox();
				return theTextBox;
			}
		}

		private Font _font;
		/// <summary>
		/// Font, returns depending on FontMode (Custom or System)
		/// </summary>
		public Font Font {
			// Reading Name throws when _font is null, and the catch then builds the font from
			// UnScaledFontSize in the current FontMode. If that also fails, null is returned.
			get
			{
				try
				{
					string s = _font.Name;
				}
				catch
				{
					this.SetFont(this.UnScaledFontSize);
				}

				return _font;
			}

		}

		private ZuSpeechBubble _speechBubble;
		/// <summary>
		/// The speech bubble that this title textbox is using.
		/// </summary>
		public ZuSpeechBubble	SpeechBubble					{
			get { return _speechBubble; }
			set { _speechBubble = value ; }
		}
		public RotateFlipType SpeechBubbleFlip;
		public void FlipSpeechBubbleHorizontal()
		{
			if (this._speechBubble != null) this._speechBubble.FlipHorizontal();
		}
		public void FlipSpeechBubbleVertical()
		{
			if (this._speechBubble != null) this._speechBubble.FlipVertical();
		}
		public FontStyle FontStyle												{
			get { return _fontStyle; }
		}
		private FontStyle _fontStyle;

		#endregion



		#region custom fonts

		private static System.Drawing.Text.PrivateFontCollection privateFonts; 
		// Unmanaged copies of the font data, kept for as long as the collection may read them.
		private static System.Collections.ArrayList privateFontMemory = new System.Collections.ArrayList();
		/// <summary>
		/// Each custom font is also registered with GDI from the same bytes, in addition to the
		/// GDI+ PrivateFontCollection.
		/// </summary>
		[DllImport("gdi32.dll", EntryPoint = "AddFontMemResourceEx", ExactSpelling = true)] 
		private static extern IntPtr AddFontMemResourceEx(byte[] pbFont, int cbFont, IntPtr pdv, out uint pcFonts);
		[DllImport("gdi32.dll", EntryPoint = "RemoveFontMemResourceEx")] 
		public static extern bool RemoveFontMemResourceEx(IntPtr hdl);


		/// <summary>
		/// Static Constructor
		/// </summary>
		static TitleTextBox() 
		{
			// Runs once before the type is first used, so every instance can look up custom
			// families through privateFonts.
			TitleTextBox.LoadCustomFonts();
		}

		/// <summary> 
		/// Preloads all custom fonts from the custom fonts resource file. 
		/// </summary> 
		private static void LoadCustomFonts() 
		{ 
			// Every byte[] entry in the CustomFonts resource set is treated as a font file. Its
			// bytes are copied to unmanaged memory for AddMemoryFont, and the pointer is kept in
			// privateFontMemory. Any exception is logged and ends the loop, so the fonts added
			// before it stay available and the rest are missing.
			try
			{
				TitleTextBox.privateFonts = new System.Drawing.Text.PrivateFontCollection();

				// Preload all custom fonts. They must be added to the PrivateFontCollection through memory from bytes */ 
				// Get all the fonts out of the resource manager, and extract as a byte[], then add to the collection.
				System.Resources.ResourceManager ResManager = new System.Resources.ResourceManager(typeof(CustomFonts)); 
				System.Resources.ResourceSet ts = ResManager.GetResourceSet(System.Globalization.CultureInfo.CurrentUICulture, true, true); 
				foreach (System.Collections.DictionaryEntry d in ts)
				{ 
					if (d.Value is byte[]) 
					{ 
					byte[] buffer = ((byte[])d.Value); 
					System.IntPtr data1 = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(buffer.Length); 
					System.Runtime.InteropServices.Marshal.Copy(buffer, 0, data1, buffer.Length); 
					TitleTextBox.privateFonts.AddMemoryFont(data1, buffer.Length); 

					uint dummy;
					AddFontMemResourceEx(buffer, buffer.Length, IntPtr.Zero, out dummy);

					TitleTextBox.privateFontMemory.Add(data1); 
					} 
				} 
			}
			catch ( Exception ex )
			{
				ErrorLogging.ErrorLog.LogError(ex,"On loading custom fonts");
			}
		}

		/// <summary> 
		/// Returns the custom font family for .Net GDI with the associated name if it exists. 
		/// </summary> 
		/// <param name="name">The name of the custom font family.</param> 
		/// <returns>The custom font family for .Net GDI with the associated name if it exists.</returns> 
		public static FontFamily GetCustomFontFamily(string name) 
		{ 
			// Linear search by exact, case-sensitive family name. A null return tells
			// SetCustomFont that the family is not loaded.
			for (int f = 0; f < TitleTextBox.privateFonts.Families.Length; f++) 
			{ 
				if (TitleTextBox.privateFonts.Families[f].Name == name) 
					return TitleTextBox.privateFonts.Families[f]; 
			} 
			return null; 
		} 
		#endregion custom fonts

		#region Preset Speech Bubbles
		
		/// <summary>
		/// Get a list of pre-determined speech bubbles.
		/// </summary>
		/// <returns></returns>
		static public System.Collections.Generic.List<ZuGraphics.ZuSpeechBubble> LoadSpeechBubbles()
		{
			// Each byte[] resource is deserialized as one ZuSpeechBubble. An entry that fails to
			// deserialize is logged and left out, so the list can be shorter than the resource set
			// and can be empty.
			System.Collections.Generic.List<ZuGraphics.ZuSpeechBubble> oSpeechBubbles = new System.Collections.Generic.List<ZuGraphics.ZuSpeechBubble>();

			System.Resources.ResourceManager ResManager = SpeechBubbles.ResourceManager;
			System.Resources.ResourceSet ts = ResManager.GetResourceSet(System.Globalization.CultureInfo.CurrentUICulture, true, true); 
			foreach (System.Collections.DictionaryEntry d in ts)
			{ 
				if (d.Value is byte[])
				{ 
					try
					{
						System.IO.Stream myStream = new System.IO.MemoryStream((byte[])d.Value);
						System.Runtime.Serialization.Formatters.Binary.BinaryFormatter b = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
						ZuSpeechBubble aBubble = (ZuSpeechBubble )b.Deserialize(myStream);
						oSpeechBubbles.Add(aBubble);
					}
					catch ( Exception e)
					{
						// its okay, skip it
						ErrorLog.LogError(e);
					} 
				} 
			}

			return oSpeechBubbles;
		}


		#endregion

		/// <summary>
		/// Builds the preset style list the same way as LoadSpeechBubbles, with each resource
		/// deserialized as a whole TitleTextBox through the serialization constructor. The list is
		/// then sorted by Text through CompareTo.
		/// </summary>
		public static System.Collections.Generic.List<TitleTextBox> LoadPresetStyles()
		{
			System.Collections.Generic.List<TitleTextBox> presetStyles = new System.Collections.Generic.List<TitleTextBox>();

			System.Resources.ResourceManager ResManager = PresetTitleStyles.ResourceManager;
			System.Resources.ResourceSet ts = ResManager.GetResourceSet(System.Globalization.CultureInfo.CurrentUICulture, true, true); 
			foreach (System.Collections.DictionaryEntry d in ts)
			{ 
				if (d.Value is byte[])
				{ 
					try
					{
						TitleTextBox t = new TitleTextBox();
						System.IO.Stream myStream = new System.IO.MemoryStream((byte[])d.Value);
						System.Runtime.Serialization.Formatters.Binary.BinaryFormatter b = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
						t = (TitleTextBox)b.Deserialize(myStream);
						presetStyles.Add(t);
					}
					catch ( Exception e)
					{
						// its okay, skip it
						ErrorLog.LogError(e);
					} 
				} 
			}

			presetStyles.Sort();

			return presetStyles;
		}

		#region constructors
		// accepts an object and assumes its a titletextbox with proper set of properties
		public TitleTextBox( SerializationInfo info, StreamingContext ctxt )
		{
			// mLoading makes the property setters below store values without touching a textbox,
			// which does not exist yet because this constructor never calls InitTextBox.
			mLoading = true;

			// These core fields are read outside the try, so a missing key throws out of the
			// constructor. Width, Height, Top and Left are written by GetObjectData but not read
			// here; size and position come from the unscaled values, which SetScale turns into
			// pixels.
			UnScaledWidth = (int)info.GetValue("UnScaledWidth", typeof(int));
			UnScaledHeight = (int)info.GetValue("UnScaledHeight", typeof(int));
			UnScaledTop = (int)info.GetValue("UnScaledTop", typeof(int));
			UnScaledLeft = (int)info.GetValue("UnScaledLeft", typeof(int));
			UnScaledFontSize = (float)info.GetValue("UnScaledFontSize", typeof(float));
			CurrentScaledValue = (float)info.GetValue("CurrentScaledValue", typeof(float));
			Text = (string)info.GetValue("Text", typeof(string));

			ForeColor = (Color)info.GetValue("ForeColor", typeof(Color));

			this._customFontFamilyName = (string)info.GetValue("CustomFontFamilyName", typeof(string));
			this._fontStyle = (System.Drawing.FontStyle)info.GetValue("FontStyle", typeof(System.Drawing.FontStyle));
			this._FontMode = (ZuFontMode)info.GetValue("FontMode", typeof(ZuFontMode));
			this._systemFontName = (string)info.GetValue("SystemFontName", typeof(string));
			// The effect fields are read in order inside one try. At the first missing or
			// mismatched key the rest keep their field defaults, which lets data with fewer
			// entries still load. Scroll is read before ScrollDirection, and the direction setter
			// re-derives the scroll flag from the direction.
			try
			{
                DropShadow = (Boolean)info.GetValue("DropShadow", typeof(Boolean));
				ShadowSize = (int)info.GetValue("ShadowSize", typeof(int));
				ShadowDistance = (int)info.GetValue("ShadowDistance", typeof(int));
				ShadowColour = (Color)info.GetValue("ShadowColour", typeof(Color));
                ShadowTransparency = (byte)info.GetValue("ShadowTransparency", typeof(byte));
				Alignment = (HorizontalAlignment)info.GetValue("Alignment", typeof(HorizontalAlignment));
				Scroll = (Boolean)info.GetValue("Scroll", typeof(Boolean));
				this.ScrollSpeed = (float)info.GetValue("ScrollSpeed", typeof(float));
				ScrollDirection = (ScrollMode)info.GetValue("ScrollDirection", typeof(ScrollMode));
				Outline = (Boolean)info.GetValue("Outline", typeof(Boolean));
				OutlineSize = (int)info.GetValue("OutlineSize", typeof(int));
				OutlineColour = (Color)info.GetValue("OutlineColour", typeof(Color));
				OuterGlow = (Boolean)info.GetValue("OuterGlow", typeof(Boolean));
				OuterGlowColour = (Color)info.GetValue("OuterGlowColour", typeof(Color));
				OuterGlowSize = (int)info.GetValue("OuterGlowSize", typeof(int));
				FillMode = (ColorFillMode)info.GetValue("FillMode", typeof(ColorFillMode));
				FirstFillColour = (Color)info.GetValue("FirstFillColour", typeof(Color));
				SecondFillColour = (Color)info.GetValue("SecondFillColour", typeof(Color));
				TypeOut = (Boolean)info.GetValue("TypeOut", typeof(Boolean));
				TypeOutFramesPerLetter = (int)info.GetValue("TypeOutFramesPerLetter", typeof(int));
				this.ListBoxDisplayOffset = (int)info.GetValue("ListBoxDisplayOffset", typeof(int));

				SpeechBubble = (ZuSpeechBubble)info.GetValue("SpeechBubble", typeof(ZuSpeechBubble));

			}
			catch ( Exception e)
			{

				string why = e.Message;
			}
			
			mLoading = false;
		}
		/// <summary>
		/// The ScrollDirection comparison picks single-line layout for horizontal scrolling and
		/// multiline otherwise. Setting Visible to false first also clears _visible, so the control
		/// always starts hidden. Stored fields are then copied into the new control, the font is
		/// applied only when both the unscaled size and the scale are positive, the event handlers
		/// are attached, and the lines are rebuilt from the fresh layout.
		/// </summary>
		private void InitTextBox()
		{
			theTextBox = new RichTextBox();
			if (this.ScrollDirection == Direction.Right || ScrollDirection == Direction.Left)
				theTextBox.Multiline =  false;
			else
				theTextBox.Multiline =  true;

			this.Visible = false;

			theTextBox.BorderStyle = BorderStyle.None;
			theTextBox.ScrollBars = RichTextBoxScrollBars.None;
			theTextBox.HideSelection = false;
			theTextBox.ZoomFactor = 1F;
			theTextBox.WordWrap = true;

			theTextBox.Text = this._text;
			theTextBox.Width = this._width;
			theTextBox.Height = this._height;
			theTextBox.Top = this._top;
			theTextBox.Left = this._left;
			theTextBox.Visible = this._visible;
			theTextBox.ForeColor = this._foreColor;
			theTextBox.BackColor = this.BackColor;
			theTextBox.RightMargin = this._rightmargin;
			this.Alignment = this._alignment;

			if (UnScaledFontSize > 0 && this.CurrentScaledValue > 0)
				if ( this.FontMode == ZuFontMode.Custom )
					this.SetCustomFont(this.CustomFontFamilyName, UnScaledFontSize * this.CurrentScaledValue,this.FontStyle);
				else				
					this.SetSystemFont(this.SystemFontName, UnScaledFontSize * this.CurrentScaledValue, this.FontStyle);


			theTextBox.GotFocus +=new EventHandler(theTextBox_GotFocus);
			theTextBox.KeyDown +=new KeyEventHandler(theTextBox_KeyDown);
			theTextBox.ParentChanged +=new EventHandler(theTextBox_ParentChanged);
			theTextBox.FontChanged +=new EventHandler(theTextBox_FontChanged);
			theTextBox.TextChanged +=new EventHandler(theTextBox_TextChanged);
			this.mTextLines = null;
			UpdateTextLines();
		}

		/// <summary>
		/// Walks the text one character at a time and asks the control which displayed line each
		/// index falls on. It collects characters until the line number reaches curLine, then
		/// starts the next entry. Example: "ab cd" wrapped as "ab " and "cd" gives two entries.
		/// Empty text gives an empty list. Trailing spaces and line breaks stay in their line's
		/// string.
		/// </summary>
		private void RecreateTextLines()
		{
			if (this.theTextBox == null) this.InitTextBox();
			int index = 0;
			int curLine = 1;
			this.mTextLines = new ArrayList();
			while (index < this.theTextBox.Text.Length)
			{
				string sb = "";
				Boolean finishOut = false;
				while (this.theTextBox.GetLineFromCharIndex(index) < curLine)
				{
					if (index < theTextBox.Text.Length)
					{
						sb = sb + theTextBox.Text[index];
						index++;
					}
					else
					{
						finishOut = true; 
						break;
					}
				}
				this.mTextLines.Add(sb);
				if (finishOut) break;
				curLine++;
			}
		}


		/// <summary>
		/// Set the font size of the title.
		/// </summary>
		/// <param name="size"></param>
		/// <returns></returns>
		public Boolean SetFont( float size )
		{
			// Keeps the current family, style and FontMode and changes only the size.
			if ( this.FontMode == ZuFontMode.Custom )
				return this.SetCustomFont(this._customFontFamilyName, size,this._fontStyle);
			else
				return this.SetSystemFont(this.SystemFontName,size,this._fontStyle);
		}

		/// <summary>
		/// Set the font size and font style of the title.
		/// </summary>
		/// <param name="size"></param>
		/// <param name="style"></param>
		/// <returns></returns>
		public Boolean SetFont(float size, FontStyle style)
		{
			// Keeps the current family and FontMode and changes size and style.
			if (this.FontMode == ZuFontMode.Custom)
				return this.SetCustomFont(this._customFontFamilyName, size, style);
			else
				return this.SetSystemFont(this.SystemFontName, size, style);
		}

		public Boolean SetFont(ZuFontMode fontMode,string sFontFamily,float size,FontStyle style)
		{
			if ( fontMode == ZuFontMode.Custom )
				return this.SetCustomFont(sFontFamily,size,style);
			else
				return this.SetSystemFont(sFontFamily,size,style);
		}

		/// <summary>
		/// Sets a font from the custom font collection.
		/// </summary>
		private Boolean SetCustomFont(string customFamilyName, float size, FontStyle style)
		{
			try
			{
				this._customFontFamilyName = customFamilyName;
				this._fontStyle = style;
				this._FontMode = ZuFontMode.Custom;
				FontFamily family = GetCustomFontFamily(customFamilyName);
				if (family == null) return false;
				this._font = new Font(family, size, style);
				try
				{
					Boolean familyChanged = false;
					// The family is compared by reference. When it changes, the font is also
					// applied as SelectionFont over all the text so that existing runs pick up the
					// new family, and the selection is then collapsed. Control errors, including a
					// missing textbox, are swallowed and the result still reports success.
					if (!object.ReferenceEquals(theTextBox.Font.FontFamily, this._font.FontFamily)) familyChanged = true;
					theTextBox.Font = new Font(this._font, this._font.Style);
					if (familyChanged)
					{
						theTextBox.SelectAll();
						theTextBox.SelectionFont = this._font;
						theTextBox.Font = this._font;
						theTextBox.SelectionLength = 0;
					}
				}
				catch {}
				return this._font != null;
			}
			catch ( Exception )
			{
				return false;
			}
		}

		/// <summary>
		/// Sets an installed system font, falling back to Times New Roman.
		/// </summary>
		private Boolean SetSystemFont(string sFontFamily, float size, FontStyle style)
		{
			// GDI+ substitutes another family when the requested one is not installed, so
			// comparing the resulting Name with the request shows whether the font really exists.
			// If it does not, the same size and style are tried with Times New Roman. If both
			// fail, false is returned and no state changes.
			Font newFont = new Font(sFontFamily, size, style);
			if (newFont.Name == sFontFamily)
			{
				this._FontMode = ZuFontMode.System;
				this._font = newFont;
				this._fontStyle = style;
				this._systemFontName = sFontFamily;
				try
				{
					theTextBox.SelectAll();
					theTextBox.Font = new Font(this._font, this._fontStyle);
					theTextBox.SelectionLength = 0;
				}
				catch {}
				return true;
			}

			newFont = new Font("Times New Roman", size, style);
			if (newFont.Name == "Times New Roman")
			{
				this._FontMode = ZuFontMode.System;
				this._font = newFont;
				this._fontStyle = style;
				this._systemFontName = newFont.Name;
				try
				{
					theTextBox.SelectAll();
					theTextBox.Font = new Font(this._font, this._fontStyle);
					theTextBox.SelectionLength = 0;
				}
				catch {}
				return true;
			}
			return false;
		}

		private void theTextBox_TextChanged(object sender, EventArgs e)
		{
			// Keeps _text in step with edits made directly in the RichTextBox, so Text and
			// serialization see what the user typed.
			_text = this.theTextBox.Text;
		}
		private void theTextBox_FontChanged(object sender, EventArgs e)
		{
		}

		private void theTextBox_ParentChanged(object sender, EventArgs e)
		{
			// A newly parented control gets the paragraph alignment applied again to all of its
			// text. This is skipped during deserialization.
			if (this.mLoading) return;
			theTextBox.SelectAll();			//	to set the paragraph alignment
			theTextBox.SelectionAlignment = FormsAlignment(Alignment);
		}

		private void theTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			// Ctrl+V pastes only the plain-text clipboard format, and marking the event handled
			// stops the RichTextBox from also pasting rich content. Other keys pass through.
			if (e.Control == true && e.KeyCode == Keys.V)
			{
				DataFormats.Format textformat = DataFormats.GetFormat(DataFormats.Text);
				theTextBox.Paste(textformat);
				e.Handled = true;
				return;
			}
		}

        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
			// The key names must match those read by the deserialization constructor. ZuColor
			// values are cast to Color before storing, and the constructor reads them back as
			// Color.
			info.AddValue("UnScaledWidth", this.UnScaledWidth);
			info.AddValue("UnScaledHeight", this.UnScaledHeight);
			info.AddValue("UnScaledTop", this.UnScaledTop);
			info.AddValue("UnScaledLeft", this.UnScaledLeft);
			info.AddValue("UnScaledFontSize", this.UnScaledFontSize);
			info.AddValue("CurrentScaledValue", this.CurrentScaledValue);

			info.AddValue("Text", this.Text);
			info.AddValue("ForeColor", (Color)this.ForeColor);
			info.AddValue("Width", this.Width);
			info.AddValue("Height",  this.Height);
			info.AddValue("CustomFontFamilyName", this.CustomFontFamilyName);
			info.AddValue("FontStyle", this._fontStyle);
			info.AddValue("FontMode", this.FontMode);
			info.AddValue("SystemFontName", this.SystemFontName);
			info.AddValue("Top", this.Top);
			info.AddValue("Left", this.Left);

            info.AddValue("DropShadow", this.DropShadow);
			info.AddValue("ShadowSize", this.ShadowSize);
			info.AddValue("ShadowDistance", this.ShadowDistance);
			info.AddValue("ShadowColour", (Color)this.ShadowColour);
            info.AddValue("ShadowTransparency", this.ShadowTransparency);
			info.AddValue("Alignment", this.Alignment);
			info.AddValue("Scroll", this.Scroll);
			info.AddValue("ScrollDirection", this.ScrollDirection);
			info.AddValue("ScrollSpeed", this.ScrollSpeed);
			info.AddValue("Outline", this.Outline);
			info.AddValue("OutlineSize", this.OutlineSize);
			info.AddValue("OutlineColour", (Color)this.OutlineColour);
			info.AddValue("OuterGlow", this.OuterGlow);
			info.AddValue("OuterGlowColour", this.OuterGlowColour);
			info.AddValue("OuterGlowSize",this.OuterGlowSize);
			info.AddValue("FillMode", this.FillMode);
			info.AddValue("FirstFillColour", this.FirstFillColour);
			info.AddValue("SecondFillColour", this.SecondFillColour);
			info.AddValue("TypeOut", this.TypeOut);
			info.AddValue("TypeOutFramesPerLetter", this.TypeOutFramesPerLetter);
			info.AddValue("ListBoxDisplayOffset", this.ListBoxDisplayOffset);

			// Stored as an object graph, so the bubble type must itself be serializable. A null
			// bubble is stored as null.
			info.AddValue("SpeechBubble", this.SpeechBubble);
        
        }
        public TitleTextBox()
        {
			// Unlike deserialized objects, this constructor creates the RichTextBox at once. Blue
			// text gives it a white background through GetInverseColor.
			InitTextBox();
			theTextBox.ScrollBars = RichTextBoxScrollBars.None;

			ForeColor = Color.Blue;

        }
        public TitleTextBox( TitleTextBox style)
        {
			InitTextBox();
			// Copies the text, size and style of the given title. The font size comes from the
			// style's UnScaledFontSize.
			InitTextBoxFromTextBox(style, 22, new Size(style.Width,style.Height));
        }
        public TitleTextBox(TitleTextBox styletb, int fontSize, Size size)
        {
			InitTextBox();
			InitTextBoxFromTextBox(styletb, fontSize, size);
			// The style's font at the requested size; lines and image are rebuilt for it.
			this.UnScaledFontSize = fontSize;
			this.SetFont(fontSize * this.CurrentScaledValue);
			this.UpdateTextLines();
			this.ReCreateTextboxImage();
        }
		private void InitTextBoxFromTextBox( TitleTextBox styletb, int fontSize, Size size )
		{

			// The given size becomes both the pixel size and the unscaled size, which treats it as
			// the size at scale 1.
			this.Text = styletb.Text;
			this.Width = size.Width;
			this.UnScaledWidth = size.Width;
			this.UnScaledHeight = size.Height;
			this.Height = size.Height;
			this.SetStyle(styletb);
		}
		public void SetStyle(TitleTextBox newStyleTb)
		{
			this.SetStyle(newStyleTb, newStyleTb.Alignment);
		}

		public void SetStyle(TitleTextBox newStyleTb, HorizontalAlignment alignment)
		{
			// Copies effect settings but not text or geometry. The font is rebuilt at
			// UnScaledFontSize times this object's CurrentScaledValue, so a style made at another
			// scale keeps its unscaled size. Alignment is set after the font so it applies to the
			// reformatted text. Scroll is set before ScrollDirection, whose setter also re-joins
			// lines for horizontal scrolling. Lines and the full image are rebuilt at the end.
			DropShadow = newStyleTb.DropShadow;
			this.ShadowDistance = newStyleTb.ShadowDistance;
			this.ShadowColour = newStyleTb.ShadowColour;
			this.ShadowSize = newStyleTb.ShadowSize;
			this.ShadowTransparency = newStyleTb.ShadowTransparency;
			this.ForeColor = newStyleTb.ForeColor;
			this.FillMode = newStyleTb.FillMode;
			this.FirstFillColour = newStyleTb.FirstFillColour;
			this.SecondFillColour = newStyleTb.SecondFillColour;
			this.ListBoxDisplayOffset = newStyleTb.ListBoxDisplayOffset;
			this.UnScaledFontSize = newStyleTb.UnScaledFontSize;
			if ( newStyleTb.FontMode == ZuFontMode.Custom )
				this.SetCustomFont(newStyleTb.CustomFontFamilyName, this.UnScaledFontSize * this.CurrentScaledValue,newStyleTb.FontStyle);
			else
				this.SetSystemFont(newStyleTb.SystemFontName,this.UnScaledFontSize*this.CurrentScaledValue,newStyleTb.FontStyle);

			this.Alignment = alignment;
			this.OutlineColour = newStyleTb.OutlineColour;
			this.Outline = newStyleTb.Outline;
			this.OutlineSize = newStyleTb.OutlineSize;
			this.OuterGlow = newStyleTb.OuterGlow;
			this.OuterGlowColour = newStyleTb.OuterGlowColour;
			this.Scroll = newStyleTb.Scroll;
			this.ScrollDirection = newStyleTb.ScrollDirection;
			this.ScrollSpeed = newStyleTb.ScrollSpeed;
			this.TypeOut = newStyleTb.TypeOut;
			this.TypeOutFramesPerLetter = newStyleTb.TypeOutFramesPerLetter;
			this.UpdateTextLines();
			this.ReCreateTextboxImage();
		
		}
		#endregion
		public ArrayList UpdateTextLines()
		{
			try
			{
				// Reading the property creates the RichTextBox when there is none. Any failure
				// while clearing or rebuilding is swallowed, and the TextLines getter then
				// rebuilds the list if it is null.
				string sText = TextBox.Text;			// this is a workaround to make the TextBox create itself
				if (this.mTextLines != null )this.mTextLines.Clear();
				RecreateTextLines();
			}
			catch {}			// an exception is thrown the first time we try to reference TextBox, so we need to take care of it
			return TextLines;
		}

		private void theTextBox_GotFocus(object sender, EventArgs e)
		{
			// Focus collapses any selection to the start of the text.
			theTextBox.Select(0,0);
		}
		public ZuGraphics.RectangleF Rect	{
			get 
			{
				// While scrolling horizontally the title is one line high, so the height is the
				// font's line height rather than Height. If _font is null, the catch returns an
				// empty rectangle.
				try
				{	if (this.Scroll && (this.ScrollDirection == Direction.Left || this.ScrollDirection == Direction.Right))
						return new Rectangle(Left,Top,Width,this._font.Height);
					else
						return new Rectangle(Left,Top,Width,Height);
				}
				catch
				{
					return new Rectangle();
				}
			}
			set 
			{
				try
				{
					// Unscaled values are the pixel values divided by the current scale. Example:
					// at scale 2, a width of 300 is stored as 150, and SetScale(1) later gives a
					// width of 150.
					UnScaledHeight = (int)(value.Height / this.CurrentScaledValue);
					UnScaledWidth = (int)(value.Width/this.CurrentScaledValue);
					UnScaledTop = (int)(value.Top/this.CurrentScaledValue);
					UnScaledLeft = (int)(value.Left/this.CurrentScaledValue);
					RightMargin = Width;
					Left = (int)value.Left;
					Top = (int)value.Top;
					Width = (int)value.Width;
					Height = (int)value.Height;
				}
				catch {}
			}
		}


		public Image TextBoxBitmap		{
			get 
			{
				// The image is rebuilt when none exists, or when curTick differs from LastTick and
				// the title either types out or stopped early on its last full render. Otherwise
				// the cached bitmap is returned unchanged.
				if (mTextBoxImg == null || (curTick != LastTick && ( TypeOut == true || FullImageNotDrawn == true)))
					this.ReCreateTextboxImage(curTick);
				return mTextBoxImg;
			}
		}



		/// <summary>
		/// Scales the Title up or down depending on the scale.  Call this before calling TextBoxImg, and it will scale accordingly.  Call this after every scale change to the powerpoint.
		/// </summary>
		/// <param name="scaler"></param>
		public void SetScale(float scaler)
		{
			// oldWidth is taken before the scale changes, so the lines and image are rebuilt only
			// when the pixel width actually changes.
			int oldWidth = Width;
			CurrentScaledValue = scaler;
			if (this.theTextBox == null) 
				this.InitTextBox();

			Width = (int)Math.Floor(UnScaledWidth * CurrentScaledValue);

			Height = (int)Math.Floor(UnScaledHeight*CurrentScaledValue);
			Top = (int)Math.Floor(UnScaledTop * CurrentScaledValue);
			Left = (int)Math.Floor(UnScaledLeft * CurrentScaledValue);
			// The font size is floored to whole points and raised to 2 if it reaches 0. Example:
			// unscaled size 3 at scale 0.2 gives 0.6, which floors to 0 and becomes 2. The font is
			// replaced only when the size differs.
			float aInt = (int)Math.Floor(UnScaledFontSize * CurrentScaledValue);
			if (aInt == 0) aInt = 2;
			if (this._font != null && this._font.Size != aInt)
				this.SetFont(aInt,this._font.Style);
			RightMargin = Width;
			if (oldWidth != Width)
			{
				UpdateTextLines();
				ReCreateTextboxImage(curTick);
			}
		}


		/// <summary>
		/// -1 requests a full render with no type-out truncation.
		/// </summary>
		public void ReCreateTextboxImage()
		{
			ReCreateTextboxImage(-1);
		}

		Boolean drawing = false;
		public void ReCreateTextboxImage( int curTick )
		{
			// Guards against re-entry: a call made while a render is in progress returns at once
			// and leaves the current image as it is.
			if (drawing == true) return;
			drawing = true;
			try
			{

			Boolean UseQuality = true;				// for now
			// A tick of -1 means a full render. Only full renders stop at the bottom of the box
			// and set FullImageNotDrawn.
			Boolean FullImage = (curTick == -1);

			if (mTextBoxImg != null) mTextBoxImg.Dispose();
			StringAlignment theAlign;
			switch (this.Alignment)
			{
				case (HorizontalAlignment.Left):
					theAlign = StringAlignment.Near;
					break;
				case (HorizontalAlignment.Right):
					theAlign = StringAlignment.Far;
					break;
				case (HorizontalAlignment.Center):
					theAlign = StringAlignment.Center;
					break;
				default:
					theAlign = StringAlignment.Center;
					break;
			}


			StringFormat format = (StringFormat)StringFormat.GenericTypographic.Clone();
			format.Trimming = StringTrimming.None;
			format.FormatFlags = StringFormatFlags.NoWrap;
			format.Alignment = theAlign;
			// Horizontal scrolling draws one line, so the bitmap is as wide as the measured first
			// line and one font line high, plus the shadow margins. Otherwise the bitmap is Width
			// plus the margins wide, and one font line per entry plus the margins high. Example: 3
			// lines at font height 20 with ShadowSize 4 and ShadowDistance 7 give a height of 60 +
			// 11 = 71.
			if (this.Scroll && (this.ScrollDirection == Direction.Left || this.ScrollDirection == Direction.Right) && this.TextLines.Count >0 )
			{
				Bitmap temp = new Bitmap(Width, Height);
				Graphics tempg = Graphics.FromImage(temp);
				SizeF sizes = tempg.MeasureString(((string)TextLines[0]).Trim(),Font);

				tempg.Dispose();
				temp.Dispose();
				this.mTextBoxImg = new Bitmap((int)sizes.Width,Font.Height + ShadowSize + ShadowDistance);
			}
			else
				mTextBoxImg = new Bitmap(Width + ShadowSize + ShadowDistance, TextLines.Count * Font.Height + ShadowSize + ShadowDistance);
	

			Graphics g = Graphics.FromImage(mTextBoxImg);

			Rectangle drect = new Rectangle();
			drect = (Rectangle)this.Rect;

			int shadDis = (int)(CurrentScaledValue*this.ShadowDistance);
			int shadSize = (int)(CurrentScaledValue*this.ShadowSize);
			// Alpha rises as the scaled shadow shrinks below ShadowSize, is capped at 255, and is
			// replaced by 20 when it is zero or less. Example: ShadowTransparency 40 and
			// ShadowSize 4. At scale 0.5 the size is 2 and alpha is 40 + 40*2 = 120. At scale 1
			// alpha is 40. At scale 2 it is 40 - 160, which gives 20.
			int shadTrans = this.ShadowTransparency + (this.ShadowTransparency * (ShadowSize-shadSize));
			if (shadTrans > 255 ) shadTrans = 255;
			if (shadTrans <= 0) shadTrans = 20;
			Brush shad = new SolidBrush(Color.FromArgb(shadTrans,ShadowColour));
			Brush outl = new SolidBrush(Color.FromArgb(shadTrans,this.OutlineColour));

			if (UseQuality == true)
			{
				g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;
				g.InterpolationMode =	System.Drawing.Drawing2D.InterpolationMode.Bicubic;
				g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
			}

			for (int i = 0; i < TextLines.Count; i++)
			{
				// Full renders stop at the first line whose top lies below Height and flag the
				// image as incomplete. Tick renders draw every line.
				float y = Font.Height * i;
				if ( y > this.Height)
				{
					if (FullImage)
					{
						this.FullImageNotDrawn = true;
						break;
					}
				}

				this.FullImageNotDrawn = false;
				string text = TextLines[i].ToString();
				if ( this.TypeOut == true && curTick != -1)
				{
					int curIndex = 0;
					for (int s = 0; s < i; s++)
						curIndex += ((string)TextLines[s]).Length * TypeOutFramesPerLetter;
					if ( curIndex < curTick )
					{
						int index = (curTick - curIndex) / TypeOutFramesPerLetter;
						if ( index < text.Length)
							text = text.Substring(0,index);
					}
					else if ( curTick != -1 )					
						text = "";
				}

				RectangleF drect2;
				// Horizontal scrolling aligns within the bitmap's own width. Otherwise the text is
				// shifted right by half the shadow size and aligned within the box width.
				if ( Scroll && (ScrollDirection == Direction.Left || ScrollDirection == Direction.Right) )
					drect2 = new RectangleF(0,y,mTextBoxImg.Width,0);
				else
					drect2 = new RectangleF(ShadowSize/2,y,drect.Width,0);
				if (UseQuality == true)
				{
					// The layers are drawn back to front: shadow, glow, outline, 3D extrusion,
					// then the fill on top.
					if (DropShadow == true)
					{
						DrawShadOutLine(drect2, g, shadSize, shadDis, 2, shad, format, text);																		// DropShadow
					}

					if (OuterGlow == true)
					{
						// The glow brush is almost transparent. DrawShadOutLine stamps the text
						// many times in a grid, and the overlapping stamps build up into a soft
						// halo that is densest near the letters.
						Brush glow = new SolidBrush(Color.FromArgb(5,this.OuterGlowColour));
						int outerGlowSize = (int)(CurrentScaledValue*OuterGlowSize);
						if ( outerGlowSize < 2 ) outerGlowSize = 2;
						DrawShadOutLine(drect2, g, outerGlowSize, 0, 2, glow, format, text);															// GlowOutLine
						glow.Dispose();
					}

					if ( Outline == true)
					{
						int outlineSize = (int)(CurrentScaledValue * OutlineSize);
						if (outlineSize < 2 ) outlineSize = 2;
						// This overload steps by 1, giving a denser grid than the shadow and glow,
						// which step by 2.
						DrawShadOutLine(drect2, g, outlineSize, 0, outl, format, text);			// OutLine
					}

					if ( Effect3D == true)
					{
						Draw3DEffect(drect2, g, 10, shad, format, text);	
					}
				}



				Brush brush = null;
				if (FillMode == ColorFillMode.LinearGradient)
				{
					// The gradient runs from y 0 to one font height. LinearGradientBrush tiles by
					// default, and lines are placed at multiples of the font height, so each line
					// repeats the same top-to-bottom gradient.
					brush = new LinearGradientBrush(new Point(0,0), new Point(0, Font.Height), FirstFillColour, SecondFillColour);
				}
				else
				{
					brush = new SolidBrush(ForeColor);

				}
				g.DrawString(text, Font, brush, drect2, format);	
				brush.Dispose();
			}
			
			format.Dispose();

			shad.Dispose();
			outl.Dispose();
			g.Dispose();
			}
			finally
			{
				drawing = false;
			}
		}

		private void DrawShadOutLine( RectangleF drect, Graphics g,
			int shadSize, int shadDistance, Brush br, StringFormat format, string OutStr)
		{
			DrawShadOutLine(drect,g,shadSize,shadDistance,1,br,format,OutStr);
		}
		private void DrawShadOutLine(RectangleF drect, Graphics g, 
			int shadSize, int shadDistance, int spacer, Brush br, StringFormat format, string OutStr)
		{
				RectangleF newRect = drect;
				// The text is stamped on a square grid of offsets from -shadSize/2 to about
				// +shadSize/2 on each axis, moved by shadDistance. Example: shadSize 4 with spacer
				// 2 gives offsets -2, 0 and 2, so 9 draws. shadSize 4 with spacer 1 gives 25
				// draws.
				for (int index = 0; index <= shadSize; index+=spacer)
				{
					newRect.X = (drect.X  + (int)(index) - shadSize/2 + shadDistance);
					for (int index2 = 0; index2 <= shadSize; index2+=spacer)
					{
					newRect.Y = (drect.Y +(int)(index2) -shadSize /2 + shadDistance);
					g.DrawString(OutStr, Font, br, newRect, format);
					}
				}
		}
		private void Draw3DEffect(RectangleF drect, Graphics g, 
			int effectSize, Brush br ,StringFormat format, string OutStr)
		{

			RectangleF newRect = drect;
			// Each step moves the text one pixel up and left, and the inner loop adds six vertical
			// offsets from -1 to +4. With effectSize 10 that is 66 draws using _font directly.
			for (int index = 0; index <= effectSize; index++)
			{
				newRect.X = (drect.X - index);

				for (int index2 = 0; index2 <= 5; index2++)
				{
					newRect.Y = (drect.Y +(index2-1) - index);
					g.DrawString(OutStr, _font, br, newRect, format);
				}
			}
		}

        /// <summary>
        /// Iterates through each line and recreates the image.
        /// </summary>
		public void UpdateAfterStyleChanges()
		{
			// Lines are rebuilt before the image because the image size and content come from
			// TextLines.
			UpdateTextLines();
			ReCreateTextboxImage(-1);
		}

		#region IComparable Implementation
        /// <summary>
        /// Implementation of Icomparable.  This assists with sorting.  This uses the title name available as the comparator, and
        /// assumes a is titletextbox.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
		public int CompareTo(Object obj)
		{
			// Sorting is by Text with the culture-sensitive string comparison. Any argument that
			// is not a TitleTextBox, null included, throws ArgumentException.
			if (obj is TitleTextBox)
			{
				TitleTextBox tb = (TitleTextBox)obj;
				return Text.CompareTo(tb.Text);
			}
			else
			{
				throw new ArgumentException("Object is not a title");
			}
		}

		#endregion

		public void Dispose()
		{
			// The Disposed handler is attached before Dispose so that it runs inside Dispose,
			// while theTextBox still refers to the control it compares against.
			if (this.theTextBox != null && this.theTextBox.IsDisposed == false)
			{
				this.theTextBox.Disposed += new EventHandler(theTextBox_Disposed);
				this.theTextBox.Dispose();
			}
			this.theTextBox = null;
		}
 		/// <summary>
 		/// Uses reflection on private static fields of SystemEvents to reach the handler list for
 		/// user-preference changes. Under the same lock that SystemEvents uses, it removes every
 		/// entry whose delegate target is this textbox. The list is walked backwards so that
 		/// RemoveAt does not shift entries not yet checked. This depends on those private field
 		/// names and throws if they are absent.
 		/// </summary>
 		private void theTextBox_Disposed(object sender, EventArgs e)
 		{
 			// works around a cross-thread memory leak from the textbox class
 			object objectHandlers = typeof(Microsoft.Win32.SystemEvents).GetField("_handlers", 
 				System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static ).GetValue(null);
 			object key = typeof(Microsoft.Win32.SystemEvents).GetField("OnUserPreferenceChangedEvent", 
 				System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static ).GetValue(null);
 			object lockObject = typeof(Microsoft.Win32.SystemEvents).GetField("eventLockObject", 
 				System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static ).GetValue(null);
 			
 			//lock it
 			System.Threading.Monitor.Enter(lockObject);
 			try
 			{
 				//select the handler list
 				//objectHandlers is actually of type System.Collection.Specialized.ListDictionary
 				IList theHandlerList = (IList)((System.Collections.IDictionary)objectHandlers)[key];
 				//check all values of the handlerlist
 				for(int val=theHandlerList.Count -1; val>=0; val--)
 				{
 					// compare the delegate object we stored with the current object we need to remove
 					Delegate temp = (Delegate)theHandlerList[val].GetType().GetField("_delegate", 
 						System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance ).GetValue(theHandlerList[val]);
 					if (temp.Target == theTextBox)
 					{
 						// if so, we can remove it while being sure we only remove the handler that is running on the same thread
 						theHandlerList.RemoveAt(val);	// remove invocation
 					}
 				}
 			}
 			finally
 			{
 				// remove the lock again
 				System.Threading.Monitor.Exit(lockObject);
 			}
 			this.theTextBox.Disposed -= new EventHandler(theTextBox_Disposed);
 			theTextBox = null;
 		}
		
		private Color GetInverseColor(Color col)
		{
			// The colour is reduced to weighted luminance, snapped to black below 128 and to white
			// otherwise, then inverted. Example: blue (0,0,255) gives about 28, which snaps to
			// black, so the result is white.
			int OldGray = (int)(col.R * .3 + col.G * .59 + col.B * .11);
			if (OldGray < 128) OldGray = 0;
			if (OldGray >= 128 ) OldGray = 255;
			Color newColor = Color.FromArgb(OldGray,OldGray,OldGray);
			byte R = (byte)~newColor.R;
			byte G = (byte)~newColor.G;
			byte B = (byte)~newColor.B;
			return Color.FromArgb(R, G, B );

		}


		/// <summary>
		/// Returns the required number of frames to display this titletextbox.  Depends on the scroll and type out settings.
		/// Requires properties to be set already
		/// 0 means its not time based
		/// </summary>
		public int GetRequiredLength()
		{
			// Returns the number of ticks the title needs. 0 means it does not depend on time.
			if ( this.Scroll == false && this.TypeOut == false ) return 0;
			if (Scroll == true)
			{
				if (ScrollDirection == Direction.Up || ScrollDirection == Direction.Down)
				{
					UpdateTextLines();
					// Vertical scrolling moves the text one line beyond its height at the scaled
					// speed. Example: 3 lines, font height 20, speed 2, scale 1 gives 80 / 2 = 40
					// ticks.
					int lengthy = (TextLines.Count+1) * this.Font.Height;
					float scrollSpeed = ScrollSpeed * CurrentScaledValue;
					int ticks = (int)(lengthy/scrollSpeed);
					return ticks;
				}
				else
				{
					// Reads the width of the cached bitmap, so an image must already exist. The
					// step is twice the rounded-up scaled speed. Example: width 400, speed 2,
					// scale 1 gives 400 / 4 = 100 ticks.
					int lengthy = mTextBoxImg.Width;
					int scrollSpeed = (int)(2*Math.Ceiling(ScrollSpeed* CurrentScaledValue));
					int ticks = lengthy / scrollSpeed;

					return ticks;
				}
			}
			else if (TypeOut == true)
			{
				// Example: 12 characters at 2 frames per letter need 24 ticks.
				return this.Text.Length * TypeOutFramesPerLetter;
			}
			return 0;
		}
		/// <summary>
		/// FontMode is stored in serialized styles, so these numeric values are what saved presets
		/// contain.
		/// </summary>
		public enum ZuFontMode { Custom = 0, System = 1 }
	}


}
