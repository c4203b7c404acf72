/*
 * Provides the contents of a dialog that exports the project as an MP4 video. Four size buttons
 * call Export with 360, 540, 720 or 1080. Export builds the output path from the film name and
 * folder, asks for confirmation before overwriting, hands the path and frame size to the project
 * exporter, and closes the hosting dialog. The browse button only changes the target folder.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.WindowsAPICodePack.Dialogs;
using ZuiOSLib;
namespace PrideNix.Controls
{
    /// <summary>
    /// Interaction logic for ZuExportFilm.xaml
    /// </summary>
    public partial class ZuExportFilm : UserControl
    {
        ZuWinProjectExporter projExprter;
        public ZuExportFilm(ZuWinProjectExporter projExprter, PrideNixProject exportProject)
        {
            InitializeComponent();
            btnExportSmall.Content = LC.gs("_Small_-_360p");
            btnExportMedium.Content = LC.gs("_Medium_-_540p");
            btnExportLarge.Content = LC.gs("_Large_-_720p");
            btnExportHuge.Content = LC.gs("_Huge_-_1080p");
            tbfilmName.Text = exportProject.ProjectDisplayName;
			tbSaveLocation.Text = PrideNixProject.FullPathToExportedVideosFolder;
            tbSaveLocation.TextWrapping = TextWrapping.NoWrap;
            // Places the caret at the end and scrolls to it so the end of a long save path stays
            // visible in the unwrapped box.
            tbSaveLocation.CaretIndex = tbSaveLocation.Text.Length;
            Rect rect = tbSaveLocation.GetRectFromCharacterIndex(tbSaveLocation.CaretIndex);
            tbSaveLocation.ScrollToHorizontalOffset(rect.Right);

            this.projExprter = projExprter;
        }
        private void btnExportSmall_Click(object sender, RoutedEventArgs e)
        {
            Export(360);
        }
        private void Export(int frameWidth)
        {
            string outputFilename = PrideNixProject.GetSafeFilename(tbfilmName.Text);
            string outputFullfilename = System.IO.Path.Combine(tbSaveLocation.Text, outputFilename);

            // Checks for an existing file under the .mp4 extension, whatever extension the safe
            // filename itself carries.
            if (System.IO.File.Exists(System.IO.Path.ChangeExtension(outputFullfilename, ".mp4")))
            {
                if (System.Windows.MessageBox.Show(LC.gs("_A_file_with_this_name_already_exists_would_you_like_to_overwrite_it?"), LC.gs("_File_Already_Exists"), MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                    return;
            }

			// The argument is used as the Size height; the width is the argument divided by
			// ProjectFrameRatio. For example, Export(720) with a ratio of 0.5625 gives 1280 by
			// 720.
			var size = new Size(frameWidth / PrideNixProject.theProject.TheInterfaceSettings.ProjectFrameRatio, frameWidth);

			// After the export call returns, the hosting window is closed; the cast requires this
			// control to be shown inside a ZuAlertView.
			projExprter.DoExport(outputFullfilename, size, ZuVCWrapper.FileExportFormats.MP4Video);

			((Dialogs.ZuAlertView)Window.GetWindow(this)).Close();
        }

		private void btnExportMedium_Click(object sender, RoutedEventArgs e)
        {
            Export(540);
        }

        private void btnExportLarge_Click(object sender, RoutedEventArgs e)
        {
            Export(720);
        }

        private void btnExportHuge_Click(object sender, RoutedEventArgs e)
        {
            Export(1080);
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            // The folder picker opens at the current save location; if the user cancels, the text
            // box keeps its value.
            using (CommonOpenFileDialog dialog = new CommonOpenFileDialog() { InitialDirectory = tbSaveLocation.Text })
            {
                dialog.IsFolderPicker = true;
                if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
                {
                    tbSaveLocation.Text = dialog.FileName;
                }
            }
        }
    }
}
