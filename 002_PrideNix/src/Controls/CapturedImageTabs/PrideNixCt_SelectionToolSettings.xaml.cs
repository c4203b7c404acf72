/*
 * Settings panel for the drawing selection tool. Each button forwards one selection operation
 * (copy, cut, paste, delete, flip) to the project. A tolerance editor is shown and loaded from the
 * project only for the magic wand mode, and its edits are written back to the project.
 */
using System.Windows;
using System.Windows.Controls;
using ZuiOSLib;

namespace PrideNix.Controls.CapturedImageTabs
{
    /// <summary>
    /// Interaction logic for PrideNixCt_SelectionToolSettings.xaml
    /// </summary>
    public partial class ZuSelectionToolSettings : UserControl
    {
        public ZuSelectionToolSettings()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The tolerance is read from the project before the editor is shown, and only in MagicWand
        /// mode; every other mode hides the editor.
        /// </summary>
        public void LoadCurrentSettings(DrawingSelectionMode mode)
        {
            if (mode == DrawingSelectionMode.MagicWand)
            {
                ndSelectionTolerance.Value = PrideNixProject.theProject.GetMagicWandTolerance();
                ndSelectionTolerance.Visibility = Visibility.Visible;
            }
            else
            {
                ndSelectionTolerance.Visibility = Visibility.Collapsed;
            }
        }

        private void btnCopy_Click(object sender, RoutedEventArgs e)
        {
            PrideNixProject.theProject.UserCopyCurrentSelection();
        }

        private void btnCut_Click(object sender, RoutedEventArgs e)
        {
            PrideNixProject.theProject.UserCutCurrentSelection();
        }

        private void btnPaste_Click(object sender, RoutedEventArgs e)
        {
            PrideNixProject.theProject.UserPasteCurrentSelection();
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            PrideNixProject.theProject.UserDeleteCurrentSelection();
        }

        private void btnFlipHorizontal_Click(object sender, RoutedEventArgs e)
        {
            PrideNixProject.theProject.UserFlipHoriztonallyCurrentSelection();
        }

        private void btnFlipVertical_Click(object sender, RoutedEventArgs e)
        {
            PrideNixProject.theProject.UserFlipVerticallyCurrentSelection();
        }

        private void ndSelectionTolerance_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // An empty editor sends nothing. A set value is cast to byte before it reaches the
            // project, so tolerance is carried as 0–255.
            if (ndSelectionTolerance.Value.HasValue)
			{
                PrideNixProject.theProject.UserChangeMagicWandTolerance((byte)ndSelectionTolerance.Value.Value);
			}
        }
    }
}
