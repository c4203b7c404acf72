using System.Drawing;
using System.Windows.Forms;

namespace LorriBex
{
    /// <summary>
    /// Panel framed by the nine-slice bevel images of BeveledPanel; the back colour may be
    /// transparent so the frame sits on whatever is behind it.
    /// </summary>
    public class ZuBeveledPanel : NoFlickerPanel
    {
        public ZuBeveledPanel()
        {
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            ZuBackground.DrawImages(BeveledPanel.ResourceManager, e.Graphics, "beveledpanel", Width, Height);
            base.OnPaint(e);
        }
    }
}
