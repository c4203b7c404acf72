using System.ComponentModel;
using System.Drawing;

namespace LorriBex
{
    /// <summary>
    /// A ZuToolBtnBlue twice as tall, for the main tool of a palette (70x108).
    /// </summary>
    public class ZuBiggerBlueToolBtn : ZuToolBtnBlue
    {
        public ZuBiggerBlueToolBtn()
        {
        }
        public ZuBiggerBlueToolBtn(IContainer container) : base(container)
        {
        }

        protected override void Init()
        {
            base.Init();
            Width = 70;
            Height = 108;
            MultiModeArrowPos = new Point(Width - 10, Height - 10);
        }
    }
}
