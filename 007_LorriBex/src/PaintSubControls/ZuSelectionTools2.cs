/*
 * Turns the designer-built buttons into events of this control, with the control itself as sender,
 * and exposes the transform toggle and tolerance slider as read-only state. Cut, copy, paste and
 * transform events pass null arguments, while the two flip events forward the button's click
 * arguments. The host can reset or set the transform button, enable groups of buttons, and show or
 * hide the tolerance panel.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace LorriBex.PaintSubControls
{
    public partial class ZuSelectionTools2 : UserControl
    {
        [Category("Action")]
        public event EventHandler TransformModeChanged;
        [Category("Action")]
        public event EventHandler CutClicked;
        [Category("Action")]
        public event EventHandler CopyClicked;
        [Category("Action")]
        public event EventHandler PasteClicked;
        [Category("Action")]
        public event EventHandler FlipHorizontalClicked;
        [Category("Action")]
        public event EventHandler FlipVerticalClicked;

        /// <summary>
        /// Reads the button's Selected flag, which changes on each Transform click, through
        /// UpdateTransformModeButton, or when EnableControls is called with enable true.
        /// </summary>
        public bool TransformModeEnabled
        {
            get
            {
                return btnTransform.Selected;
            }
        }

        /// <summary>
        /// The slider's range tops out at 255 from the designer.
        /// </summary>
        public int Tolerance
        {
            get { return csFillTolerance.Value; }
        }
        public ZuSelectionTools2()
        {
            InitializeComponent();
        }

        #region Button Click functions

        /// <summary>
        /// The toggle happens before the event fires, so handlers reading TransformModeEnabled see
        /// the new state.
        /// </summary>
        private void btnTransform_Click(object sender, EventArgs e)
        {
            btnTransform.Selected = !btnTransform.Selected;
            if (TransformModeChanged != null)
                TransformModeChanged(this, null);  
        }
        #endregion

        /// <summary>
        /// Paste follows enablePaste alone, so EnableControls(false, true) leaves only Paste
        /// clickable. Enabling also clears the transform selection without raising
        /// TransformModeChanged.
        /// </summary>
        public void EnableControls(bool enable, bool enablePaste)
        {
            btnTransform.Enabled = enable;
            btnCut.Enabled = enable;
            btnCopy.Enabled = enable;
            btnHorizontalFlip.Enabled = enable;
            btnVerticalFlip.Enabled = enable;
            btnPaste.Enabled = enablePaste;
            if (enable)
                btnTransform.Selected = false;
        }

        /// <summary>
        /// Sets the state without raising TransformModeChanged.
        /// </summary>
        public void UpdateTransformModeButton(bool selected)
        {
            btnTransform.Selected = selected;
        }

        private void btnCut_Click(object sender, EventArgs e)
        {
            if (CutClicked != null)
                CutClicked(this, null);
        }

        private void btnCopy_Click(object sender, EventArgs e)
        {
            if (CopyClicked != null)
                CopyClicked(this, null);
        }

        private void btnPaste_Click(object sender, EventArgs e)
        {
            if (PasteClicked != null)
                PasteClicked(this, null);
        }

        /// <summary>
        /// Shows the panel holding the slider and its value label.
        /// </summary>
        public void ShowTolerance()
        {
            zuTolerance.Visible = true;
        }

        public void HideTolerance()
        {
            zuTolerance.Visible = false;
        }

        /// <summary>
        /// The label is only refreshed here, on a user scroll.
        /// </summary>
        private void csFillTolerance_Scroll(object sender, ScrollEventArgs e)
        {
            lblTolerance.Text = csFillTolerance.Value.ToString();
        }

        private void btnHorizontalFlip_Click(object sender, EventArgs e)
        {
            if (FlipHorizontalClicked != null)
                FlipHorizontalClicked(this, e);
        }

        private void btnVerticalFlip_Click(object sender, EventArgs e)
        {
            if (FlipVerticalClicked != null)
                FlipVerticalClicked(this, e);
            
        }
    }
}
