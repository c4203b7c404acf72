/*
 * Shows a splash window whose version and licence details come from the registration check, and
 * sets the main window's title when the main window loads. The single instance lives in a static
 * field; Show and Close run on the dispatcher the caller passes in, and Close clears the field so
 * a later Show creates a new window.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace PrideNix.Dialogs
{
    /// <summary>
    /// Interaction logic for ZuSplashScreen.xaml
    /// </summary>
    public partial class ZuSplashScreen : Window
    {
        private static ZuSplashScreen splash;

        public static void ShowSplashScreen(System.Windows.Threading.Dispatcher d)
        {
            d.Invoke(() => 
            {
                splash = new ZuSplashScreen();
                splash.Show();
            });
        }

        public static void CloseSplashScreen(System.Windows.Threading.Dispatcher d)
        {
            d.Invoke(() => 
            {
                if (splash != null) splash.Close();
            });

            // Invoke is synchronous, so the window is already closed by the time the field is
            // cleared.
            splash = null;
        }

        private ZuSplashScreen()
        {
            {
                try
                {
                    InitializeComponent();
                }
                catch (Exception ex)
                {
                    // A markup failure is only shown to the user, and the rest of the constructor
                    // still runs.
                    MessageBox.Show(ex.Message);
                }
               
                string license = null; 
                // This call fills the ZuRegistration state that the rest of the constructor reads.
                ZuiOSLib.ZuRegistration.CheckIfRegistered(ref license);

                string version = String.Format(ZuiOSLib.LocalizeTools.GetString("Version") + " {0} ({1})", ZuiOSLib.ZuRegistration.Version, ZuiOSLib.ZuRegistration.MProduct);
                var licencee = ZuiOSLib.LocalizeTools.GetString("_Unregistered_Software");

                if (ZuiOSLib.ZuRegistration.Registered)
                {
                    licencee = ZuiOSLib.ZuRegistration.LicencedTo;

                    // A networked licence shows the network licensee in place of the local one.
                    if (ZuiOSLib.ZuRegistration.NetworkedVersion == false)
                        licencee = ZuiOSLib.ZuRegistration.LicencedTo;
                    else
                        licencee = ZuiOSLib.ZuRegistration.NetworkLicencedTo;
                }
                else
                {
                    lblCaption.Visibility = Visibility.Hidden;
                }

                lblLicencedTo.Content = licencee;
                lblVersion.Content = version; 

                string title = "PrideNix M " + version;
                if (ZuiOSLib.ZuRegistration.NetworkedVersion) 
                    title += " | " + ZuiOSLib.LC.gs("_Registered_to:") + " " + licencee; 

                if (ZuiOSLib.ZuRegistration.Registered)
                {
                    // && binds tighter than ||, so this is true when ExpiryDate is set, or when
                    // NetworkExpireDate is set and not DateTime.MinValue.
                    if (ZuiOSLib.ZuRegistration.ExpiryDate != null || ZuiOSLib.ZuRegistration.NetworkExpireDate != null && ZuiOSLib.ZuRegistration.NetworkExpireDate != DateTime.MinValue)
                    {
                        // With fewer than 20 days left the title shows the count, for example " |
                        // Days remaining: 12"; otherwise it shows the full expiry date, using the
                        // local expiry date for non-networked licences and the network date for
                        // networked ones.
                        if (ZuiOSLib.ZuRegistration.LicenceDaysLeft() < 20 ) title += " | " + ZuiOSLib.LC.gs("Days remaining: ") + ZuiOSLib.ZuRegistration.LicenceDaysLeft();
                        else if(ZuiOSLib.ZuRegistration.NetworkedVersion == false)
                            title += " | " + ZuiOSLib.LC.gs("Licence expires: ") + ZuiOSLib.ZuRegistration.ExpiryDate.Value.ToLongDateString();
                        else
                            title += " | " + ZuiOSLib.LC.gs("Licence expires: ") + ZuiOSLib.ZuRegistration.NetworkExpireDate.Value.ToLongDateString();
                    }
                }

                // Application.Current.MainWindow must already be set when the splash is built, and
                // the title is applied only if that window raises Loaded after this point.
                Application.Current.MainWindow.Loaded += (o, e) =>
                {
                    Application.Current.MainWindow.Title = title; 
                };
            }
        }
    }
}
