using System;
using System.Windows;
using System.Windows.Controls;

namespace PrideNix.Controls.Uploading {
  /// <summary>
  /// Interaction logic for ZuUploadDetailsDlg.xaml
  /// </summary>
  public partial class ZuUploadDetailsDlg : UserControl {
    /// <summary>
    /// A title already stored on the project overrides the caller's filmTitle.
    /// </summary>
    public ZuUploadDetailsDlg(string filmTitle, bool forYouTube) {
      InitializeComponent();

      // Hook to Load so that can initialise the description.
      this.Loaded += ZuUploadDetailsDlg_Loaded;
       
      // If the film title is already known then ignore the value supplied by the caller. 
      if (string.IsNullOrWhiteSpace(ZuiOSLib.PrideNixProject.theProject.UploadFilmTitle)) {
        tbName.Text = filmTitle;
      } else {
        tbName.Text = ZuiOSLib.PrideNixProject.theProject.UploadFilmTitle;
      }

      // If not forYouTube, then there is no YouTube login to change
      if (!forYouTube) {
        btnChangeYouTubeLogin.Visibility = Visibility.Hidden;

        // If network version, then preset the tags with the licensee
        if (ZuiOSLib.ZuRegistration.NetworkedVersion) {
          // This licensee preset is replaced on Loaded if the project holds non-blank tags.
          tbTags.SetTagsText(ZuiOSLib.ZuRegistration.NetworkLicencedTo);
        } 
      }
      
      // Must match the comma EnteredTags splits on.
      tbTags.TokenDelimiter = ",";

      tbTags.ItemSourceUrl = PrideNix.Properties.Settings.Default.AllTagsJsonURL;
    }

    /// <summary>
    /// Runs after the constructor, so stored tags replace any preset made there.
    /// </summary>
    void ZuUploadDetailsDlg_Loaded(object sender, RoutedEventArgs e) {
      tbName.Focus();

      tbDescription.Text = ZuiOSLib.PrideNixProject.theProject.UploadFilmDescription;

      if (!string.IsNullOrWhiteSpace(ZuiOSLib.PrideNixProject.theProject.UploadFilmTags)) {
        tbTags.SetTagsText(ZuiOSLib.PrideNixProject.theProject.UploadFilmTags);
      }
    }

    public string EnteredTitle {
      get {
        return tbName.Text;
      }
    }

    public string EnteredDescription {
      get {
        return tbDescription.Text;
      }
    }

    public string[] EnteredTags {
      get {
        if (tbTags.Text != null) {
          // Empty entries are dropped ("a,,b," gives "a","b"), but spaces around a tag are kept.
          string[] tags = tbTags.Text.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

          return tags;
        } else {
          return new string[0];
        }
      }
    }

    public string Tags {
      get {
        return tbTags.Text;
      }
    }

    public event EventHandler OnChangeYouTubeDetails;

    private void btnChangeYouTubeLogin_Click(object sender, RoutedEventArgs e) {
      if (OnChangeYouTubeDetails != null) {
        OnChangeYouTubeDetails(this, null);
      }
    }
  }
}
