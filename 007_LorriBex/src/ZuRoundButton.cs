/*
 * A WinForms user control draws a shaped button from cached bitmaps instead of drawing its shape
 * on every paint. DoSetupImages2 runs when the control becomes visible. It builds a
 * rounded-rectangle, ellipse, arrow or subclass-supplied path, passes it with the appearance
 * settings to an IxbeRix.ZuImagePathEffects instance, and keeps clones of the normal, disabled,
 * depressed-overlay and selected images it renders. OnPaint chooses among those images and the
 * icons by selected state, enabled state and the private mouse state, then adds text and an
 * optional expand arrow. Mouse handlers hit-test against the effects' HitPath, toggle Selected
 * when SelfControlSelected is on, and in multi mode open a hover box. Outside design mode the
 * images are built once, so later setter calls only repaint the existing bitmaps.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Drawing.Design;

namespace LorriBex
{
    /// <summary>
    /// Designer metadata: the toolbox shows the standard Button bitmap for this control, and the
    /// property grid opens on Width.
    /// </summary>
    [DefaultProperty("Width"),
    ToolboxBitmap(typeof(System.Windows.Forms.Button)), DefaultEvent("OnClick")]
    public class ZuRoundButton : UserControl
    {
        /// <summary>
        /// Raised by ShowHoverBox after the hover box has been positioned, shown and focused.
        /// </summary>
        [Category("Actions"), Description("Multimode")]
        public event EventHandler HoverboxShown;

        /// <summary>
        /// Raised by the Selected setter, and only when the assigned value differs from the current
        /// one.
        /// </summary>
        [Category("Actions"), Description("SelectedChanged")]
        public event EventHandler SelectedChanged;

        /// <summary>
        /// Raised on every assignment to Value, even when the same object is assigned again.
        /// </summary>
        [Category("Actions"), Description("ValueChanged")]
        public event EventHandler ValuedChanged;

        #region fields


        /// <summary>
        /// Passed to GetArrowPath; Right leaves the arrow as built, and the other values rotate it
        /// by -90, 90 or 180 degrees.
        /// </summary>
        public enum ArrowDirection
        {
            Up, Down, Left, Right
        }

        /// <summary>
        /// Presets are turned into fill and inner-glow colours by GetPresetColourInfo. Custom makes
        /// DoSetupImages2 use CustomFillColor and CustomInnerGlowColor for the normal image.
        /// </summary>
        public enum ButtonColor
        {
            Red, Green, DarkGreen, Yellow, Blue, LightBlue, Outline, Custom
        }
        /// <summary>
        /// Custom makes DoSetupImages2 use the path a subclass puts in CustomPath instead of
        /// building one.
        /// </summary>
        public enum ButtonShapes
        {
            RoundedRectangle, Ellipse, Arrow, Custom
        }

        /// <summary>
        /// Read by ShowHoverBox; both values anchor the hover box 22 pixels left of the button's
        /// right edge.
        /// </summary>
        public enum enHoverBoxLocation
        { BelowRight, AboveRight }


        /// <summary>
        /// Kept in curMouseState. OnPaint draws the pressed look for Down and the plain look for
        /// None.
        /// </summary>
        private enum MouseState
        {
            None, Hover, Down
        }

        /// <summary>
        /// Added to the centred icon position in OnPaint. Icons are drawn at paint time, so Refresh
        /// is enough to show a change.
        /// </summary>
        private Point iconOffset = new Point(0, 0);
        [Category("Appearance"),
         Description("Set Icon Offset"),
         DefaultValue(0)
        ]
        public Point IconOffset
        {
            // Refresh repaints at once, and the new offset takes effect on that paint.
            get { return iconOffset; }
            set
            {
                iconOffset = value;
                this.Refresh();
            }
        }


        /// <summary>
        /// Added on top of IconOffset only while pressed or selected, and only when a
        /// SelectedIconImage is set.
        /// </summary>
        private Point selectedIconOffset = new Point(0, 0);
        [Category("Appearance"),
         Description("Set Selected Icon Offset"),
         DefaultValue(0)
        ]
        public Point SelectedIconOffset
        {
            get { return selectedIconOffset; }
            set
            {
                selectedIconOffset = value;
                this.Refresh();
            }
        }

        /// <summary>
        /// Measured from the icon's computed position, not from the control's origin.
        /// </summary>
        private Point selectedOverlayIconOffset = new Point(0, 0);
        [Category("Appearance"),
         Description("Set Selected Overlay Icon Offset"),
         DefaultValue(0)
        ]
        public Point SelectedOverlayIconOffset
        {
            get { return selectedOverlayIconOffset; }
            set
            {
                selectedOverlayIconOffset = value;
                this.Refresh();
            }
        }

        private NoFlickerPanel plPopOutPanel;
        public NoFlickerPanel PopOutPanel
        { get { return plPopOutPanel; } }

        /// <summary>
        /// Used by DoSetupImages2 to choose the normal fill. Refresh alone repaints the images
        /// already cached, so a new colour shows only once the images are rebuilt.
        /// </summary>
        protected ButtonColor btnColour;
        [Category("Appearance"),
         Description("Colour of the button"),
        ]
        public ButtonColor ButtonColour
        {
            get { return btnColour; }
            set
            {
                btnColour = value;
                this.Refresh();
            }
        }

        /// <summary>
        /// The text is drawn with its top-left at this point, moved one pixel right and down while
        /// pressed or selected.
        /// </summary>
        protected Point textLocation = new Point(15, 15);
        [Category("Appearance"),
         Description("Text position")
        ]
        public Point ButtonTextLocation
        {
            get { return textLocation; }
            set
            {
                textLocation = value;
                this.Refresh();
            }
        }

        /// <summary>
        /// Stored in the control's inherited Text property.
        /// </summary>
        [Category("Appearance"),
         Description("Text on the button")
        ]
        public string ButtonText
        {
            get { return base.Text; }
            set
            {
                base.Text = value;
                this.Refresh();
            }
        }

        /// <summary>
        /// Overridden only so that a font change repaints the text at once.
        /// </summary>
        [Category("Appearance"),
         Description("Font of the button text")
        ]
        public override Font Font
        {
            get
            {
                return base.Font;
            }
            set
            {
                base.Font = value;
                this.Refresh();
            }
        }

        /// <summary>
        /// Passed to AddArc as the width and height of each corner's bounding box, so the default
        /// of 35 gives corners with a radius of 17.5 pixels.
        /// </summary>
        private int cornerRad = 35;
        [Category("Appearance"),
         Description("Rounded Corner Radius")
        ]
        public int CornerRadius
        {
            get { return cornerRad; }
            set
            {
                cornerRad = value;
                this.Refresh();
            }
        }

        /// <summary>
        /// Added to the path width in DoSetupImages2 together with RightTrim, and also handed to
        /// the path effects.
        /// </summary>
        private int leftTrim = 0;
        [Category("Appearance"),
         Description("Left Trim")
        ]
        public int LeftTrim
        {
            get { return leftTrim; }
            set
            {
                leftTrim = value;
                this.Refresh();
            }
        }

        /// <summary>
        /// Added to the path width in DoSetupImages2 together with LeftTrim.
        /// </summary>
        private int rightTrim = 0;
        [Category("Appearance"),
         Description("Right Trim")
        ]
        public int RightTrim
        {
            get { return rightTrim; }
            set
            {
                rightTrim = value;
                this.Refresh();
            }
        }


        /// <summary>
        /// When this differs from ButtonColour, DoSetupImages2 renders a separate selected image.
        /// With the default Red on a Red button, none is rendered and a selected button shows the
        /// normal image. Custom here goes through the preset switch's default, so it gives the
        /// Color.Blue fill unless ApplyCustomSelectedStyles changes it.
        /// </summary>
        private ButtonColor btnSelectedColour = ButtonColor.Red;
        [Category("Appearance"),
         Description("Colour of the button when selected"),
        ]
        public ButtonColor ButtonSelectedColour
        {
            get { return btnSelectedColour; }
            set
            {
                btnSelectedColour = value;
                this.Refresh();
            }
        }

        /// <summary>
        /// The setter does not repaint. The disabled copy comes from Utils.ConvertToGreyScale and
        /// is computed only when a non-null image is assigned.
        /// </summary>
        private Image mIconImage;
        [Category("Appearance"),
         Description("Set Icon Image"),
        ]
        public Image IconImage
        {
            get { return mIconImage; }
            set {
                mIconImage = value;

                if (value != null)
                {
                    mDisabledIcon = Utils.ConvertToGreyScale(value);
                }
            }
        }
        
        /// <summary>
        /// Drawn instead of IconImage while selected and enabled; its converted copy is used while
        /// selected and disabled.
        /// </summary>
        private Image mSelectedIconImage;
        [Category("Appearance"),
          Description("Set Selected Icon Image"),
        ]
        public Image SelectedIconImage
        {
            get { return mSelectedIconImage; }
            set
            {
                mSelectedIconImage = value;

                if (value != null)
                {
                    mDisabledSelectedIcon = Utils.ConvertToGreyScale(value);
                }
            }
        }

        /// <summary>
        /// Drawn over the icon while pressed or selected, at the icon position plus
        /// SelectedOverlayIconOffset.
        /// </summary>
        private Image mSelectedOverlayIconImage;
        [Category("Appearance"),
         Description("Set Selected Overlay Icon Image"),
        ]
        public Image SelectedOverlayIconImage
        {
            get { return mSelectedOverlayIconImage; }
            set
            {
                mSelectedOverlayIconImage = value;

                if (value != null)
                {
                    mDisabledSelectedOverlayIcon = Utils.ConvertToGreyScale(value);
                }
            }
        }

        /// <summary>
        /// ShowHoverBox converts coordinates through both this button's Parent and the hover box's
        /// Parent, so both must be parented before it runs.
        /// </summary>
        private ZuHoverBox mHoverBox;
        [Category("Behaviour"),
         Description("Set hover box"),
        ]
        public ZuHoverBox HoverBox
        {
            get { return mHoverBox; }
            set { mHoverBox = value; }
        }

        /// <summary>
        /// Virtual so subclasses can redirect the storage. DoSetupImages2 disposes the current
        /// value before replacing it, so whatever image this holds is treated as owned by the
        /// button.
        /// </summary>
        private Image _mDefaultImage;
        protected virtual Image mDefaultImage
        {
            get { return _mDefaultImage; }
            set { _mDefaultImage = value; }
        }

        /// <summary>
        /// Drawn over the base image while pressed or selected and enabled. It is either the
        /// effects' InnerBevelImage or a clone rendered with an Up bevel.
        /// </summary>
        private Image _mDepressedImageOverlay;

        protected virtual Image mDepressedImageOverlay
        {
            get { return _mDepressedImageOverlay; }
            set { _mDepressedImageOverlay = value; }
        }

        /// <summary>
        /// Set only when the selected colour differs from the normal colour; otherwise OnPaint
        /// falls back to mDefaultImage.
        /// </summary>
        private Image _mSelectedDefaultImage;
        protected virtual Image mSelectedDefaultImage
        {
            get { return _mSelectedDefaultImage; }
            set { _mSelectedDefaultImage = value; }
        }

        /// <summary>
        /// Converted copy of mDefaultImage, made right after each rebuild of the default image.
        /// </summary>
        private Image _mDisabledImg;
        protected virtual Image mDisabledImg
        {
            get { return _mDisabledImg; }
            set { _mDisabledImg = value; }
        }

        /// <summary>
        /// OnPaint uses this for a selected, disabled button and falls back to mDisabledImg while
        /// it is null.
        /// </summary>
        private Image _mDisabledSelectedImg;
        protected virtual Image mDisabledSelectedImg
        {
            get { return _mDisabledSelectedImg; }
            set { _mDisabledSelectedImg = value; }
        }

        /// <summary>
        /// Used only when the button is unselected and enabled, the cursor is inside the client
        /// rectangle and no mouse button is down. The enter and leave handlers repaint only when
        /// this is set.
        /// </summary>
        private Image mRollOverImage;
        [Category("ZuImageButton"),
         Description("Set Rollover Image"),
        ]
        public Image RollOverImage
        {
            get
            { return mRollOverImage; }
            set
            { mRollOverImage = value; }
        }

        /// <summary>
        /// Used as the selected state by OnPaint and flipped by the mouse handlers when
        /// SelfControlSelected is on.
        /// </summary>
        private bool bSelected = false;
        [Category("Behavior"),
         Description("Selected state of the button")
        ]
        public bool Selected
        {
            get { return bSelected; }
            set
            {
                // The guard keeps repeated assignments of the same value from raising
                // SelectedChanged or repainting.
                if (bSelected != value)
                {
                    bSelected = value;

                    if (SelectedChanged != null)
                        SelectedChanged(this, new EventArgs());

                    // The hover box background is refreshed only on the change to selected, not on
                    // the change to unselected.
                    if (mHoverBox != null)
                        if (bSelected == true)
                            mHoverBox.UpdateBackgroundImage();

                    // Invalidate queues a repaint rather than painting at once, so several state
                    // changes are drawn in one paint.
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// When true, presses toggle selection. A press on an unselected button records
        /// selectedBefore as false and selects it, and the release leaves it selected. The next
        /// press records true, and that release deselects it.
        /// </summary>
        private bool bSelfControlSelected;
        [Category("Behavior"),
         Description("Selected state of the button")
        ]
        public bool SelfControlSelected
        {
            get { return bSelfControlSelected; }
            set { bSelfControlSelected = value; }
        }


        /// <summary>
        /// This and the effect settings below are copied into the path effects by DoSetupImages2.
        /// Their setters repaint but do not rebuild the cached images.
        /// </summary>
        private bool bShowInnerGlow = true;
        [Category("Appearance"),
         Description("Show the inner glow"),
         DefaultValue(true)
        ]
        public bool InnerGlow
        {
            get { return bShowInnerGlow; }
            set { bShowInnerGlow = value; this.Refresh(); }
        }


        private bool bShowOuterBevel = true;
        [Category("Appearance"),
         Description("Show the outer bevel"),
         DefaultValue(true)
        ]
        public bool OuterBevel
        {
            get { return bShowOuterBevel; }
            set { bShowOuterBevel = value; this.Refresh(); }
        }

        /// <summary>
        /// The setter stores the flag and calls Refresh; nothing else in the class reads it.
        /// </summary>
        private bool refreshbt;
         [Category("Appearance"),
          Description("refresh"),
         DefaultValue(true)
        ]
        public bool RefreshButton
        {
             get { return refreshbt; }
             set { refreshbt = value; this.Refresh(); }
        }


        /// <summary>
        /// Up uses the effects' inner bevel as the pressed overlay. Any other direction makes
        /// DoSetupImages2 render the shape again with an Up bevel and use that render as the
        /// overlay.
        /// </summary>
        private IxbeRix.ZuImagePathEffects.BevelDirection outerBevelDirection = IxbeRix.ZuImagePathEffects.BevelDirection.Up;
        [Category("Appearance"),
         DefaultValue(true),
         Description("Outer bevel direction")
        ]
        public IxbeRix.ZuImagePathEffects.BevelDirection OuterBevelDirection
        {
            get { return outerBevelDirection; }
            set { outerBevelDirection = value; this.Refresh(); }
        }   

        private bool bShowDropShadow = false;
        [Category("Appearance"),
         Description("Show drop shadow"),
         DefaultValue(false)
        ]
        public bool DropShadow
        {
            get { return bShowDropShadow; }
            set { bShowDropShadow = value; this.Refresh(); }
        }

        /// <summary>
        /// Copied to the path effects, whose DropShadowOffset is taken off the computed path size.
        /// </summary>
        private int dropShadowDistance = 3;
        [Category("Appearance"),
         Description("Drop shadow distance"),
         DefaultValue(false)
        ]
        public int DropShadowDistance
        {
            get { return dropShadowDistance; }
            set { dropShadowDistance = value; this.Refresh(); }
        }

        private bool bShowStroke = false;
        [Category("Appearance"),
         Description("Show the stroke"),
        DefaultValue(false)
        ]
        public bool Stroke
        {
            get { return bShowStroke; }
            set { bShowStroke = value; this.Refresh(); }
        }

        private int strokeWidth = 3;
        [Category("Appearance"),
         DefaultValue(true)
        ]
        public int StrokeWidth
        {
            get { return strokeWidth; }
            set { strokeWidth = value; this.Refresh(); }
        }

        private Color strokeColor = Color.Black;
        [Category("Appearance"),
         DefaultValue(true)
        ]
        public Color StrokeColor
        {
            get { return strokeColor; }
            set { strokeColor = value; this.Refresh(); }
        }

        private bool bShowInnerBevelOnMouseDown = true;
        [Category("Appearance"),
         Description("Show the inner bevel"),
         DefaultValue(true)
        ]
        public bool InnerBevelOnMouseDown
        {
            get { return bShowInnerBevelOnMouseDown; }
            set { bShowInnerBevelOnMouseDown = value; this.Refresh(); }
        }

        private int innerBevelDepth = 2;
        [Category("Appearance"),
         DefaultValue(true)
        ]
        public int InnerBevelDepth
        {
            get { return innerBevelDepth; }
            set { innerBevelDepth = value; this.Refresh(); }
        }

        private int innerBevelWidth = 7;
        [Category("Appearance"),
         DefaultValue(true)
        ]
        public int InnerBevelWidth
        {
            get { return innerBevelWidth; }
            set { innerBevelWidth = value; this.Refresh(); }
        }

        private float innerBevelBlurrAmount = 2.0f;
        [Category("Appearance"),
         DefaultValue(true)
        ]
        public float InnerBevelBlurrAmount
        {
            get { return innerBevelBlurrAmount; }
            set { innerBevelBlurrAmount = value; this.Refresh(); }
        }


        private int innerGlowWidth = 5;
        [Category("Appearance"),
         DefaultValue(true)
        ]
        public int InnerGlowWidth
        {
            get { return innerGlowWidth; }
            set { innerGlowWidth = value; this.Refresh(); }
        }

        private int innerGlowBlurrSize = 11;
        [Category("Appearance"),
         DefaultValue(true)
        ]
        public int InnerGlowBlurrSize
        {
            get { return innerGlowBlurrSize; }
            set { innerGlowBlurrSize = value; this.Refresh(); }
        }

        private float innerGlowBlurrAmount = 3.2f;
        [Category("Appearance"),
         DefaultValue(true)
        ]
        public float InnerGlowBlurrAmount
        {
            get { return innerGlowBlurrAmount; }
            set { innerGlowBlurrAmount = value; this.Refresh(); }
        }

        /// <summary>
        /// Top-left position of the expand arrow, moved by (1,1) while pressed. The setter does not
        /// repaint.
        /// </summary>
        private Point multiModeArrowPos;
        [Category("Appearance")]
        public Point MultiModeArrowPos
        {
            get { return multiModeArrowPos; }
            set { multiModeArrowPos = value; }
        }

        /// <summary>
        /// Besides drawing the expand arrow, multi mode lets any mouse button run the press and
        /// selection logic, and it opens the hover box.
        /// </summary>
        private bool bMultiMode = false;
        [Category("Appearance"),
         Description("Multimode button"),
         DefaultValue(false)
        ]
        public bool MultiMode
        {
            get { return bMultiMode; }
            set { bMultiMode = value; this.Refresh(); }
        }

        /// <summary>
        /// Read only by DoSetupImages2, so a change after the first build does not reshape the
        /// cached images outside design mode.
        /// </summary>
        private ButtonShapes buttonShape = ButtonShapes.RoundedRectangle;
        [Category("Appearance"),
         Description("Button Shape"),
         DefaultValue(true)
        ]
        public ButtonShapes ButtonShape
        {
            get { return buttonShape; }
            set { buttonShape = value; this.Refresh(); }
        }

        /// <summary>
        /// Rotation in degrees around the centre of the size computed in DoSetupImages2. Zero skips
        /// the transform.
        /// </summary>
        private int rotateAngle = 0;
         [Category("Appearance"),
          Description("Rotatation Angle"),
         DefaultValue(true)
        ]
        public int Rotate
        {
            get { return rotateAngle; }
            set { rotateAngle = value; this.Refresh(); }
        }

        /// <summary>
        /// Used when ButtonShape is Custom. If it is null, DoSetupImages2 returns before any image
        /// is built.
        /// </summary>
        private System.Drawing.Drawing2D.GraphicsPath custompath;

        protected System.Drawing.Drawing2D.GraphicsPath CustomPath
        {
            get { return custompath; }
            set { custompath = value; }
        }

        /// <summary>
        /// Normal fill colour when ButtonColour is Custom. Subclasses set it, since it is
        /// protected.
        /// </summary>
        private Color _customFillColor = Color.Red;
        [Category("Appearance"),
         Description("Custom FillColor"),
         DefaultValue(true)
        ]
        protected Color CustomFillColor
        {
            get { return _customFillColor; }
            set { _customFillColor = value; }
        }

        /// <summary>
        /// Normal inner-glow colour when ButtonColour is Custom.
        /// </summary>
        private Color _customInnerGlowColor = Color.DarkRed;
        [Category("Appearance"),
         Description("Custom InnerGlowColor"),
         DefaultValue(true)
        ]
        protected Color CustomInnerGlowColor
        {
            get { return _customInnerGlowColor; }
            set { _customInnerGlowColor = value; }
        }


        /// <summary>
        /// Created by DoSetupImages2. Once it exists, later calls outside design mode return early,
        /// and the mouse-down handler ignores presses while it is null.
        /// </summary>
        private IxbeRix.ZuImagePathEffects _pathEffects;
        protected virtual IxbeRix.ZuImagePathEffects pathEffects
        {
            get { return _pathEffects; }
            set { _pathEffects = value; }
        }


        /// <summary>
        /// Payload for Value; the control only stores it.
        /// </summary>
        private object objvalue;
        /// <summary>
        /// Selected as it was at the last qualifying mouse down, read by the mouse-up handler to
        /// decide on deselection.
        /// </summary>
        private bool selectedBefore;

        private System.ComponentModel.IContainer components = null;


        #endregion

        #region public properties

        /// <summary>
        /// Before the effects exist, each read returns a new empty path, and IsVisible on an empty
        /// path finds no point.
        /// </summary>
        public GraphicsPath HitPath
        {
            get
            {
                if (pathEffects != null)
                    return pathEffects.HitPath;
                else
                    return new System.Drawing.Drawing2D.GraphicsPath();
            }

        }

        private bool showImageAtDesignTime;
        public bool ShowImagesAtDesignTime
        {
            get { return showImageAtDesignTime; }
            set { showImageAtDesignTime = value; }
        }

        /// <summary>
        /// Starts as BelowRight, the enum's first value.
        /// </summary>
        private enHoverBoxLocation hoverBoxLocation;
        public enHoverBoxLocation HoverBoxLocation
        {
            get { return hoverBoxLocation; }
            set { hoverBoxLocation = value; }
        }

        /// <summary>
        /// Converted icon copies set by the icon setters and used by OnPaint while the button is
        /// disabled.
        /// </summary>
        private Image mDisabledIcon = null;
        private Image mDisabledSelectedIcon = null;
        private Image mDisabledSelectedOverlayIcon = null;

        /// <summary>
        /// The setter raises ValuedChanged after storing, so handlers read the new value.
        /// </summary>
        public object Value
        {
            get { return objvalue; }
            set { objvalue = value; if (ValuedChanged != null) ValuedChanged(this, new EventArgs()); }
        }
        #endregion


        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
        }

        /// <summary>
        /// Refresh runs before base raises EnabledChanged, so this paint sees the mouse state from
        /// before ZuRoundButton_EnabledChanged resets it.
        /// </summary>
        protected override void OnEnabledChanged(EventArgs e)
        {
            this.Refresh();
            base.OnEnabledChanged(e);
        }


        /// <summary>
        /// InitializeComponent wires the mouse-down, mouse-up and visibility handlers, and Init
        /// then sets the size, styles and the remaining handlers.
        /// </summary>
        public ZuRoundButton()
        {
            InitializeComponent();
            Init();
        }

        /// <summary>
        /// The container is used before anything else, so a null container throws before the
        /// control is set up.
        /// </summary>
        public ZuRoundButton(IContainer container)
        {
            container.Add(this);

            InitializeComponent();
            Init();
        }

        /// <summary>
        /// Virtual setup hook. The default size is 65 wide and 57 high, and DoSetupImages2 derives
        /// the path size from these.
        /// </summary>
        protected virtual void Init()
        {
            Height = 57;
            Width = 65;

            // AllPaintingInWmPaint with UserPaint and double buffering makes OnPaint draw
            // everything into a buffer, which keeps the image swaps from flickering.
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.UserPaint, true);
            // ResizeRedraw repaints on resize, but the cached bitmaps keep the size they were
            // rendered at.
            SetStyle(ControlStyles.ResizeRedraw, true);
            this.DoubleBuffered = true;

            // Selectable lets the control take focus, which the Return-key handler needs because
            // it checks Focused.
            SetStyle(ControlStyles.Selectable, true);




            this.MouseEnter += new EventHandler(ZuImageButton_MouseEnter);
            this.MouseLeave += new EventHandler(ZuImageButton_MouseLeave);
            this.PreviewKeyDown += new PreviewKeyDownEventHandler(ZuImageButton_PreviewKeyDown);
            this.LostFocus += new EventHandler(ZuImageButton_LostFocus);
            this.GotFocus += new EventHandler(ZuImageButton_GotFocus);

            this.EnabledChanged += new EventHandler(ZuRoundButton_EnabledChanged);
        }

        /// <summary>
        /// Clears any pressed state, so a button disabled or enabled mid-press does not stay drawn
        /// as pressed.
        /// </summary>
        void ZuRoundButton_EnabledChanged(object sender, EventArgs e)
        {
            curMouseState = MouseState.None;
        }


        /// <summary>
        /// Set to Down only by a left press inside the hit path, and reset to None on release,
        /// mouse leave and enabled changes.
        /// </summary>
        private MouseState curMouseState = MouseState.None;

        /// <summary>
        /// Created lazily by SetupTimer on the first left press in multi mode.
        /// </summary>
        System.Windows.Forms.Timer mouseDnTimer;

        /// <summary>
        /// 200 ms long-press timer; its tick shows the hover box if the button is still held down.
        /// </summary>
        private void SetupTimer()
        {
            mouseDnTimer = new System.Windows.Forms.Timer();
            mouseDnTimer.Interval = 200;
            mouseDnTimer.Tick += new EventHandler(mouseDnTimer_Tick);
        }



        #region colour preset
        /// <summary>
        /// Fills the out colours from a preset. Custom and any unlisted value keep the starting
        /// values: a Color.Blue fill and an opaque inner glow.
        /// </summary>
        protected void GetPresetColourInfo(out Color FillColor, out Color InnerGlowColor, ButtonColor btnCol)
        {
            FillColor = Color.Blue;
            InnerGlowColor = Color.FromArgb(255, 0, 0, 100);

            switch (btnCol)
            {
                case ButtonColor.Red:
                    InnerGlowColor = Color.FromArgb(136, 2, 2);
                    FillColor = Color.Red;
                    break;
                case ButtonColor.Green:
                    InnerGlowColor = Color.FromArgb(0, 100, 0);
                    FillColor = Color.FromArgb(12, 255, 0);
                    break;
                case ButtonColor.DarkGreen:
                    InnerGlowColor = Color.FromArgb(0, 60, 0);
                    FillColor = Color.FromArgb(14, 176, 4);
                    break;
                case ButtonColor.Blue:
                    InnerGlowColor = Color.FromArgb(0, 0, 100);
                    FillColor = Color.FromArgb(0, 138, 255);
                    break;
                case ButtonColor.LightBlue:
                    InnerGlowColor = Color.FromArgb(115, 188, 251);
                    FillColor = Color.FromArgb(147, 202, 249);
                    break;
                case ButtonColor.Yellow:
                    InnerGlowColor = Color.FromArgb(100, 100, 0);
                    FillColor = Color.FromArgb(234, 255, 0);
                    break;
                case ButtonColor.Outline:
                    // Alpha 0 makes both the fill and the glow fully transparent, so only effects
                    // such as the bevel or stroke remain visible.
                    FillColor = Color.FromArgb(0, 0, 0, 0);
                    InnerGlowColor = Color.FromArgb(0, 0, 0, 0);
                    break;
                default:
                    break;
            }
        }
        #endregion

        private void MakeImages()
        {
        }

        /// <summary>
        /// Builds a seven-point right-pointing arrow scaled to W by H and offset by X and Y, then
        /// rotates it about the point (W/2, H/2) for the other directions. The caller owns the
        /// returned path.
        /// </summary>
        public static GraphicsPath GetArrowPath(float X, float Y, float W, float H, ArrowDirection direction)
        {
            int headtail = 0;
            // With X=Y=0 and W=H=100, headtail 0 gives (0,0), (52,34), (52,0), (100,50), (52,100),
            // (52,66) and (0,100), and CloseFigure joins the last point back to the first.
            PointF[] pts ={
                          new PointF(X + headtail * W, Y + 0.000f * H),
                          new PointF(X + Math.Abs(headtail - 0.520f) * W, Y + 0.340f * H),
                          new PointF(X + Math.Abs(headtail - 0.520f) * W, Y + 0.000f * H),

                          new PointF(X + (1 - headtail) * W, Y + 0.5f * H),

                          new PointF(X + Math.Abs(headtail - 0.520f) * W, Y + 1.000f * H),
                          new PointF(X + Math.Abs(headtail - 0.520f) * W, Y + 0.660f * H),
                          new PointF(X + headtail * W, Y + 1.000f * H),
                      };

            GraphicsPath p = new GraphicsPath();
            p.AddLines(pts);
            p.CloseFigure();

            // Right matches no case, so the identity matrix leaves the path unchanged.
            Matrix mx = new Matrix();
            switch (direction)
            {
                case ArrowDirection.Up: mx.RotateAt(-90, new PointF(W / 2, H / 2)); break;
                case ArrowDirection.Down: mx.RotateAt(90, new PointF(W / 2, H / 2)); break;
                case ArrowDirection.Left: mx.RotateAt(180, new PointF(W / 2, H / 2)); break;
                default:
                    break;
            }
            p.Transform(mx);
            mx.Dispose();

            return p;
        }


      

        /// <summary>
        /// Returns a new closed cardinal curve through six fixed points spanning x 0 to 39 and y 4
        /// to 40, with tension 0.7. The caller owns the path.
        /// </summary>
        public static GraphicsPath GetForwardBulgePath()
        {
            GraphicsPath p = new GraphicsPath();

            Point[] pts = {
                          new Point(9,4),
                          new Point(32,8),
                          new Point(39,27),
                          
                          new Point(20,40),
                          new Point(0,35),
                          new Point(6,22),
                      };
            p.AddClosedCurve(pts, 0.7f);
            return p;
        }


        /// <summary>
        /// Subclass hook called after the preset or custom colours have been set and before the
        /// shape is built, so overrides can change any effect setting.
        /// </summary>
        protected virtual void ApplyCustomStyles()
        { }

        /// <summary>
        /// Subclass hook called before the pressed overlay is rendered for a non-Up bevel and again
        /// before the selected image is rendered.
        /// </summary>
        protected virtual void ApplyCustomSelectedStyles()
        { }

        /// <summary>
        /// Builds the shape path, hands it with the current settings to a new path-effects object,
        /// and caches clones of the rendered images. It runs once at runtime; in design mode every
        /// call disposes the previous effects and rebuilds.
        /// </summary>
        public void DoSetupImages2()
        {
            // Outside design mode an existing effects object ends the call, so the images cached
            // first stay in use.
            if (pathEffects != null)
            {
                if (this.DesignMode)
                    pathEffects.Dispose();
                else
                    return;
            }

            pathEffects = new IxbeRix.ZuImagePathEffects();

            pathEffects.ShowOuterBevel = bShowOuterBevel;

            pathEffects.ShowStroke = bShowStroke;
            pathEffects.StrokeColour = strokeColor;
            pathEffects.StrokeWidth = strokeWidth;

            pathEffects.ShowInnerGlow = bShowInnerGlow;


            pathEffects.ShowDropShadow = DropShadow;
            pathEffects.DropShadowDistance = dropShadowDistance;

            pathEffects.InnerBevelWidth = innerBevelWidth;
            pathEffects.InnerBevelDepth = innerBevelDepth;
            pathEffects.InnerBevelBlurrAmount = innerBevelBlurrAmount;




            pathEffects.OuterBevelDirection = outerBevelDirection;


            pathEffects.InnerGlowWidth = innerGlowWidth;

            pathEffects.InnerGlowBlurrSize = innerGlowBlurrSize;
            pathEffects.InnerGlowBlurrAmount = innerGlowBlurrAmount;

            pathEffects.RightTrim = leftTrim;
            pathEffects.LeftTrim = rightTrim;


            // Presets go through GetPresetColourInfo; Custom takes the protected colour
            // properties.
            if (btnColour != ButtonColor.Custom)
            {
                Color FillColor, InnerGlowColor;
                GetPresetColourInfo(out FillColor, out InnerGlowColor, btnColour);

                pathEffects.FillGradientColor2 = FillColor;
                pathEffects.InnerGlowColor = InnerGlowColor;
            }
            else
            {
                pathEffects.FillGradientColor2 = CustomFillColor;
                pathEffects.InnerGlowColor = CustomInnerGlowColor;
            }


            ApplyCustomStyles();

            int Width;
            int Height;



            GraphicsPath path = new GraphicsPath();


            // Built-in shapes fit inside the control minus the effect margins. For example, a
            // 65-pixel-wide control with an OuterBevelOffset of 3 and zero stroke, shadow and
            // trims gives 65 - (6 + 0 + 0 + 1) = 58.
            if (buttonShape != ButtonShapes.Custom)
            {

                Width = this.Width - ((pathEffects.OuterBevelOffset * 2) + (pathEffects.StrokOffset * 2) + pathEffects.DropShadowOffset + 1) + leftTrim + rightTrim;
                Height = this.Height - ((pathEffects.OuterBevelOffset * 2) + (pathEffects.StrokOffset * 2) + pathEffects.DropShadowOffset + 1);

                // b holds the right edge (Width) and r the bottom edge (Height). The AddArc calls
                // below pass t and b as x values and l and r as y values, so the corners land at
                // the path's true edges.
                int l = 0;
                int r = (l + Height);
                int t = 0;
                int b = (t + Width);
                Rectangle rect = new Rectangle(l, t, Width, Height);


                switch (ButtonShape)
                {
                    case ButtonShapes.RoundedRectangle:

                        // Each arc starts where the previous one ends: top-left from 180 degrees,
                        // top-right from 270, bottom-right from 0 and bottom-left from 90. With a
                        // width of 58 and a radius of 35, the right-hand arcs start at x 23.
                        path.AddArc(t, l, cornerRad, cornerRad, 180, 90);
                        path.AddArc(b - cornerRad, l, cornerRad, cornerRad, 270, 90);

                        path.AddArc(b - cornerRad, r - cornerRad, cornerRad, cornerRad, 0, 90);
                        path.AddArc(t, r - cornerRad, cornerRad, cornerRad, 90, 90);
                        path.CloseFigure();

                        break;
                    case ButtonShapes.Ellipse:
                        path.AddEllipse(rect);
                        break;
                    case ButtonShapes.Arrow:
                        // The arrow is built in a 100-by-100 box and scaled to the computed size
                        // further down, after any rotation.
                        path = GetArrowPath(0, 0, 100, 100, ArrowDirection.Right);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // Returning here leaves pathEffects set but no images cached, so OnPaint draws no
                // button image.
                if (custompath == null)
                    return;

                RectangleF r = custompath.GetBounds();
                // A custom path sets the image size: its bounds plus the effect margins, whereas
                // the built-in shapes subtract the margins from the control size.
                Width = (int)r.Width + ((pathEffects.OuterBevelOffset * 2) + (pathEffects.StrokOffset * 2) + pathEffects.DropShadowOffset + 1);
                Height = (int)custompath.GetBounds().Height + ((pathEffects.OuterBevelOffset * 2) + (pathEffects.StrokOffset * 2) + pathEffects.DropShadowOffset + 1);


                // AddPath copies the figures, so the transforms below leave CustomPath itself
                // unchanged.
                path.Reset();
                path.AddPath(custompath, false);

            } 
            // The rotation, scaling and translation below act on this same GraphicsPath object
            // after the assignment.
            pathEffects.Path = path;
            // The gradient box starts 10 pixels left of the path and is 10 pixels taller than it.
            pathEffects.GradientFillBounds = new Rectangle(-10, 0, Width, Height + 10);

            if (rotateAngle != 0)
            {
                Matrix rotmtx = new Matrix();
                rotmtx.RotateAt(rotateAngle, new PointF(Width / 2f, Height / 2f));
                path.Transform(rotmtx);
                rotmtx.Dispose();
            }


            // Scales the 100-unit arrow to the computed size. For example, a width of 58 and a
            // height of 50 give factors of 0.58 and 0.5.
            if (buttonShape == ButtonShapes.Arrow)
            {
                Matrix scalemtx = new Matrix();
                scalemtx.Scale(((float)Width / 100), ((float)Height / 100));
                path.Transform(scalemtx);
                scalemtx.Dispose();
            }







            // Rotation can move the bounds away from the origin. This shifts the path so its
            // bounds start at (0,0); bounds at left -4 and top -6 are moved by (4, 6).
            RectangleF r3 = path.GetBounds();
            if ((r3.Top != 0) || (r3.Left != 0))
            {
                Matrix mx = new Matrix();
                mx.Translate(-r3.Left, -r3.Top);
                path.Transform(mx);
                mx.Dispose();
            }




            // The previous default and disabled images are disposed before being replaced.
            if (mDefaultImage != null)
                mDefaultImage.Dispose();


            if (mDisabledImg != null)
                mDisabledImg.Dispose();



            // The combined render is cloned, so the cached image is separate from the effects
            // object.
            mDefaultImage = (Bitmap)pathEffects.CombinedImage.Clone();
            mDisabledImg = Utils.ConvertToGreyScale(mDefaultImage);

            if (mDepressedImageOverlay != null)
                mDepressedImageOverlay.Dispose();

            // With an Up bevel the pressed overlay is the inner bevel image, and only when
            // InnerBevelOnMouseDown is true.
            if (pathEffects.OuterBevelDirection == IxbeRix.ZuImagePathEffects.BevelDirection.Up)
            {

                if (bShowInnerBevelOnMouseDown)
                    mDepressedImageOverlay = pathEffects.InnerBevelImage;
            }
            else
            {
                // For any other bevel direction the effects switch to Up and are rendered again as
                // the overlay. They stay on Up, so the selected image below is also rendered with
                // an Up bevel.
                ApplyCustomSelectedStyles();

                pathEffects.OuterBevelDirection = IxbeRix.ZuImagePathEffects.BevelDirection.Up;
                mDepressedImageOverlay = (Bitmap)pathEffects.CombinedImage.Clone();

            }



            // A separate selected image is rendered only when the colours differ. The images are
            // cleared and the preset colours for the selected state applied before CombinedImage
            // is read.
            if (btnSelectedColour != btnColour)
            {
                pathEffects.ClearImages();
                Color Col, Col2;
                GetPresetColourInfo(out Col, out Col2, btnSelectedColour);


                pathEffects.FillGradientColor2 = Col;
                pathEffects.InnerGlowColor = Col2;

                ApplyCustomSelectedStyles();


                if (mSelectedDefaultImage != null)
                    mSelectedDefaultImage.Dispose();
                mSelectedDefaultImage = (Bitmap)pathEffects.CombinedImage.Clone();
            }

        }





        /// <summary>
        /// Fills a rounded rectangle with a fixed corner size of 36 and a vertical
        /// white-to-FillColor gradient. On a 65-by-57 control, w is 59 and h is 51, so the path
        /// spans x 5 to 59 and y 6 to 51.
        /// </summary>
        private void Fill(Graphics g, Color FillColor)
        {
            int w = Width - 6;
            int h = Height - 6;

            int t = 6;
            int b = h;
            int l = 5;
            int r = w;


            Rectangle rect = new Rectangle(0, 0, w, h);



            int cornerRad = 36;
            GraphicsPath path = new GraphicsPath();

            path.AddArc(l, t, cornerRad, cornerRad, 180, 90);
            path.AddArc(r - cornerRad, t, cornerRad, cornerRad, 270, 90);

            path.AddArc(r - cornerRad, b - cornerRad, cornerRad, cornerRad, 0, 90);
            path.AddArc(l, b - cornerRad, cornerRad, cornerRad, 90, 90);
            path.CloseFigure();


            LinearGradientBrush b1 = new LinearGradientBrush(rect, Color.White, FillColor, 90, false);


            g.FillPath(b1, path);

        }

        /// <summary>
        /// Invalidate followed by Update repaints right away, so the focus change is drawn before
        /// the next message is handled.
        /// </summary>
        void ZuImageButton_GotFocus(object sender, EventArgs e)
        {
            this.Invalidate();
            this.Update();
        }

        void ZuImageButton_LostFocus(object sender, EventArgs e)
        {
            this.Invalidate();
            this.Update();
        }
        /// <summary>
        /// First picks the base image and the icon from the selected and enabled states, then draws
        /// them in the pressed or the plain layout.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Image img1 = null;
            Image icon = null;

            if (!bSelected)
            {

                if (this.Enabled == true)
                {
                    if (mRollOverImage != null)
                    {
                        // The rollover test uses the rectangular client area, not the hit path,
                        // and MousePosition is in screen coordinates, hence the conversion.
                        if (this.ClientRectangle.Contains(this.PointToClient(MousePosition)) && (MouseButtons == MouseButtons.None))
                        {
                            img1 = mRollOverImage;
                        }
                    }
                    if (img1 == null)
                    {
                        img1 = mDefaultImage;
                    }

                    icon = mIconImage;
                }
                else
                {
                    img1 = mDisabledImg;
                    icon = mDisabledIcon;
                }

            }
            else
            {
                // Selected images and icons fall back to the normal ones when they are not set.
                if (this.Enabled == true)
                {
                    if (mSelectedDefaultImage != null)
                        img1 = mSelectedDefaultImage;
                    else
                        img1 = mDefaultImage;


                    if (mSelectedIconImage != null)
                        icon = mSelectedIconImage;
                    else
                        icon = mIconImage;

                }
                else
                {
                    if (mDisabledSelectedImg != null)
                        img1 = mDisabledSelectedImg;
                    else
                        img1 = mDisabledImg;

                    if (mDisabledSelectedIcon != null)
                        icon = mDisabledSelectedIcon;
                    else
                        icon = mDisabledIcon;
                }
            }

            // Centres the icon with integer division. For a 32-by-32 icon on a 65-by-57 control
            // this gives ix = 16 and iy = 12. Without an icon, only the offsets remain, and the
            // overlay icon is still placed from them.
            int ix = 0;
            int iy = 0;
            if (icon != null)
            {
                ix = (Width - icon.Width) / 2;
                iy = (Height - icon.Height) / 2;
            }

            ix += iconOffset.X;
            iy += iconOffset.Y;


            // The pressed layout is used both for a held left button and for a selected button, so
            // a selected button always looks pushed in.
            if ((curMouseState == MouseState.Down) || Selected)
            {
                // The selected icon offset applies whenever a selected icon exists, even while the
                // disabled icon is the one drawn.
                if (mSelectedIconImage != null)
                {
                    ix += selectedIconOffset.X;
                    iy += selectedIconOffset.Y;

                }
                // Draw order matters: base image, then the pressed overlay, then the icon and
                // overlay icon, so the icons stay on top of the bevel.
                if (img1 != null)
                    e.Graphics.DrawImage(img1, 0, 0);

                if (this.Enabled == true)
                {

                    int a = 0;
                    if (mDepressedImageOverlay != null)
                        e.Graphics.DrawImage(mDepressedImageOverlay, a, 0);
                }

                // The icon, text and arrow are shifted one pixel right and down while pressed, so
                // they appear to sink into the button.
                if (icon != null)
                    e.Graphics.DrawImage(icon, ix + 1, iy + 1);


                if (this.Enabled == true)
                {
                    if (mSelectedOverlayIconImage != null)
                        e.Graphics.DrawImage(mSelectedOverlayIconImage, ix + selectedOverlayIconOffset.X, iy + selectedOverlayIconOffset.Y);
                }
                else
                {
                    if (mDisabledSelectedOverlayIcon != null)
                        e.Graphics.DrawImage(mDisabledSelectedOverlayIcon, ix + selectedOverlayIconOffset.X, iy + selectedOverlayIconOffset.Y);
                }


                if ((ButtonText != null) && (Font != null))
                    e.Graphics.DrawString(ButtonText, Font, Brushes.Black, textLocation.X + 1, textLocation.Y + 1);


                if (bMultiMode == true)
                {
                    Point pnt = multiModeArrowPos;
                    pnt.Offset(1, 1);
                    e.Graphics.DrawImage(ButtonImages.expand_arrow, pnt);
                }
            }
            else if (curMouseState == MouseState.None)
            {
                if (img1 != null)
                    e.Graphics.DrawImage(img1, 0, 0);

                if (icon != null)
                    e.Graphics.DrawImage(icon, ix, iy);

                if ((ButtonText != null) && (Font != null))
                    e.Graphics.DrawString(ButtonText, Font, Brushes.Black, textLocation.X, textLocation.Y);

                if (bMultiMode == true)
                {
                    e.Graphics.DrawImage(ButtonImages.expand_arrow, multiModeArrowPos);
                }
            }

            // base.OnPaint runs last, so Paint subscribers draw over the button.
            base.OnPaint(e);
        }


        /*
         *  Name        : ShowHoverBox
         *  Description : Shows the hover box next to the button.
         *                Also notifies users that hover box has been shown
         *               
         */
        internal void ShowHoverBox(bool fromRightClick)
        {
            // The timer tick passes false, so the box opens only if the left button is still down
            // after 200 ms; a release before then has already reset the state to None.
            if ((curMouseState == MouseState.Down) || fromRightClick)
            {
                if (mHoverBox != null)
                {
                    // The box is hidden and raised in z-order before it moves, then shown at its
                    // new place.
                    mHoverBox.Visible = false;

                    mHoverBox.BringToFront();

                    if (hoverBoxLocation == enHoverBoxLocation.BelowRight)
                    {
                        // The point is converted from the button's parent to screen coordinates,
                        // then into the hover box's parent. A button with Right 100 and Bottom 80
                        // anchors the box at (78, 60) in its own parent's coordinates.
                        mHoverBox.Location = mHoverBox.Parent.PointToClient(this.Parent.PointToScreen(new Point(this.Right - 22, this.Bottom - 20)));
                    }
                    else if (hoverBoxLocation == enHoverBoxLocation.AboveRight)
                    {
                        // The box's bottom edge overlaps the button's top by 20 pixels.
                        mHoverBox.Location = mHoverBox.Parent.PointToClient(this.Parent.PointToScreen(new Point(this.Right - 22, this.Top - mHoverBox.Height + 20)));
                    }

                    // Keeps the right edge at least 40 pixels inside the parent. With a parent 500
                    // wide and a box Right of 480, Left moves by 480 - 500 + 40 = 20, so Right
                    // becomes 460.
                    int margin = 40;
                    if (mHoverBox.Right > (mHoverBox.Parent.Width - margin))
                    {
                        mHoverBox.Left -= (mHoverBox.Right - mHoverBox.Parent.Width + margin);
                    }


                    mHoverBox.Show();

                    // Focus goes to the box, which moves focus away from the button and triggers
                    // its LostFocus repaint.
                    mHoverBox.Focus();

                    //notify subscribers
                    if (HoverboxShown != null)
                        HoverboxShown(this, new EventArgs());
                }
            }
        }

        /*
         *  Name        : mouseDnTimer_Tick
         *  Description : timer that tells user that the mouse has been down for x seconds. 
         */
        void mouseDnTimer_Tick(object sender, EventArgs e)
        {
            // Stopping after the first tick makes the timer one-shot per press, and the next left
            // press starts it again.
            ShowHoverBox(false);
            mouseDnTimer.Stop();
        }



        /// <summary>
        /// Presses outside the rendered shape, or before any shape exists, are ignored entirely.
        /// </summary>
        void ZuImageButton_MouseDown(object sender, MouseEventArgs e)
        {
            if (pathEffects == null)
                return;

            if (pathEffects.HitPath == null)
                return;

            if (!pathEffects.HitPath.IsVisible(e.Location))
                return;

            // A left press always qualifies; in multi mode any button does.
            if (e.Button == MouseButtons.Left || MultiMode)
            {
                selectedBefore = Selected;
                if (bSelfControlSelected)
                    Selected = true;

                // Only the left button sets Down. A right press in multi mode can still select the
                // button but does not start the long-press path.
                if (e.Button == MouseButtons.Left)
                    curMouseState = MouseState.Down;

                
                this.Refresh();
            }


            // In multi mode a left press waits 200 ms before the hover box opens, while any other
            // button opens it at once.
            if (bMultiMode)
            {
                if (e.Button == MouseButtons.Left)
                {
                    if (mouseDnTimer == null)
                        SetupTimer();


                    mouseDnTimer.Start();
                }
                else
                { ShowHoverBox(true); }

            }
        }

        /// <summary>
        /// There is no hit-test here, so a release anywhere ends the press. The timer keeps
        /// running, but its tick finds the state reset and shows nothing.
        /// </summary>
        void ZuImageButton_MouseUp(object sender, MouseEventArgs e)
        {
            if ((e.Button == MouseButtons.Left) || MultiMode)
            {
                // A button already selected before the press is deselected on release, unless
                // multi mode has an open hover box.
                if (bSelfControlSelected && selectedBefore)
                {
                    if (!(MultiMode && mHoverBox != null && mHoverBox.Visible))
                    Selected = false;
                }
                curMouseState = MouseState.None;

                
                this.Refresh();
            }

            
        }
       


        /// <summary>
        /// Clears the pressed state and repaints at once.
        /// </summary>
        void ZuImageButton_Leave(object sender, EventArgs e)
        {
            curMouseState = MouseState.None;
            this.Refresh();
        }

        /// <summary>
        /// Return raises Click only while the control has focus.
        /// </summary>
        void ZuImageButton_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if ((e.KeyCode == Keys.Return) && this.Focused)
            {
                this.InvokeOnClick(this, new EventArgs());
            }

        }

        /// <summary>
        /// Repaints only when a rollover image is set, because only that image depends on where the
        /// cursor is.
        /// </summary>
        void ZuImageButton_Enter(object sender, EventArgs e)
        {
            if (mRollOverImage != null)
                this.Refresh();
        }

        /// <summary>
        /// Leaving the control while the button is held clears Down, which also cancels a pending
        /// long-press hover box.
        /// </summary>
        void ZuImageButton_MouseLeave(object sender, EventArgs e)
        {
            curMouseState = MouseState.None;
            if (mRollOverImage != null)
                this.Refresh();
        }

        /// <summary>
        /// The rollover test in OnPaint reads the cursor position again, so a repaint is all the
        /// switch needs.
        /// </summary>
        void ZuImageButton_MouseEnter(object sender, EventArgs e)
        {
            if (mRollOverImage != null)
                this.Refresh();
        }

        /// <summary>
        /// Repaints so that a rollover image shown during a drag is removed.
        /// </summary>
        void ZuImageButton_DragLeave(object sender, EventArgs e)
        {
            if (mRollOverImage != null)
                this.Refresh();
        }

        private void ZuRoundButton_Resize(object sender, EventArgs e)
        {
        }

        private void ZuRoundButton_ParentChanged(object sender, EventArgs e)
        {
        }

        private void ZuRoundButton_Layout(object sender, LayoutEventArgs e)
        {
        }

        private void ZuRoundButton_Load(object sender, EventArgs e)
        {

        }

  
        /// <summary>
        /// The first time the control becomes visible, the images are built. At runtime later
        /// changes to visibility leave them as they are, because DoSetupImages2 returns early.
        /// </summary>
        private void ZuRoundButton_VisibleChanged(object sender, EventArgs e)
        {
            if (Visible)
            {
                DoSetupImages2();
            }
        }

        /// <summary>
        /// Disposes only the component container before base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-style setup that wires the load, visibility, layout, mouse-down, mouse-up,
        /// resize and parent handlers. Init adds the focus, key, enter-leave and enabled handlers
        /// afterwards.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.Name = "ZuRoundButton";
            this.Load += new System.EventHandler(this.ZuRoundButton_Load);
            this.VisibleChanged += new System.EventHandler(this.ZuRoundButton_VisibleChanged);
            this.Layout += new System.Windows.Forms.LayoutEventHandler(this.ZuRoundButton_Layout);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ZuImageButton_MouseDown);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ZuImageButton_MouseUp);
            this.Resize += new System.EventHandler(this.ZuRoundButton_Resize);
            this.ParentChanged += new System.EventHandler(this.ZuRoundButton_ParentChanged);
            this.ResumeLayout(false);
        }
    }
}
