using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PrideNix.Controls.Uploading {
  /// <summary>
  /// Interaction logic for ZuGalleryDetails.xaml
  /// </summary>
  public partial class ZuGalleryDetails : UserControl {
    /// <summary>
    /// Stored settings win and registration only fills blanks. Author falls back to the licensee
    /// only for standalone, school only for networked, so one field may stay empty.
    /// </summary>
    public ZuGalleryDetails() {
      InitializeComponent();

      // Attempt to get the author from the settings File.  If nothing is there, then get
      // this from the Registration (not for the networked version).
      if (string.IsNullOrWhiteSpace(ZuiOSLib.PrideNixProject.theProject.TheInterfaceSettings.UploadAuthor)) {
        if (!ZuiOSLib.ZuRegistration.NetworkedVersion) {
          tbAuthor.Text = ZuiOSLib.ZuRegistration.LicencedTo;
        }
      } else {
        tbAuthor.Text = ZuiOSLib.PrideNixProject.theProject.TheInterfaceSettings.UploadAuthor;
      }


      // Attempt to get the school from the settings File.  If nothing is there, then get
      // this from the Registration (networked version only).
      if (string.IsNullOrWhiteSpace(ZuiOSLib.PrideNixProject.theProject.TheInterfaceSettings.UploadSchool)) {
        if (ZuiOSLib.ZuRegistration.NetworkedVersion) {
          tbSchool.Text = ZuiOSLib.ZuRegistration.NetworkLicencedTo; 
        }
      } else {
        tbSchool.Text = ZuiOSLib.PrideNixProject.theProject.TheInterfaceSettings.UploadSchool; 
      }

      // Email has no registration fallback and may stay empty.
      tbEmailAddress.Text = ZuiOSLib.PrideNixProject.theProject.TheInterfaceSettings.UploadEmail;
    }

    /// <summary>
    /// Blank fields are written back too; a blank stored value makes the constructor fall back to
    /// registration again next time.
    /// </summary>
    public void SaveDetails() {
      ZuiOSLib.PrideNixProject.theProject.TheInterfaceSettings.UploadAuthor = tbAuthor.Text;
      ZuiOSLib.PrideNixProject.theProject.TheInterfaceSettings.UploadSchool = tbSchool.Text;
      ZuiOSLib.PrideNixProject.theProject.TheInterfaceSettings.UploadEmail = tbEmailAddress.Text;

      ZuiOSLib.PrideNixProject.theProject.TheInterfaceSettings.Save();
    }

    public string EnteredAuthor {
      get {
        return tbAuthor.Text;
      }
    }

    public string EnteredSchool {
      get {
        return tbSchool.Text;
      }
    }

    public string EnteredEmail {
      get {
        return tbEmailAddress.Text;
      }
    }
  }
}
