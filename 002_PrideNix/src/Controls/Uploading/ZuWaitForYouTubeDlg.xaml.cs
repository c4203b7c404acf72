/*
 * Fetches YouTube credentials in the background, then records whether authorisation succeeded and
 * closes the hosting alert window.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace PrideNix.Controls.Uploading {
  /// <summary>
  /// Interaction logic for ZuWaitForYouTubeDlg.xaml
  /// </summary>
  public partial class ZuWaitForYouTubeDlg : UserControl {
    public ZuWaitForYouTubeDlg(string username, ZuYouTubeUpload.UploadVideo youTubeVidUpload) {
      InitializeComponent(); 
      // Off the UI thread, so UI work goes through Dispatcher.Invoke.
      Task.Factory.StartNew(async () => {
        try {  
          await youTubeVidUpload.GetCredential(username); 
        } catch (Exception ex) {
          Dispatcher.Invoke(() => {
            MessageBox.Show(ex.Message);
          });
        }
        // Also runs after a caught failure, so the window still closes.
        Dispatcher.Invoke(() => {
          worked = youTubeVidUpload.Authorised;
          ((PrideNix.Dialogs.ZuAlertView)Window.GetWindow(this)).Close();
        });
      });
    } 

    /// <summary>
    /// False until the background task copies Authorised into it.
    /// </summary>
    bool worked = false;
    public bool Worked {
      get {
        return worked;
      }
    }
  }
}
