/*
 * A FlowLayoutPanel whose constructor turns on double buffering and all-painting-in-WM_PAINT, so
 * laying out and resizing its children repaint without flicker. ResizeRedraw repaints the whole
 * panel on every size change.
 */
using System.Windows.Forms;
using System.ComponentModel;

namespace LorriBex
{
    /// <summary>
    /// acts like normal flowlayout panel, but double buffered to avoid flicker
    /// </summary>
    public class NoFlickerFlowlayoutPanel : FlowLayoutPanel
    {
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        IContainer components;
        public NoFlickerFlowlayoutPanel()
        {
            InitializeComponent();
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.ResizeRedraw, true);
            this.DoubleBuffered = true;
        }
    }
}
