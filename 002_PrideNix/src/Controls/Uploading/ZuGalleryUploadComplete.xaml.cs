/*
 * Shows the address of an uploaded gallery film as a link and opens it through the shell when
 * clicked, keeping the address in a field for the click handler.
 */
namespace PrideNix.Controls.Uploading
{
    using System.Windows.Controls;
    using System.Windows;
    using ZuiOSLib;
    using Microsoft.WindowsAPICodePack.Shell;

    /// <summary>
    /// Interaction logic for ZuGalleryUploadComplete.xaml
    /// </summary>
    public partial class ZuGalleryUploadComplete : UserControl
    {
        string filmUrl = "";
        /// <summary>
        /// The handler is attached in code after InitializeComponent, so the link element exists
        /// when Content and Click are set.
        /// </summary>
        public ZuGalleryUploadComplete(string filmLink)
        {
            InitializeComponent();
            this.filmUrl = filmLink;
            this.lnkGalleryFilmLink.Content = filmLink;
            lnkGalleryFilmLink.Click += LnkGalleryFilmLink_Click;
        }

        private void LnkGalleryFilmLink_Click(object sender, RoutedEventArgs e)
        {
            // Process.Start with an address hands it to the system's default handler.
            System.Diagnostics.Process.Start(this.filmUrl);
        }
    }
}
