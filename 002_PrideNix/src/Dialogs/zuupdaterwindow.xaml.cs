/*
 * Lets the user download an update from a URL or act on one already on disk, then install it,
 * delete it or cancel. One constructor starts from the online check result and may begin
 * downloading at once, minimized; the other starts from a local file path. doDownload saves the
 * file asynchronously under a .tmp name in a temp folder. The progress handler updates the
 * progress bar and taskbar, and the completion handler renames the file back to its original
 * extension and then acts on the post-download option. A non-null downloadClient marks a download
 * in progress, and the loading flag keeps the constructors' checkbox setup from writing back to
 * the setting.
 */
namespace PrideNix.Dialogs
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Net;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Shell;
    using ZuiOSLib;

    /// <summary>
    /// A window that guides the user through a Zu update.
    /// </summary>
    public partial class ZuUpdaterWindow : Window
    {



        /// <summary>
        /// Holds the temp folder at first, then doDownload replaces it with the full .tmp file
        /// path, which the completion handler renames.
        /// </summary>
        String tempUpdateDownloadLocation;// path to the update the user may or may not end up downloading
        /// <summary>
        /// Extension taken from srcURL, e.g. ".msi" for a URL ending "PrideNix.msi"; the downloaded
        /// file gets it back after completion.
        /// </summary>
        String origExtenstion;
        /// <summary>
        /// Setting chkAutoDownload.IsChecked in the constructors raises Checked or Unchecked, and
        /// this flag makes those handlers skip the settings write until setup ends.
        /// </summary>
        Boolean loading = true;
        String srcURL;
        TaskbarItemInfo TaskbarItemInfo;
        /// <summary>
        /// Non-null only from the start of doDownload until the completion handler runs, so it
        /// serves both as the in-progress guard and as the handle for cancelling.
        /// </summary>
        WebClient downloadClient;
        /// <summary>
        /// Set once a local update file is known; btnDownload_Click_1 installs when this file
        /// exists and downloads otherwise.
        /// </summary>
        String downloadedUpdateFile;

        /// <summary>
        /// Show the window for eiher an available update or an update that is already downloaded.
        /// Call this ctor when an update is available online.
        /// </summary>
        /// <param name="ee">Info about the onlien update.</param>
        public ZuUpdaterWindow(ZuUpdateChecker.UpdateCheckCompleteEventArgs ee)
        {
            this.InitializeComponent();

            ZuUpdateChecker.UpdateInfo info = ee.UpdateInfo;

            srcURL = info.DownloadURL;

            tbVersion.Text = "PrideNix Version " + info.Version;

            tbVersion.Text = LC.gs("_Version_{0}_or_PrideNix_is_available_(you_have_version_{1})_would_you_like_to_download_the_update?", new Object[] { info.Version, ZuRegistration.Version });
            // Index 0 makes the completion handler restore the window and show the
            // ready-to-install message.
            cbPostDownloadOptions.SelectedIndex = 0;
            // Only the local-file constructor shows the reopen option.
            chkReopen.Visibility = Visibility.Hidden;
            displayRichText(info);

            // Downloads start automatically only when the user did not start the check and the
            // auto-download setting is on; the window is minimized while it runs.
            if (!ee.UserPrompted && InterfaceSettings.TheInterfaceSettings.AutomaticallyDownloadUpdates)
            {
                tbVersion.Text = LC.gs("_Version_{0}_of_PrideNix_is_available_(you_have_version_{1})_and_being_downloaded.", new Object[] { info.Version, ZuRegistration.Version });
                this.WindowState = WindowState.Minimized;
                this.doDownload();
            }
            else
            {
                tbVersion.Text = LC.gs("_Version_{0}_of_PrideNix_is_available_(you_have_version_{1})_would_you_like_to_download_the_update?", new Object[] { info.Version, ZuRegistration.Version });
            }
            chkAutoDownload.IsChecked = InterfaceSettings.TheInterfaceSettings.AutomaticallyDownloadUpdates;
            loading = false;
        }

        /// <summary>
        /// Present the window when an update has already been downloaded.  You don't have to download an update just because it has been
        /// found online, and you can not re-download it if it is available locally.
        /// </summary>
        /// <param name="pathToAlreadyDownloadedUpdate">The path where the update to PrideNix is.</param>
        /// <param name="updateVersion">The version of PrideNix this update is for.</param>
        public ZuUpdaterWindow(String pathToAlreadyDownloadedUpdate, String updateVersion)
        {

            this.InitializeComponent();
            // There is no URL here, so the Install button depends on downloadedUpdateFile
            // existing.
            srcURL = null;
            cbPostDownloadOptions.SelectedIndex = 0;
            downloadedUpdateFile = pathToAlreadyDownloadedUpdate;
            setReadyToInstallMessage(updateVersion);
            chkReopen.Visibility = Visibility.Visible;
            pbDowload.Visibility = Visibility.Hidden;
            cbPostDownloadOptions.Visibility = Visibility.Hidden;
            btnDownload.Content = "Install";
            btnDownload.IsEnabled = true;
            // The bar is hidden but set full, because the file is already present.
            pbDowload.Value = 100;
            cbPostDownloadOptions.IsEnabled = false;
            btnDelete.Visibility = Visibility.Visible;

            // This constructor has no online result, so release notes come from the stored update
            // info.
            ZuUpdateChecker.UpdateInfo info = ZuUpdateChecker.LastStoredUpdateInfo();
            displayRichText(info);

            chkAutoDownload.IsChecked = InterfaceSettings.TheInterfaceSettings.AutomaticallyDownloadUpdates;
            loading = false;
        }

        private void setReadyToInstallMessage(String updateVersion)
        {
            tbVersion.Text = LC.gs("_PrideNix_Version_{0}_has_been_downloaded_and_is_ready_to_install. Would you like to close PrideNix and install it now?", new Object[] { updateVersion, ZuRegistration.Version });
        }

        private void displayRichText(ZuUpdateChecker.UpdateInfo info)
        {
            // A header line with the version comes first, then each release note becomes one list
            // item, in the given order.
            releaseNotesVersion.Inlines.Add("PrideNix Version " + info.Version);
            foreach (string note in info.ReleaseNotes)
            {

                releaseNotesDisplayList.ListItems.Add(new ListItem(new Paragraph(new Run(note))));
            }
        }

        private void doDownload()
        {
            // A second call while a download is running returns without starting another.
            if (downloadClient != null)
                return;

            imgBackgroundSpinner.Visibility = Visibility.Visible;
            if (TaskbarItemInfo == null)
                TaskbarItemInfo = new TaskbarItemInfo();

            // The folder is the system temp path plus PrideNix\Updates and is created if it is
            // missing.
            tempUpdateDownloadLocation = Path.Combine(System.IO.Path.GetTempPath(), "PrideNix", "Updates");

            if (!Directory.Exists(tempUpdateDownloadLocation))
            {
                Directory.CreateDirectory(tempUpdateDownloadLocation);
            }

            // E.g. srcURL ending "/PrideNix.msi" gives ...\Updates\PrideNix.tmp here and ".msi" in
            // origExtenstion.
            tempUpdateDownloadLocation = Path.Combine(tempUpdateDownloadLocation, Path.ChangeExtension(Path.GetFileName(srcURL), ".tmp"));
            origExtenstion = Path.GetExtension(srcURL);

            downloadClient = new WebClient();
            downloadClient.DownloadProgressChanged += client_DownloadProgressChanged;
            downloadClient.DownloadFileCompleted += client_DownloadFileCompleted;

            try
            {
                // The call returns at once; progress and completion arrive through the two
                // handlers attached above.
                downloadClient.DownloadFileAsync(new Uri(srcURL), tempUpdateDownloadLocation);
            }
            catch (Exception)
            { }
            btnDownload.IsEnabled = false;
        }

        void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            double bytesIn = double.Parse(e.BytesReceived.ToString());
            double totalBytes = double.Parse(e.TotalBytesToReceive.ToString());
            // An unknown total, reported as -1, gives 0 rather than a division; 512 of 2048 bytes
            // gives 25.
            double percentage = totalBytes > 0 ? bytesIn / totalBytes * 100 : 0;

            this.pbDowload.Value = int.Parse(Math.Truncate(percentage).ToString());
            TaskbarItemInfo.ProgressState = TaskbarItemProgressState.Normal;
            TaskbarItemInfo.ProgressValue = pbDowload.Value;
        }

        void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // Cleared on every outcome, including cancel and error, so a later click can start a
            // new download.
            downloadClient = null;
            imgBackgroundSpinner.Visibility = Visibility.Hidden;
            TaskbarItemInfo.ProgressState = TaskbarItemProgressState.None;

            // On cancel or error the handler stops here, so the button keeps the disabled state
            // doDownload gave it.
            if (!e.Cancelled && e.Error == null)
            {
                if (File.Exists(tempUpdateDownloadLocation))
                {
                    // E.g. PrideNix.tmp becomes PrideNix.msi; an older file with that name is
                    // deleted first, because File.Move throws when the destination exists.
                    downloadedUpdateFile = Path.ChangeExtension(tempUpdateDownloadLocation, origExtenstion);
                    if (File.Exists(downloadedUpdateFile))
                    {
                        File.Delete(downloadedUpdateFile);
                    }

                    File.Move(tempUpdateDownloadLocation, downloadedUpdateFile);
                    File.Delete(tempUpdateDownloadLocation);

                }
                else
                {
                    return;
                }

                btnDownload.Content = "Install";
                btnDownload.IsEnabled = true;

                // Option 0 restores the window and shows the version read from the file, option 1
                // sets AutoInstallOnShutdown and closes, and option 2 only restores the window.
                switch (cbPostDownloadOptions.SelectedIndex)
                {
                    case 0:
                        this.WindowState = WindowState.Normal;
                        if (File.Exists(downloadedUpdateFile))
                        {
                            String updateVersion = ZuUpdateChecker.GetZu3DMSIVersion(downloadedUpdateFile);
                            setReadyToInstallMessage(updateVersion);
                        }
                        break;
                    case 1:
                        ZuUpdateChecker.AutoInstallOnShutdown = true;
                        Close();
                        break;
                    case 2:
                        this.WindowState = WindowState.Normal;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Raised with null event args after the install has been started and before the window
        /// closes.
        /// </summary>
        public event EventHandler ShutDownRequired;

      
        private void btnDownload_Click_1(object sender, RoutedEventArgs e)
        {
            // An existing downloaded file means install; otherwise the window minimizes and a
            // download starts.
            if (downloadedUpdateFile != null && File.Exists(downloadedUpdateFile))
            {
                ZuUpdateChecker.kickOffInstall(downloadedUpdateFile, chkReopen.IsChecked == true);
                if (ShutDownRequired != null)
                    ShutDownRequired(this, null);
                Close();
            }
            else
            {
                WindowState = WindowState.Minimized;
                doDownload();
            }
        }

        private void pbDowload_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {

        }

        private void chkAutoDownload_Checked(object sender, RoutedEventArgs e)
        {
            // The check state itself is written, so Checked and Unchecked share the same logic.
            if (!loading)
                InterfaceSettings.TheInterfaceSettings.AutomaticallyDownloadUpdates = chkAutoDownload.IsChecked == true;
        }

        private void chkAutoDownload_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!loading)
                InterfaceSettings.TheInterfaceSettings.AutomaticallyDownloadUpdates = chkAutoDownload.IsChecked == true;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Settings are saved on every close, whatever path led to it.
            PrideNix.Properties.Settings.Default.Save();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // After cancelling, the completion handler sees Cancelled and skips the rename.
            if (downloadClient != null)
                downloadClient.CancelAsync();
            Close();
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (File.Exists(downloadedUpdateFile))
            {
                // The file is deleted and the window closed only when the user answers Yes.
                if (MessageBox.Show(LC.gs("_Are_you_sure_you_want_to_delete_this_update_file?"), LC.gs("_Confirm_Delete"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    File.Delete(downloadedUpdateFile);
                    Close();
                }
            }
        }
    }
}
