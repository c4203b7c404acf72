/*
 * Progress bar drawn by clipping rather than by a built-in bar. The filled width is a percentage
 * of the control's current width. UpdateSize resizes the fill clip, a 1-pixel inset inner clip and
 * an outer shadow rectangle to match. It reruns whenever the control is resized and whenever
 * SetValue stores a new percentage.
 */
using System.Windows;
using System.Windows.Controls;

namespace PrideNix.Controls
{
    /// <summary>
    /// Interaction logic for ZuProgressBar.xaml
    /// </summary>
    public partial class ZuProgressBar : UserControl
    {
        /// <summary>
        /// Fill percentage; UpdateSize divides it by 100, so 0 to 100 covers empty to full.
        /// </summary>
        private int curVal = 0;

        public ZuProgressBar()
        {
            InitializeComponent();
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            UpdateSize(sizeInfo.NewSize);
        }

        public void SetValue(int val)
        {
            if (val < 0)
                val = 0;
            curVal = val;
            UpdateSize(this.RenderSize);
        }

        public void UpdateSize(Size ctrlSize)
        {
            Size newSize = ctrlSize;
            // Example: a 200-wide control at 25 percent gives a fill width of 50.
            newSize.Width = ctrlSize.Width * (curVal / 100.0);

            // The fill is never narrower than twice the corner radius, so the rounded ends keep
            // their shape; with RadiusX 4 even 0 percent shows 8 units.
            if (newSize.Width < clipRect.RadiusX * 2)
                newSize.Width = clipRect.RadiusX * 2;

            clipRect.Rect = new Rect(newSize);
            Rect rInner = clipRect.Rect;
            // Shrinks by 1 on every side, so a 50 by 20 fill gives an inner rectangle at (1,1)
            // sized 48 by 18.
            rInner.Inflate(-1, -1);
            clipRect2.Rect = rInner;
            // The shadow spans the whole control plus 10 on each side, whatever the value.
            shadOuterRect.Rect = new Rect(-10, -10, ctrlSize.Width + 20, ctrlSize.Height + 20);
        }
    }
}
