/*
 * Displays a licence-expired notice whose link opens a fixed web page.
 */
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;


namespace PrideNix.Controls.Registration {
  /// <summary>
  /// Interaction logic for ZuLicenceExpired.xaml
  /// </summary>
  public partial class ZuLicenceExpired : UserControl {
    public ZuLicenceExpired() {
      InitializeComponent();
    }

    private void lnkWebsite_Click(object sender, RoutedEventArgs e) {
      // Process.Start with a URL uses the shell, so the default browser opens it.
      System.Diagnostics.Process.Start("http://www.animation-vendor.example");
    }
  }
}
