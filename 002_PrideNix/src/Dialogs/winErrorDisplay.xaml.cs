/*
 * Shows an exception's log text and lets the user pick, in cbAction, whether to email the log with
 * name, email address and message and close, just close, or end the process. Passing a title
 * disables that choice, leaving the first action. The name box is prefilled with the licence
 * holder when one is known.
 */
namespace PrideNix.Dialogs
{
  using System;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Controls.Primitives;

  public partial class winErrorDisplay : Window
  {
    public winErrorDisplay(Exception ex, string title = null)
    {
      InitializeComponent();
      tbError.IsReadOnly = true;
      if (null != ex) tbError.Text = ZuiOSLib.ErrorLog.CreateErrorLog(ex, null);
      cbAction.SelectedIndex = 0;
      if (null != title)
      {
        lblTitle.Text = title;
        cbAction.IsEnabled = false;
      }
      if (ZuiOSLib.ZuRegistration.NetworkedVersion)
      {
        tbName.Text = ZuiOSLib.ZuRegistration.NetworkLicencedTo;
      }
      else if (ZuiOSLib.ZuRegistration.Registered)
      {
        tbName.Text = ZuiOSLib.ZuRegistration.LicencedTo;
      }
    }

    private void btnSend_Click(object sender, RoutedEventArgs e)
    {
      if (cbAction.SelectedIndex == 0)
      {
        ZuiOSLib.ErrorLog.EmailLogFile(true, tbName.Text, tbEmail.Text, tbMessage.Text);
      }
      if (cbAction.SelectedIndex == 0 || cbAction.SelectedIndex == 1)
        Close();
      if (cbAction.SelectedIndex == 2)
      {
        // Index 2 ends the process at once, without closing this window first.
        System.Diagnostics.Process.GetCurrentProcess().Kill();
      }
    }

    private void btnViewErrorLog_Click(object sender, RoutedEventArgs e)
    {
      var path = ZuiOSLib.ErrorLog.GetLogFilePath();
      if (System.IO.File.Exists(path))
      {
        // Started by file path only, so the log opens in whatever program the system picks for
        // that path.
        var proc = new System.Diagnostics.Process
        {
          StartInfo = new System.Diagnostics.ProcessStartInfo
          {
            FileName = path
          }
        };

        proc.Start();


      }
    }
  }
}
