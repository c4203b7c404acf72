/*
 * Displays a network licence expiry notice with the licence days left, plus a link to a fixed web
 * page.
 */
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;

namespace PrideNix.Controls.Registration {
  /// <summary>
  /// Interaction logic for ZuNetworkLicenceExpire.xaml
  /// </summary>
  public partial class ZuNetworkLicenceExpire : UserControl {
    public ZuNetworkLicenceExpire() {
      InitializeComponent();
      // Must follow InitializeComponent, which creates the label.
      lblTrialDaysLeft.Content = ZuiOSLib.ZuRegistration.LicenceDaysLeft();
    }

    private void lnkWebsite_Click(object sender, RoutedEventArgs e) {
      System.Diagnostics.Process.Start("http://www.animation-vendor.example");
    }
  }
}
