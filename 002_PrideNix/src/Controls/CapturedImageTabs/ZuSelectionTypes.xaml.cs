/*
 * A toolbar of three selection buttons (rectangle, lasso and magic wand) where only one is
 * highlighted at a time. Each click handler marks its own button selected and the other two
 * unselected. It then reports that button's image and matching selection mode through
 * ButtonPressed, so a listener can show the chosen tool icon and switch the drawing selection
 * mode.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using LorriBex;

namespace PrideNix.Controls.CapturedImageTabs
{
    /// <summary>
    /// Interaction logic for ZuSelectionTypes.xaml
    /// </summary>
    public partial class ZuSelectionTypes : UserControl
    {
        /// <summary>
        /// An optional listener that receives the clicked button's image source and its mode. When
        /// it is null, clicks still update the highlighting but nothing else is told.
        /// </summary>
        public Action<BitmapSource, ZuiOSLib.DrawingSelectionMode> ButtonPressed;

        public ZuSelectionTypes()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The three handlers differ only in which button they select and which mode they report.
        /// Adding a button means clearing it in every other handler too.
        /// </summary>
        private void btnRectangleSelect_Click(object sender, RoutedEventArgs e)
        {
            this.btnLassoSelect.Selected = false;
            this.btnMagicWandSelect.Selected = false;
            this.btnRectangleSelect.Selected = true;

            // The cast assumes each button's Content is an Image whose Source is a BitmapSource.
            // Any other content makes the cast throw.
            if(this.ButtonPressed != null)
                this.ButtonPressed((BitmapSource)((Image)this.btnRectangleSelect.Content).Source, ZuiOSLib.DrawingSelectionMode.Rectangle);
        }

        private void btnLassoSelect_Click(object sender, RoutedEventArgs e)
        {
            this.btnLassoSelect.Selected = true;
            this.btnMagicWandSelect.Selected = false;
            this.btnRectangleSelect.Selected = false;

            if(this.ButtonPressed != null)
                this.ButtonPressed((BitmapSource)((Image)this.btnLassoSelect.Content).Source, ZuiOSLib.DrawingSelectionMode.Lasso);
        }

        private void btnMagicWandSelect_Click(object sender, RoutedEventArgs e)
        {
            this.btnLassoSelect.Selected = false;
            this.btnMagicWandSelect.Selected = true;
            this.btnRectangleSelect.Selected = false;

            if(this.ButtonPressed != null)
                this.ButtonPressed((BitmapSource)((Image)this.btnMagicWandSelect.Content).Source, ZuiOSLib.DrawingSelectionMode.MagicWand);
        }
    }
}
