/*
 * Builds a tool palette for chroma-key image editing: a group of round tool buttons on top and,
 * below it, a holder of six stacked, hidden option panels. Each button carries a ChromaTools
 * value. Choosing a button sets CurrentTool, whether through group selection, a passed button or a
 * mouse point. CurrentTool then hides every panel, shows the one mapped to that tool and raises
 * TabChanged. InitializeComponent must run before Init, because Init adds the panels to
 * plControlsHolder and gives values to the buttons the designer code creates with null values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;
using IxbeRix;

namespace LorriBex
{
    [Designer(typeof(ZuBlueScreenControlsDesigner))]
    public class ZuBlueScreenControls : UserControl
    {
        private const int DefaultHeight = 300;
        private const int DefaultWidth = 274;
        /// <summary>
        /// Count of option panels, not of buttons: seven buttons share these six panels, and
        /// CurrentTool will not switch panels until this many exist.
        /// </summary>
        private const int NumberOfButtons = 6;

        /// <summary>
        /// Starts as ChromaKey, matching btnChromaKey, which the designer code marks Selected.
        /// </summary>
        private ChromaTools currentTool = ChromaTools.ChromaKey;
        /// <summary>
        /// Indexed by position: 0 brush, 1 rubber, 2 magic rubber, 3 chroma key, 4 zoom, 5 select,
        /// as fixed by the panel properties below.
        /// </summary>
        private List<NoFlickerPanel> panels = new List<NoFlickerPanel>();

        private IContainer components;
        private ZuRoundButtonGroup bgpPainting;
        private ZuToolBtnBlue btnDrawingSelect;
        private ZuToolBtnBlue btnDrawingZoom;
        private ZuToolBtnBlue btnDrawingRubber;
        private ZuToolBtnBlue btnDrawingBrush;
        private ZuBiggerBlueToolBtn btnChromaKey;
        private ZuBeveledPanel zuBeveledPanel1;
        private NoFlickerPanel plControlsHolder;
        private ZuToolBtnBlue btnMagicWand;
        private ZuToolBtnBlue btnChromaLasso;
        private ToolTip toolTip1;

        public ZuBlueScreenControls()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates plControlsHolder and the buttons that
            // Init touches.
            Init();
        }

        private void Init()
        {
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.ResizeRedraw, true);
            this.DoubleBuffered = true;

            // Overrides the 313 height set in InitializeComponent, so the control ends up 274 by
            // 300.
            this.Width = DefaultWidth;
            this.Height = DefaultHeight;

            panels = new List<NoFlickerPanel>();

            // Every panel is placed at the origin with the full control size and starts hidden, so
            // the panels lie on top of one another and CurrentTool decides which one shows.
            for (int i = 0; i < NumberOfButtons; i++)
            {
                NoFlickerPanel nPabel = new NoFlickerPanel();
                nPabel.Top = 0;
                nPabel.Left = 0;
                nPabel.Width= DefaultWidth;
                nPabel.Height = DefaultHeight;
                nPabel.BackColor = Color.Transparent;
                nPabel.Visible = false;

                panels.Add(nPabel);

                plControlsHolder.Controls.Add(nPabel);
            }

            // The designer code leaves every Value null; these are the values that group selection
            // and the mouse lookups cast to ChromaTools. UpdateSelectionButton can later change
            // btnDrawingSelect's value.
            btnDrawingBrush.Value = ChromaTools.Replacer;
            btnDrawingRubber.Value = ChromaTools.Rubber;
            btnDrawingSelect.Value = ChromaTools.RectangleSelect;
            btnDrawingZoom.Value = ChromaTools.ZoomIn;
            btnChromaKey.Value = ChromaTools.ChromaKey;
            btnChromaLasso.Value = ChromaTools.LassoSelect;
            btnMagicWand.Value = ChromaTools.MagicWandSelect;

            // Hooked last, so no selection change made during set-up reaches CurrentTool before
            // the panels and values are in place.
            bgpPainting.SelectedButtonChanged += new EventHandler<EventArgs>(bgpPainting_SelectedButtonChanged);
            
        }

        public void InitHoverBoxes(Control HoverBoxParent)
        {
            // Only the brush button gets a hover box, and it is built with the given parent
            // control rather than with this one.
            hboxDrawingBrush = new HoverBoxDrawingBrush(btnDrawingBrush, HoverBoxParent);
        }

        [Description("Current Panel"), Category("ZuTabCtrl")]
        public ChromaTools CurrentTool
        {
            get { return currentTool; }
            set
            {
                // The value is stored even when the early returns below skip the panel switch, so
                // a later set is needed before any panel shows.
                currentTool = value;

                if (this.Controls == null) return;
                // Until Init has added all six panels, the panel indexers below would throw, so
                // only the value is kept.
                if (panels.Count < NumberOfButtons) return;
                
                this.SuspendLayout();

                foreach (Panel pnl in panels)
                {
                    pnl.Visible = false;    
                }

                // The three selection tools all show SelectPanel and both zoom tools show
                // ZoomPanel. MagicRubberPanel has no case, and None leaves every panel hidden.
                switch (currentTool)
                {

                    case ChromaTools.Replacer:
                        BrushPanel.Visible = true;
                        break;
                    case ChromaTools.Rubber:
                        RubberPanel.Visible = true;
                        break;
                    case ChromaTools.ChromaKey:
                        ChromaKeyPanel.Visible = true;
                        break;
                    case ChromaTools.RectangleSelect:
                        SelectPanel.Visible = true;
                        break;
                    case ChromaTools.LassoSelect:
                        SelectPanel.Visible = true;
                        break;
                    case ChromaTools.MagicWandSelect:
                        SelectPanel.Visible = true;
                        break;
                    case ChromaTools.ZoomIn:
                        ZoomPanel.Visible = true;
                        break;
                    case ChromaTools.ZoomOut:
                        ZoomPanel.Visible = true;
                        break;
                    case ChromaTools.None:
                        break;
                }

                // Raised on every set that gets this far, even when the tool did not change, and
                // before layout resumes.
                if (TabChanged != null)
                    TabChanged(this, new EventArgs());
                
                this.ResumeLayout();
                this.Refresh();

            }
        }

       [Category("Action")]
        public event EventHandler TabChanged;

       /// <summary>
       /// Each panel setter replaces only the list entry; the panel Init added to plControlsHolder
       /// stays in its Controls.
       /// </summary>
       [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public NoFlickerPanel BrushPanel
        {
            get
            {
                return panels[0];
            }
            set
            {
                panels[0] = value;
            }
        }

       [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public NoFlickerPanel RubberPanel
        {
            get
            {
                return panels[1];
            }
            set
            {
                panels[1] = value;
            }
        }

       [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public NoFlickerPanel MagicRubberPanel
        {
            get
            {
                return panels[2];
            }
            set
            {
                panels[2] = value;
            }
        }

       [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public NoFlickerPanel ChromaKeyPanel
        {
            get
            {
                return panels[3];
            }
            set
            {
                panels[3] = value;
            }
        }

       [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public NoFlickerPanel ZoomPanel
        {
            get
            {
                return panels[4];
            }
            set
            {
                panels[4] = value;
            }
        }

       [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public NoFlickerPanel SelectPanel
        {
            get
            {
                return panels[5];
            }
            set
            {
                panels[5] = value;
            }
        }


        /// <summary>
        /// Skips a null selection so the unboxing cast cannot throw; a Value that is not a
        /// ChromaTools would still fail the cast.
        /// </summary>
        void bgpPainting_SelectedButtonChanged(object sender, EventArgs e)
        {
            if (bgpPainting.SelectedValue != null)
                CurrentTool = (ChromaTools)bgpPainting.SelectedValue;
        }

        /// <summary>
        /// Unlike the group handler, this does not check for a null Value, so such a button makes
        /// the cast throw.
        /// </summary>
        public void SelectTool(ZuRoundButton clickedButton)
        {
            if (clickedButton != null)
                CurrentTool = (ChromaTools)clickedButton.Value;
        }
        

        /// <summary>
        /// Bounds are in bgpPainting's client coordinates, so mousePos must be too. If several
        /// buttons contain the point, each match sets CurrentTool in turn and the last one in
        /// Controls order wins.
        /// </summary>
        public void SelectToolFromMousePoint(Point mousePos)
        {
            foreach (ZuRoundButton rbutton in bgpPainting.Controls)
            {
                if (rbutton.Bounds.Contains(mousePos))
                    if (rbutton.Value != null)
                        CurrentTool = (ChromaTools)rbutton.Value;
            }
        }

        /// <summary>
        /// Reuses the single select button for another selection tool and icon; CurrentTool stays
        /// unchanged until that button is chosen again.
        /// </summary>
        public void UpdateSelectionButton(ChromaTools selectionTool, Image IconImage)
        {
            btnDrawingSelect.Value = selectionTool;
            btnDrawingSelect.IconImage = IconImage;
            this.Refresh();
        }

        private HoverBoxDrawingBrush hboxDrawingBrush;
        private HoverBoxBlueScreenSelectionModes hBoxSelectionModes;

        private void plControlsHolder_Paint(object sender, PaintEventArgs e)
        {

        }

        /// <summary>
        /// Zoom and chroma key stay usable either way. When disabling while the replacer or rubber
        /// is active, selection moves to the chroma key button through the group rather than by
        /// setting CurrentTool directly; active selection tools are left as they are.
        /// </summary>
        public void EnableControlsForValidImage(bool enable)
        {
            btnDrawingBrush.Enabled = enable;
            btnDrawingRubber.Enabled = enable;
            btnDrawingSelect.Enabled = enable;
            btnChromaLasso.Enabled = enable;
            btnMagicWand.Enabled = enable;

            if (enable == false)
            {
                if (currentTool == ChromaTools.Replacer || currentTool == ChromaTools.Rubber)
                    bgpPainting.SelectButton(btnChromaKey);
               
            }
        }

        protected override void Dispose(bool disposing)
        {
            // components owns the tooltip and every tool button, since each was built with it.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: the palette buttons sit in two rows at y 1 and 55, with the taller
        /// chroma key button spanning both rows at the left, and the option area is docked to the
        /// bottom beneath them.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ZuBlueScreenControls));
            this.toolTip1 = new ToolTip(this.components);
            this.btnMagicWand = new ZuToolBtnBlue(this.components);
            this.btnChromaLasso = new ZuToolBtnBlue(this.components);
            this.btnDrawingZoom = new ZuToolBtnBlue(this.components);
            this.btnDrawingRubber = new ZuToolBtnBlue(this.components);
            this.btnChromaKey = new ZuBiggerBlueToolBtn(this.components);
            this.btnDrawingSelect = new ZuToolBtnBlue(this.components);
            this.btnDrawingBrush = new ZuToolBtnBlue(this.components);
            this.zuBeveledPanel1 = new ZuBeveledPanel();
            this.plControlsHolder = new NoFlickerPanel();
            this.bgpPainting = new ZuRoundButtonGroup();
            this.zuBeveledPanel1.SuspendLayout();
            this.bgpPainting.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolTip1
            // 
            this.toolTip1.IsBalloon = true;
            // 
            // btnMagicWand
            // 
            this.btnMagicWand.ButtonColour = ZuRoundButton.ButtonColor.Blue;
            this.btnMagicWand.ButtonSelectedColour = ZuRoundButton.ButtonColor.Yellow;
            this.btnMagicWand.ButtonShape = ZuRoundButton.ButtonShapes.RoundedRectangle;
            this.btnMagicWand.ButtonText = "";
            this.btnMagicWand.ButtonTextLocation = new Point(15, 15);
            this.btnMagicWand.CornerRadius = 15;
            this.btnMagicWand.DropShadowDistance = 3;
            this.btnMagicWand.HoverBox = null;
            this.btnMagicWand.HoverBoxLocation = ZuRoundButton.enHoverBoxLocation.BelowRight;
            this.btnMagicWand.IconImage = ((Image)(resources.GetObject("btnMagicWand.IconImage")));
            this.btnMagicWand.IconOffset = new Point(0, -3);
            this.btnMagicWand.InnerBevelBlurrAmount = 2F;
            this.btnMagicWand.InnerBevelDepth = 2;
            this.btnMagicWand.InnerBevelWidth = 7;
            this.btnMagicWand.InnerGlowBlurrAmount = 3.2F;
            this.btnMagicWand.InnerGlowBlurrSize = 11;
            this.btnMagicWand.InnerGlowWidth = 5;
            this.btnMagicWand.LeftTrim = 2;
            this.btnMagicWand.Location = new Point(205, 55);
            this.btnMagicWand.MultiModeArrowPos = new Point(40, 37);
            this.btnMagicWand.Name = "btnMagicWand";
            this.btnMagicWand.OuterBevelDirection = ZuImagePathEffects.BevelDirection.Down;
            this.btnMagicWand.RefreshButton = false;
            this.btnMagicWand.RightTrim = 2;
            this.btnMagicWand.RollOverImage = null;
            this.btnMagicWand.Rotate = 0;
            this.btnMagicWand.Selected = false;
            this.btnMagicWand.SelectedIconImage = null;
            this.btnMagicWand.SelectedIconOffset = new Point(0, 0);
            this.btnMagicWand.SelectedOverlayIconImage = null;
            this.btnMagicWand.SelectedOverlayIconOffset = new Point(0, 0);
            this.btnMagicWand.SelfControlSelected = false;
            this.btnMagicWand.ShowImagesAtDesignTime = false;
            this.btnMagicWand.Size = new Size(63, 57);
            this.btnMagicWand.StrokeColor = Color.Black;
            this.btnMagicWand.StrokeWidth = 3;
            this.btnMagicWand.TabIndex = 10;
            this.toolTip1.SetToolTip(this.btnMagicWand, "Magic Wand Select");
            this.btnMagicWand.Value = null;
            // 
            // btnChromaLasso
            // 
            this.btnChromaLasso.ButtonColour = ZuRoundButton.ButtonColor.Blue;
            this.btnChromaLasso.ButtonSelectedColour = ZuRoundButton.ButtonColor.Yellow;
            this.btnChromaLasso.ButtonShape = ZuRoundButton.ButtonShapes.RoundedRectangle;
            this.btnChromaLasso.ButtonText = "";
            this.btnChromaLasso.ButtonTextLocation = new Point(15, 15);
            this.btnChromaLasso.CornerRadius = 15;
            this.btnChromaLasso.DropShadowDistance = 3;
            this.btnChromaLasso.HoverBox = null;
            this.btnChromaLasso.HoverBoxLocation = ZuRoundButton.enHoverBoxLocation.BelowRight;
            this.btnChromaLasso.IconImage = ((Image)(resources.GetObject("btnChromaLasso.IconImage")));
            this.btnChromaLasso.IconOffset = new Point(0, -3);
            this.btnChromaLasso.InnerBevelBlurrAmount = 2F;
            this.btnChromaLasso.InnerBevelDepth = 2;
            this.btnChromaLasso.InnerBevelWidth = 7;
            this.btnChromaLasso.InnerGlowBlurrAmount = 3.2F;
            this.btnChromaLasso.InnerGlowBlurrSize = 11;
            this.btnChromaLasso.InnerGlowWidth = 5;
            this.btnChromaLasso.LeftTrim = 2;
            this.btnChromaLasso.Location = new Point(139, 55);
            this.btnChromaLasso.MultiModeArrowPos = new Point(40, 37);
            this.btnChromaLasso.Name = "btnChromaLasso";
            this.btnChromaLasso.OuterBevelDirection = ZuImagePathEffects.BevelDirection.Down;
            this.btnChromaLasso.RefreshButton = false;
            this.btnChromaLasso.RightTrim = 2;
            this.btnChromaLasso.RollOverImage = null;
            this.btnChromaLasso.Rotate = 0;
            this.btnChromaLasso.Selected = false;
            this.btnChromaLasso.SelectedIconImage = null;
            this.btnChromaLasso.SelectedIconOffset = new Point(0, 0);
            this.btnChromaLasso.SelectedOverlayIconImage = null;
            this.btnChromaLasso.SelectedOverlayIconOffset = new Point(0, 0);
            this.btnChromaLasso.SelfControlSelected = false;
            this.btnChromaLasso.ShowImagesAtDesignTime = false;
            this.btnChromaLasso.Size = new Size(63, 57);
            this.btnChromaLasso.StrokeColor = Color.Black;
            this.btnChromaLasso.StrokeWidth = 3;
            this.btnChromaLasso.TabIndex = 9;
            this.toolTip1.SetToolTip(this.btnChromaLasso, "Lasso Select");
            this.btnChromaLasso.Value = null;
            // 
            // btnDrawingZoom
            // 
            this.btnDrawingZoom.ButtonColour = ZuRoundButton.ButtonColor.Blue;
            this.btnDrawingZoom.ButtonSelectedColour = ZuRoundButton.ButtonColor.Yellow;
            this.btnDrawingZoom.ButtonShape = ZuRoundButton.ButtonShapes.RoundedRectangle;
            this.btnDrawingZoom.ButtonText = "";
            this.btnDrawingZoom.ButtonTextLocation = new Point(15, 15);
            this.btnDrawingZoom.CornerRadius = 15;
            this.btnDrawingZoom.DropShadowDistance = 3;
            this.btnDrawingZoom.HoverBox = null;
            this.btnDrawingZoom.HoverBoxLocation = ZuRoundButton.enHoverBoxLocation.BelowRight;
            this.btnDrawingZoom.IconImage = ((Image)(resources.GetObject("btnDrawingZoom.IconImage")));
            this.btnDrawingZoom.IconOffset = new Point(0, 0);
            this.btnDrawingZoom.InnerBevelBlurrAmount = 2F;
            this.btnDrawingZoom.InnerBevelDepth = 2;
            this.btnDrawingZoom.InnerBevelWidth = 7;
            this.btnDrawingZoom.InnerGlowBlurrAmount = 3.2F;
            this.btnDrawingZoom.InnerGlowBlurrSize = 11;
            this.btnDrawingZoom.InnerGlowWidth = 5;
            this.btnDrawingZoom.LeftTrim = 2;
            this.btnDrawingZoom.Location = new Point(205, 1);
            this.btnDrawingZoom.MultiModeArrowPos = new Point(45, 40);
            this.btnDrawingZoom.Name = "btnDrawingZoom";
            this.btnDrawingZoom.OuterBevelDirection = ZuImagePathEffects.BevelDirection.Down;
            this.btnDrawingZoom.RefreshButton = false;
            this.btnDrawingZoom.RightTrim = 2;
            this.btnDrawingZoom.RollOverImage = null;
            this.btnDrawingZoom.Rotate = 0;
            this.btnDrawingZoom.Selected = false;
            this.btnDrawingZoom.SelectedIconImage = null;
            this.btnDrawingZoom.SelectedIconOffset = new Point(0, 0);
            this.btnDrawingZoom.SelectedOverlayIconImage = null;
            this.btnDrawingZoom.SelectedOverlayIconOffset = new Point(0, 0);
            this.btnDrawingZoom.SelfControlSelected = false;
            this.btnDrawingZoom.ShowImagesAtDesignTime = false;
            this.btnDrawingZoom.Size = new Size(63, 57);
            this.btnDrawingZoom.StrokeColor = Color.Black;
            this.btnDrawingZoom.StrokeWidth = 3;
            this.btnDrawingZoom.TabIndex = 6;
            this.toolTip1.SetToolTip(this.btnDrawingZoom, "Zoom Controls");
            this.btnDrawingZoom.Value = null;
            // 
            // btnDrawingRubber
            // 
            this.btnDrawingRubber.ButtonColour = ZuRoundButton.ButtonColor.Green;
            this.btnDrawingRubber.ButtonSelectedColour = ZuRoundButton.ButtonColor.LightBlue;
            this.btnDrawingRubber.ButtonShape = ZuRoundButton.ButtonShapes.RoundedRectangle;
            this.btnDrawingRubber.ButtonText = "";
            this.btnDrawingRubber.ButtonTextLocation = new Point(15, 15);
            this.btnDrawingRubber.CornerRadius = 15;
            this.btnDrawingRubber.DropShadowDistance = 3;
            this.btnDrawingRubber.HoverBox = null;
            this.btnDrawingRubber.HoverBoxLocation = ZuRoundButton.enHoverBoxLocation.BelowRight;
            this.btnDrawingRubber.IconImage = ((Image)(resources.GetObject("btnDrawingRubber.IconImage")));
            this.btnDrawingRubber.IconOffset = new Point(0, 0);
            this.btnDrawingRubber.InnerBevelBlurrAmount = 2F;
            this.btnDrawingRubber.InnerBevelDepth = 2;
            this.btnDrawingRubber.InnerBevelWidth = 7;
            this.btnDrawingRubber.InnerGlowBlurrAmount = 3.2F;
            this.btnDrawingRubber.InnerGlowBlurrSize = 11;
            this.btnDrawingRubber.InnerGlowWidth = 5;
            this.btnDrawingRubber.LeftTrim = 2;
            this.btnDrawingRubber.Location = new Point(73, 1);
            this.btnDrawingRubber.MultiModeArrowPos = new Point(45, 40);
            this.btnDrawingRubber.Name = "btnDrawingRubber";
            this.btnDrawingRubber.OuterBevelDirection = ZuImagePathEffects.BevelDirection.Down;
            this.btnDrawingRubber.RefreshButton = false;
            this.btnDrawingRubber.RightTrim = 2;
            this.btnDrawingRubber.RollOverImage = null;
            this.btnDrawingRubber.Rotate = 0;
            this.btnDrawingRubber.Selected = false;
            this.btnDrawingRubber.SelectedIconImage = null;
            this.btnDrawingRubber.SelectedIconOffset = new Point(0, 0);
            this.btnDrawingRubber.SelectedOverlayIconImage = null;
            this.btnDrawingRubber.SelectedOverlayIconOffset = new Point(0, 0);
            this.btnDrawingRubber.SelfControlSelected = false;
            this.btnDrawingRubber.ShowImagesAtDesignTime = false;
            this.btnDrawingRubber.Size = new Size(63, 57);
            this.btnDrawingRubber.StrokeColor = Color.Black;
            this.btnDrawingRubber.StrokeWidth = 3;
            this.btnDrawingRubber.TabIndex = 2;
            this.toolTip1.SetToolTip(this.btnDrawingRubber, "Rubber for Captured Image");
            this.btnDrawingRubber.Value = null;
            // 
            // btnChromaKey
            // 
            this.btnChromaKey.ButtonColour = ZuRoundButton.ButtonColor.Blue;
            this.btnChromaKey.ButtonSelectedColour = ZuRoundButton.ButtonColor.Yellow;
            this.btnChromaKey.ButtonShape = ZuRoundButton.ButtonShapes.RoundedRectangle;
            this.btnChromaKey.ButtonText = "";
            this.btnChromaKey.ButtonTextLocation = new Point(15, 15);
            this.btnChromaKey.CornerRadius = 15;
            this.btnChromaKey.DropShadowDistance = 3;
            this.btnChromaKey.HoverBox = null;
            this.btnChromaKey.HoverBoxLocation = ZuRoundButton.enHoverBoxLocation.BelowRight;
            this.btnChromaKey.IconImage = ((Image)(resources.GetObject("btnChromaKey.IconImage")));
            this.btnChromaKey.IconOffset = new Point(4, 3);
            this.btnChromaKey.InnerBevelBlurrAmount = 2F;
            this.btnChromaKey.InnerBevelDepth = 2;
            this.btnChromaKey.InnerBevelWidth = 7;
            this.btnChromaKey.InnerGlowBlurrAmount = 3.2F;
            this.btnChromaKey.InnerGlowBlurrSize = 11;
            this.btnChromaKey.InnerGlowWidth = 5;
            this.btnChromaKey.LeftTrim = 2;
            this.btnChromaKey.Location = new Point(3, 4);
            this.btnChromaKey.MultiModeArrowPos = new Point(34, 37);
            this.btnChromaKey.Name = "btnChromaKey";
            this.btnChromaKey.OuterBevelDirection = ZuImagePathEffects.BevelDirection.Down;
            this.btnChromaKey.RefreshButton = false;
            this.btnChromaKey.RightTrim = 2;
            this.btnChromaKey.RollOverImage = null;
            this.btnChromaKey.Rotate = 0;
            this.btnChromaKey.Selected = true;
            this.btnChromaKey.SelectedIconImage = null;
            this.btnChromaKey.SelectedIconOffset = new Point(0, 0);
            this.btnChromaKey.SelectedOverlayIconImage = null;
            this.btnChromaKey.SelectedOverlayIconOffset = new Point(0, 0);
            this.btnChromaKey.SelfControlSelected = false;
            this.btnChromaKey.ShowImagesAtDesignTime = false;
            this.btnChromaKey.Size = new Size(70, 108);
            this.btnChromaKey.StrokeColor = Color.Black;
            this.btnChromaKey.StrokeWidth = 3;
            this.btnChromaKey.TabIndex = 8;
            this.toolTip1.SetToolTip(this.btnChromaKey, "Chroma Key Settings");
            this.btnChromaKey.Value = null;
            // 
            // btnDrawingSelect
            // 
            this.btnDrawingSelect.ButtonColour = ZuRoundButton.ButtonColor.Blue;
            this.btnDrawingSelect.ButtonSelectedColour = ZuRoundButton.ButtonColor.Yellow;
            this.btnDrawingSelect.ButtonShape = ZuRoundButton.ButtonShapes.RoundedRectangle;
            this.btnDrawingSelect.ButtonText = "";
            this.btnDrawingSelect.ButtonTextLocation = new Point(15, 15);
            this.btnDrawingSelect.CornerRadius = 15;
            this.btnDrawingSelect.DropShadowDistance = 3;
            this.btnDrawingSelect.HoverBox = null;
            this.btnDrawingSelect.HoverBoxLocation = ZuRoundButton.enHoverBoxLocation.BelowRight;
            this.btnDrawingSelect.IconImage = ((Image)(resources.GetObject("btnDrawingSelect.IconImage")));
            this.btnDrawingSelect.IconOffset = new Point(0, -3);
            this.btnDrawingSelect.InnerBevelBlurrAmount = 2F;
            this.btnDrawingSelect.InnerBevelDepth = 2;
            this.btnDrawingSelect.InnerBevelWidth = 7;
            this.btnDrawingSelect.InnerGlowBlurrAmount = 3.2F;
            this.btnDrawingSelect.InnerGlowBlurrSize = 11;
            this.btnDrawingSelect.InnerGlowWidth = 5;
            this.btnDrawingSelect.LeftTrim = 2;
            this.btnDrawingSelect.Location = new Point(73, 55);
            this.btnDrawingSelect.MultiModeArrowPos = new Point(40, 37);
            this.btnDrawingSelect.Name = "btnDrawingSelect";
            this.btnDrawingSelect.OuterBevelDirection = ZuImagePathEffects.BevelDirection.Down;
            this.btnDrawingSelect.RefreshButton = false;
            this.btnDrawingSelect.RightTrim = 2;
            this.btnDrawingSelect.RollOverImage = null;
            this.btnDrawingSelect.Rotate = 0;
            this.btnDrawingSelect.Selected = false;
            this.btnDrawingSelect.SelectedIconImage = null;
            this.btnDrawingSelect.SelectedIconOffset = new Point(0, 0);
            this.btnDrawingSelect.SelectedOverlayIconImage = null;
            this.btnDrawingSelect.SelectedOverlayIconOffset = new Point(0, 0);
            this.btnDrawingSelect.SelfControlSelected = false;
            this.btnDrawingSelect.ShowImagesAtDesignTime = false;
            this.btnDrawingSelect.Size = new Size(63, 57);
            this.btnDrawingSelect.StrokeColor = Color.Black;
            this.btnDrawingSelect.StrokeWidth = 3;
            this.btnDrawingSelect.TabIndex = 7;
            this.toolTip1.SetToolTip(this.btnDrawingSelect, "Rectangle Select");
            this.btnDrawingSelect.Value = null;
            // 
            // btnDrawingBrush
            // 
            this.btnDrawingBrush.ButtonColour = ZuRoundButton.ButtonColor.Blue;
            this.btnDrawingBrush.ButtonSelectedColour = ZuRoundButton.ButtonColor.Yellow;
            this.btnDrawingBrush.ButtonShape = ZuRoundButton.ButtonShapes.RoundedRectangle;
            this.btnDrawingBrush.ButtonText = "";
            this.btnDrawingBrush.ButtonTextLocation = new Point(15, 15);
            this.btnDrawingBrush.CornerRadius = 15;
            this.btnDrawingBrush.DropShadowDistance = 3;
            this.btnDrawingBrush.HoverBox = null;
            this.btnDrawingBrush.HoverBoxLocation = ZuRoundButton.enHoverBoxLocation.BelowRight;
            this.btnDrawingBrush.IconImage = ((Image)(resources.GetObject("btnDrawingBrush.IconImage")));
            this.btnDrawingBrush.IconOffset = new Point(0, 0);
            this.btnDrawingBrush.InnerBevelBlurrAmount = 2F;
            this.btnDrawingBrush.InnerBevelDepth = 2;
            this.btnDrawingBrush.InnerBevelWidth = 7;
            this.btnDrawingBrush.InnerGlowBlurrAmount = 3.2F;
            this.btnDrawingBrush.InnerGlowBlurrSize = 11;
            this.btnDrawingBrush.InnerGlowWidth = 5;
            this.btnDrawingBrush.LeftTrim = 2;
            this.btnDrawingBrush.Location = new Point(139, 1);
            this.btnDrawingBrush.MultiModeArrowPos = new Point(40, 37);
            this.btnDrawingBrush.Name = "btnDrawingBrush";
            this.btnDrawingBrush.OuterBevelDirection = ZuImagePathEffects.BevelDirection.Up;
            this.btnDrawingBrush.RefreshButton = false;
            this.btnDrawingBrush.RightTrim = 2;
            this.btnDrawingBrush.RollOverImage = null;
            this.btnDrawingBrush.Rotate = 0;
            this.btnDrawingBrush.Selected = false;
            this.btnDrawingBrush.SelectedIconImage = null;
            this.btnDrawingBrush.SelectedIconOffset = new Point(0, 0);
            this.btnDrawingBrush.SelectedOverlayIconImage = null;
            this.btnDrawingBrush.SelectedOverlayIconOffset = new Point(0, 0);
            this.btnDrawingBrush.SelfControlSelected = false;
            this.btnDrawingBrush.ShowImagesAtDesignTime = false;
            this.btnDrawingBrush.Size = new Size(63, 57);
            this.btnDrawingBrush.StrokeColor = Color.Black;
            this.btnDrawingBrush.StrokeWidth = 3;
            this.btnDrawingBrush.TabIndex = 0;
            this.toolTip1.SetToolTip(this.btnDrawingBrush, "'Replacer' for Captured Image");
            this.btnDrawingBrush.Value = null;
            // 
            // zuBeveledPanel1
            // 
            this.zuBeveledPanel1.BackColor = Color.Transparent;
            this.zuBeveledPanel1.Controls.Add(this.plControlsHolder);
            this.zuBeveledPanel1.Dock = DockStyle.Bottom;
            this.zuBeveledPanel1.Location = new Point(0, 121);
            this.zuBeveledPanel1.Name = "zuBeveledPanel1";
            this.zuBeveledPanel1.Padding = new Padding(5);
            this.zuBeveledPanel1.Size = new Size(DefaultWidth, 192);
            this.zuBeveledPanel1.TabIndex = 20;
            // 
            // plControlsHolder
            // 
            this.plControlsHolder.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.plControlsHolder.Dock = DockStyle.Fill;
            this.plControlsHolder.Location = new Point(5, 5);
            this.plControlsHolder.Margin = new Padding(0);
            this.plControlsHolder.Name = "plControlsHolder";
            this.plControlsHolder.Size = new Size(264, 182);
            this.plControlsHolder.TabIndex = 20;
            this.plControlsHolder.Paint += new PaintEventHandler(this.plControlsHolder_Paint);
            // 
            // bgpPainting
            // 
            this.bgpPainting.Controls.Add(this.btnMagicWand);
            this.bgpPainting.Controls.Add(this.btnChromaLasso);
            this.bgpPainting.Controls.Add(this.btnDrawingZoom);
            this.bgpPainting.Controls.Add(this.btnDrawingRubber);
            this.bgpPainting.Controls.Add(this.btnChromaKey);
            this.bgpPainting.Controls.Add(this.btnDrawingSelect);
            this.bgpPainting.Controls.Add(this.btnDrawingBrush);
            this.bgpPainting.Location = new Point(2, 4);
            this.bgpPainting.Name = "bgpPainting";
            this.bgpPainting.Size = new Size(272, 109);
            this.bgpPainting.TabIndex = 15;
            // 
            // ZuBlueScreenControls
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.Controls.Add(this.zuBeveledPanel1);
            this.Controls.Add(this.bgpPainting);
            this.Margin = new Padding(0);
            this.Name = "ZuBlueScreenControls";
            this.Size = new Size(DefaultWidth, 313);
            this.zuBeveledPanel1.ResumeLayout(false);
            this.bgpPainting.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
