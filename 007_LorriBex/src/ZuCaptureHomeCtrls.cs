/*
 * Hosts a three-mode capture page: a row of round buttons selects Capture, Timelapse or Export,
 * and each mode shows its own hidden panel inside plControlsHolder. The constructor builds the
 * designer layout first, then Init creates the three panels and tags each button with its mode.
 * Button clicks and the group's selection change both run the same handler, which reads the
 * group's selected value and assigns CurrentMode. The setter then hides every panel, shows the one
 * for the mode and raises TabChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LorriBex
{
    [Designer(typeof(ZuCaptureHomeControlsDesigner))]
    public partial class ZuCaptureHomeCtrls : UserControl
    {
        const Int32 DefaultHeight = 300;
        const Int32 DefaultWidth = 274;
        const Int32 NumberOfButtons = 3;

        public ZuCaptureHomeCtrls()
        {
            InitializeComponent();
            // Init must follow InitializeComponent because it adds panels to plControlsHolder and
            // sets Value on buttons that the designer code creates.
            this.Init();
        }

        private void Init()
        {
            // Enable double buffering
            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            this.DoubleBuffered = true;

            // Initial the size of the tabs
            this.Width = DefaultWidth;
            // This replaces the 274 by 266 size set in InitializeComponent.
            this.Height = DefaultHeight;

            // Initialise all the button rectangles
            panels = new List<NoFlickerPanel>();

            // Panels are added in the order Capture, Timelapse, Export, which matches indices 0, 1
            // and 2 used by the panel properties below.
            for (Int32 Count = 0; Count < NumberOfButtons; Count++)
            {
                NoFlickerPanel Panel = new NoFlickerPanel();
                Panel.Top = 0;
                Panel.Left = 0;
                Panel.Width = DefaultWidth;
                Panel.Height = DefaultHeight;
                Panel.BackColor = Color.Transparent;
                Panel.Visible = false;
                this.panels.Add(Panel);
                this.plControlsHolder.Controls.Add(Panel);
            }

            btnCapture.Value = CaptureHomeModes.Capture;
            btnExport.Value = CaptureHomeModes.Export;
            btnTimeLapse.Value = CaptureHomeModes.Timelapse;

            bgpCaptureHomeGroup.SelectedButtonChanged += new EventHandler<EventArgs>(bgpPainting_SelectedButtonChanged);
        }

        /// <summary>
        /// Wired to each button's Click and to the group's SelectedButtonChanged; when the group
        /// has no selected value it does nothing.
        /// </summary>
        void bgpPainting_SelectedButtonChanged(object sender, EventArgs e)
        {
            if (this.bgpCaptureHomeGroup.SelectedValue != null)
                this.CurrentMode = (CaptureHomeModes)this.bgpCaptureHomeGroup.SelectedValue;
        }

        public void SelectTool(ZuRoundButton clickedButton)
        {
            if (clickedButton != null)
            {
                // Assigns the field, not CurrentMode, so no panel is shown or hidden and
                // TabChanged is not raised; Value must hold a CaptureHomeModes.
                currentMode = (CaptureHomeModes)clickedButton.Value;
            }
        }

        public void SelectToolFromMousePoint(Point mousePos)
        {
            foreach (ZuRoundButton button in bgpCaptureHomeGroup.Controls)
            {
                // Bounds are relative to the group, so mousePos must be in the group's
                // coordinates; buttons with no Value are skipped.
                if (button.Bounds.Contains(mousePos))
                {
                    if (button.Value != null)
                    {
                        this.CurrentMode = (CaptureHomeModes)button.Value;
                    }
                }
            }
        }

        [System.ComponentModel.Category("Action")]
        public event EventHandler TabChanged;

        CaptureHomeModes currentMode;

        [System.ComponentModel.Category("ZuTabCtrl")]
        [System.ComponentModel.Description("Current Panel")]
        public CaptureHomeModes CurrentMode
        {
            get { return currentMode; }
            set
            {
                currentMode = value;

                if (this.Controls == null)
                    return;

                // Until Init has filled the list, the mode is stored but no panel is shown.
                if (this.panels.Count < NumberOfButtons)
                    return;

                this.SuspendLayout();

                // Hide all of the sub-controls
                foreach (Panel subControl in this.panels)
                {
                    subControl.Visible = false;
                }

                // Select the current panel based on the mode

                switch (currentMode)
                {
                    case CaptureHomeModes.Capture:
                        this.CapturePanel.Visible = true;
                        break;
                    case CaptureHomeModes.Timelapse:
                        this.TimeLapsePanel.Visible = true;
                        break;
                    case CaptureHomeModes.Export:
                        this.ExportFilmPanel.Visible = true;
                        break;
                    // Any other mode leaves every panel hidden.
                    default:
                        break;
                }

                // Raise the tab changed event
                if (TabChanged != null)
                    TabChanged(this, new EventArgs());

                // Layout resumes only after TabChanged handlers have run, and Refresh then
                // repaints at once.
                this.ResumeLayout();
                this.Refresh();
            }
        }

        /// <summary>
        /// Holds the three mode panels; Init replaces this instance with a new list.
        /// </summary>
        private List<NoFlickerPanel> panels = new List<NoFlickerPanel>();

        // Used to add the panel controls to the form
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
        public NoFlickerPanel CapturePanel { get { return this.panels[0]; } set { this.panels[0] = value; } }

        /// <summary>
        /// Each panel property indexes panels directly; its setter swaps only the list entry and
        /// leaves plControlsHolder's children as they were.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
        public NoFlickerPanel TimeLapsePanel { get { return this.panels[1]; } set { this.panels[1] = value; } }

        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
        public NoFlickerPanel ExportFilmPanel { get { return this.panels[2]; } set { this.panels[2] = value; } }

    }
}
