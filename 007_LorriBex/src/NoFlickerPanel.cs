using System.Windows.Forms;

namespace LorriBex
{
    /// <summary>
    /// acts like a normal panel, but double buffered to avoid flicker (as NoFlickerFlowlayoutPanel)
    /// </summary>
    public class NoFlickerPanel : Panel
    {
        public NoFlickerPanel()
        {
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.ResizeRedraw, true);
            this.DoubleBuffered = true;
        }
    }
}
