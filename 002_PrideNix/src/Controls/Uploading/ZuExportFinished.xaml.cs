/*
 * A panel shown after a film export that offers to play the exported file, open its folder, or
 * upload it to YouTube or the gallery. The YouTube path has three steps: check that the file can
 * be opened, run a login dialog, then on success collect title, description and tags and start the
 * upload. Its progress is routed to a background task entry. The gallery path uses one alert
 * dialog in two stages, swapping the details form for an author form and back, and starts an
 * asynchronous upload from the second stage. Both upload paths validate the entered details with
 * the same method.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using LorriBex;
using PrideNix.Dialogs;
using ZuiOSLib;
using ZuYouTubeUpload;
using System.IO;
using System.ComponentModel;
using PrideNix.MyFilms;
using System.Diagnostics;
using PrideNix.MyFilms.Gallery;
using System.Windows.Media.Effects;
using Microsoft.Win32;
using System.Security.Principal;
using System.Windows.Threading;
using System.Globalization;

namespace PrideNix.Controls.Uploading
{
    /// <summary>
    /// Interaction logic for ZuExportFinished.xaml
    /// </summary>
    public partial class ZuExportFinished : UserControl
    {
        /// <summary>
        /// Path of the exported file. Every button acts on it, and it is only read after
        /// construction.
        /// </summary>
        string expFilePath = null;
        /// <summary>
        /// The exported project, whose display name seeds the default upload title.
        /// </summary>
        ZuiOSLib.PrideNixProject exportProject;

        public ZuExportFinished(string exportedFilePath, ZuiOSLib.PrideNixProject exportProject)
        {
            expFilePath = exportedFilePath;
            this.exportProject = exportProject;
            InitializeComponent();

            // For the exact culture zh-CN, both upload buttons are hidden and the panel is
            // shortened to 220, leaving only the watch and folder actions.
            if (CultureInfo.CurrentCulture.Name == "zh-CN")
            {
                this.btnUploadToYouTube.Visibility = Visibility.Hidden;
                this.btnUploadToPrideNix.Visibility = Visibility.Hidden;
                this.Height = 220;
            }
        }

        private void btnWatch_Click(object sender, RoutedEventArgs e)
        {
            // Checks that the file exists first, so a deleted or moved export shows a message
            // instead of an exception from Process.Start, which opens the file with its associated
            // program.
            if (File.Exists(expFilePath))
            {
                Process.Start(expFilePath);
            }
            else
            {
                MessageBox.Show(LC.gs("_Sorry_this_video_file_cannot_be_found_please_try_exporting_again."), LC.gs("_File_not_found"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnOpenFolder_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(System.IO.Path.GetDirectoryName(expFilePath));
        }

        /// <summary>
        /// Checks tags, then description, then title. Each empty field is painted yellow and each
        /// filled one white, so every field is re-marked on each call. Each failed check overwrites
        /// the message, so with all three empty the title message is the one returned. Returns true
        /// with an empty errMess when nothing failed.
        /// </summary>
        private bool verfiyUploadDetailsComplete(ZuUploadDetailsDlg ucUpload, out string errMess)
        {
            string mess = "";
            bool showErr = false;
            if (ucUpload.EnteredTags == null || ucUpload.EnteredTags.Length == 0)
            {
                ucUpload.tbTags.Background = Brushes.Yellow;
                mess = LC.gs("Please enter some tags for your film.");
                showErr = true;
            }
            else
            {
                ucUpload.tbTags.Background = Brushes.White;
            }
            if (String.IsNullOrWhiteSpace(ucUpload.EnteredDescription))
            {
                ucUpload.tbDescription.Background = Brushes.Yellow;
                showErr = true;
                mess = LC.gs("Please enter a description for your film.");
            }
            else
            {
                ucUpload.tbDescription.Background = Brushes.White;
            }

            if (String.IsNullOrWhiteSpace(ucUpload.EnteredTitle))
            {
                ucUpload.tbName.Background = Brushes.Yellow;
                showErr = true;
                mess = LC.gs("Please enter a tile for your film.");
            }
            else
            {
                ucUpload.tbName.Background = Brushes.White;
            }
            if (showErr)
            {
                errMess = mess;
            }
            else
            {
                errMess = "";
            }
            return showErr == false;
        }

        private void btnUploadToYouTube_Click(object sender, RoutedEventArgs e)
        {
            // firstly check our file can be opened
            try
            {
                // Opening the file and closing it at once is only a probe. If it is missing or
                // held by another program, the user sees a message and no login starts.
                using (FileStream fs = new FileStream(expFilePath, FileMode.Open))
                {
                }
            }
            catch (Exception)
            {
                MessageBox.Show(System.String.Format(LC.gs("Can not access file {0}.") + Environment.NewLine + LC.gs("Is it open in another program?"), expFilePath), LC.gs("Cannot access file"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            // The current Windows account name is the username given to the login dialog.
            string username = WindowsIdentity.GetCurrent().Name;
            this.InitYouTubeLogin(username);
        }

        private void InitYouTubeLogin(string username)
        {
            // A new uploader is made for each login. The same instance goes to the wait dialog
            // and, if it reports success, on to ContinueYouTubeUpload.
            ZuYouTubeUpload.UploadVideo youTubeUploader = new ZuYouTubeUpload.UploadVideo();
            PrideNix.Controls.Uploading.ZuWaitForYouTubeDlg ucWaitForYouTube = new ZuWaitForYouTubeDlg(username, youTubeUploader);
            PrideNix.Dialogs.ZuAlertView av = new ZuAlertView(LC.gs("_Login_to_YouTube"), ucWaitForYouTube, ZuAlertView.AlertButtons.Cancel,ZuAlertView.DialogPosition.CenterScreen, false, false);

            // The outcome is read only when the dialog closes. The wait dialog's Worked flag
            // decides between continuing and a failure message.
            av.Closed += delegate(object ass, EventArgs aee)
            {
                if(ucWaitForYouTube.Worked)
                {
                    ContinueYouTubeUpload(youTubeUploader);
                }
                else
                {
                    MessageBox.Show(LC.gs("_Login_to_YouTube_failed"));
                }
            };

            av.Show();
        }

        private void ContinueYouTubeUpload(ZuYouTubeUpload.UploadVideo youTubeUploader)
        {
            string titleDefault = exportProject.ProjectDisplayName;
            // Passes true for the YouTube form of the details control; the gallery path passes
            // false.
            PrideNix.Controls.Uploading.ZuUploadDetailsDlg ucUpload = new ZuUploadDetailsDlg(titleDefault, true);

            PrideNix.Dialogs.ZuAlertView av = new ZuAlertView(LC.gs("_Upload_to_YouTube"), ucUpload,ZuAlertView.AlertButtons.OKandCancel, ZuAlertView.DialogPosition.CenterScreen, false, false);
            // Changing YouTube details closes this dialog and restarts login with a new uploader.
            // The username is the account name plus the current tick count, so it differs from any
            // earlier one.
            ucUpload.OnChangeYouTubeDetails += delegate(object ss, EventArgs ea)
            {
                string newUsername = WindowsIdentity.GetCurrent().Name;
                newUsername = newUsername + DateTime.Now.Ticks;
                av.Close();
                InitYouTubeLogin(newUsername);
            };
            av.OKBtnClicked += delegate(object s, CancelEventArgs ee)
            {
                string mess = "";
                // Invalid details set Cancel to keep the dialog open and show the message in the
                // form's error label.
                if (!verfiyUploadDetailsComplete(ucUpload, out mess))
                {
                    ucUpload.lblError.Content = mess;
                    ee.Cancel = true;
                    return;
                }
                else
                {
                    // A background task entry mirrors the upload. It is started here, advanced by
                    // progress percentages, and completed on either success or failure.
                    ZuBackgroundTaskReporter.ReportingTask task = ZuBackgroundTaskReporter.TheTaskReporter.AddNewTask(LC.gs("_Uploading_to_YouTube"), LC.gs("_Uploading_your_film_to_YouTube.com"));
                    task.TaskStarted();
                    task.OnTaskCancelled += delegate(object sc, ZuBackgroundTaskReporter.BackgroundTaskEventArgs ec)
                    {
                    };

                    youTubeUploader.UploadProgressChanged += delegate(object s1, System.ComponentModel.ProgressChangedEventArgs e1)
                    {
                        task.TaskProgressChanged(e1.ProgressPercentage);
                    };

                    youTubeUploader.UploadComplete += delegate(object s2, EventArgs e2)
                    {
                        task.TaskComplete();
                        MessageBox.Show(LC.gs("_Your_film_has_been_successfully_uploaded_to_YouTube"), LC.gs("_Film_Uploaded"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    };

                    // The failure message includes the exception text only when one is supplied.
                    youTubeUploader.UploadFailed += delegate(object s3, System.IO.ErrorEventArgs e3)
                    {
                        Exception err = e3.GetException();
                        string mess2 = LC.gs("_There_was_an_error_uploading_your_film.");
                        if(err != null)
                        {
                            mess2 += Environment.NewLine + Environment.NewLine + err.Message;
                        }
                        MessageBox.Show(mess2, LC.gs("_Error_Uploading_Film"), MessageBoxButton.OK, MessageBoxImage.Error);
                        task.TaskComplete();
                    };

                    // The description sent to YouTube is the entered text, then a blank line, then
                    // a fixed site address.
                    string yt_descr = ucUpload.EnteredDescription + Environment.NewLine + Environment.NewLine + "http://www.filmstudio.example";

                    // Exceptions thrown by this call itself are shown and logged here. Failures
                    // signalled through UploadFailed are handled above.
                    try
                    {
                        youTubeUploader.DoUploadVideo(expFilePath, ucUpload.EnteredTitle, yt_descr, ucUpload.EnteredTags);
                    }
                    catch (Exception xe)
                    {
                        MessageBox.Show(LC.gs("Error uploading video.") + Environment.NewLine + xe.Message, LC.gs("Error uploading"), MessageBoxButton.OK, MessageBoxImage.Error);
                        ErrorLog.LogError(xe, "youtube upload");
                    }
                }
            };
            av.Show();
        }

        private void btnUploadToPrideNix_Click(object sender, RoutedEventArgs e)
        {
            string titleDefault = exportProject.ProjectDisplayName;
            PrideNix.Controls.Uploading.ZuUploadDetailsDlg ucUpload = new ZuUploadDetailsDlg(titleDefault, false);
            // Created once, outside the handler, so the author details survive stepping back and
            // forth between the two stages.
            ZuGalleryDetails ucGalleryDetails = new ZuGalleryDetails();
            PrideNix.Dialogs.ZuAlertView av = new ZuAlertView(LC.gs("_Upload_to_the_PrideNix_Gallery"), ucUpload, ZuAlertView.AlertButtons.OKandCancel, ZuAlertView.DialogPosition.CenterScreen, false, false);
            av.OKBtnClicked += delegate(object s, CancelEventArgs ee)
            {
                // The dialog's current contents mark the stage. The details form means stage one;
                // anything else means the gallery form is showing and the upload should start.
                if (av.Contents is ZuUploadDetailsDlg)
                {
                    string mess = "";
                    if (!verfiyUploadDetailsComplete(ucUpload, out mess))
                    {
                        ucUpload.lblError.Content = mess;
                        ee.Cancel = true;
                        return;
                    }
                    else
                    {
                        // Cancel is set even on success, so the dialog stays open and swaps to the
                        // gallery form instead of closing.
                        ee.Cancel = true;

                        // Title, description and tags are stored on the static current project and
                        // saved before moving on.
                        ZuiOSLib.PrideNixProject.theProject.UploadFilmTitle = ucUpload.EnteredTitle;
                        ZuiOSLib.PrideNixProject.theProject.UploadFilmDescription = ucUpload.EnteredDescription;
                        ZuiOSLib.PrideNixProject.theProject.UploadFilmTags = ucUpload.Tags;
                        ZuiOSLib.PrideNixProject.theProject.SaveProject();
                        av.btnCancel.Content = "Back";
                        av.ChangeContents(ucGalleryDetails);
                        // Declared before it is assigned so it can unsubscribe itself. It restores
                        // the details form and the Cancel label and then removes itself, so a
                        // later Cancel on stage one reaches the dialog's normal cancel. Setting
                        // Cancel holds the dialog open while stepping back.
                        EventHandler<CancelEventArgs> back = null;
                        back = delegate(object s1, CancelEventArgs e1)
                        {
                            av.ChangeContents(ucUpload);
                            av.btnCancel.Content = "Cancel";
                            av.CancelBtnClicked -= back;
                            e1.Cancel = true;
                        };
                        av.CancelBtnClicked += back;
                    }
                }
                else
                {
                    // The second stage passes the author details to the uploader, saves them on
                    // the form, and starts the upload with the title, description and tags from
                    // stage one.
                    ZuGalleryUploader upload = new ZuGalleryUploader();
                    upload.SetUserDetails(ucGalleryDetails.EnteredAuthor, ucGalleryDetails.EnteredEmail, ucGalleryDetails.EnteredSchool);
                    ucGalleryDetails.SaveDetails();
                    ZuBackgroundTaskReporter.ReportingTask task = ZuBackgroundTaskReporter.TheTaskReporter.AddNewTask(LC.gs("_Uploading_to_the_PrideNix_Gallery"), LC.gs("_Uploading_your_film_to_PrideNix.com"));
                    task.TaskStarted();
                    // Cancelling the task entry cancels the upload.
                    task.OnTaskCancelled += delegate(object sc, ZuBackgroundTaskReporter.BackgroundTaskEventArgs ec)
                    {
                        upload.CancelUpload();
                    };
                    upload.UploadProgressChanged += delegate(object s1, ProgressChangedEventArgs e1)
                    {
                        task.TaskProgressChanged(e1.ProgressPercentage);
                    };
                    // Completion marks the task done. The link dialog appears only when
                    // FilmUploaded is true; otherwise the task simply closes.
                    upload.UploadedComplete += delegate(object s2, AsyncCompletedEventArgs e2)
                    {
                        task.TaskComplete();
                        if (upload.FilmUploaded)
                        {
                            Controls.Uploading.ZuGalleryUploadComplete ucGalleryComplete = new ZuGalleryUploadComplete(upload.FilmUrl);
                            PrideNix.Dialogs.ZuAlertView avFilm = new ZuAlertView("Upload Complete", ucGalleryComplete, ZuAlertView.AlertButtons.OK, ZuAlertView.DialogPosition.CenterScreen, false, false);
                            avFilm.Show();
                        }
                    };

                    // Errors show e3.Error's message and close the task entry.
                    upload.UploadedError += delegate(object s3, AsyncCompletedEventArgs e3)
                    {
                        MessageBox.Show(LC.gs("_There_was_an_error_uploading_your_film:") + Environment.NewLine + e3.Error.Message, LC.gs("_Error_Uploading_Film"), MessageBoxButton.OK, MessageBoxImage.Error);
                        task.TaskComplete();
                    };

                    upload.StartUploadAsync(expFilePath, ucUpload.EnteredTitle, ucUpload.EnteredDescription, ucUpload.Tags);
                }
            };
            av.Show();
        }
    }
}
