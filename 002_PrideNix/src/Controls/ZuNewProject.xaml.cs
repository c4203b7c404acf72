/*
 * Form for creating a project that collects a name and a parent folder. The constructor seeds the
 * folder from a shared interface setting. If that setting is unset or names a missing folder, it
 * uses "PrideNix Projects" under the user's Documents folder. Location edits, whether typed or
 * picked with the folder browser, are copied back to that setting so the next form starts there.
 * The name box takes focus once the control has loaded.
 */
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.IO;
using ZuiOSLib;

namespace PrideNix.Controls
{
    /// <summary>
    /// Interaction logic for ZuNewProject.xaml
    /// </summary>
    public partial class ZuNewProject : UserControl
    {
        public ZuNewProject()
        {
            InitializeComponent();
            string savePath = InterfaceSettings.TheInterfaceSettings.SaveToLocation;
            if(savePath==null || !Directory.Exists(savePath))
            {
                // Only the path is built and shown here; the fallback folder is not created.
                savePath = System.IO.Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.Personal), "PrideNix Projects");
            }
            tbLocation.Text = savePath;

            // Focus is deferred to Loaded because the text box can take keyboard focus only once
            // the control is in a displayed window.
            this.Loaded += ZuNewProject_Loaded;
        }

        void ZuNewProject_Loaded(object sender, RoutedEventArgs e)
        {
            tbProjectName.Focus();
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            using (CommonOpenFileDialog theFileDialog = new CommonOpenFileDialog())
            {
                theFileDialog.InitialDirectory = tbLocation.Text;
                // In folder-picker mode the dialog's FileName holds the chosen directory path.
                theFileDialog.IsFolderPicker = true;
                if (theFileDialog.ShowDialog() == CommonFileDialogResult.Ok)
                {
                    tbLocation.Text = theFileDialog.FileName;
                }
            }
        }

        public string ProjectName
        {
            get { return tbProjectName.Text; }
            set
            {
                tbProjectName.Text = value;
            }
        }

        public string SaveLocation
        {
            get { return tbLocation.Text; }
            set { tbLocation.Text = value; }
        }

        /// <summary>
        /// Copies the location text into the shared setting on each change, including values set
        /// through SaveLocation or the browse dialog.
        /// </summary>
        private void tbLocation_TextChanged(object sender, TextChangedEventArgs e)
        {
            InterfaceSettings.TheInterfaceSettings.SaveToLocation = tbLocation.Text;
        }
    }
}
