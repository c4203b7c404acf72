/*
 * Drives the title strip: it shows the project name, lets the user rename it inline, and reflects
 * network sync and background-task activity through spinners, labels and a progress bar. When a
 * project is set, PrideNixProject_SetProjectDelegates subscribes handlers to that project's sync
 * events and to the task reporter's events. Those handlers marshal onto the UI thread with
 * Dispatcher.Invoke and switch which elements are visible. Background-task display takes
 * precedence: the sync start and finish handlers change the layout only while imgBackgroundSpinner
 * is hidden. Title editing swaps lblFilmName for tbFilmName, and StopEditingTitle writes the text
 * to the project and saves it; button clicks are passed to the owner as plain events.
 */
using Microsoft.Win32;
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using ZuGraphics;
using LorriBex;
using ZuiOSLib;
using PrideNix.Dialogs;

namespace PrideNix.Controls
{
    public partial class ZuTitleBar : UserControl
    {
        /// <summary>
        /// Drawn background shape, inserted at index 0 of contents so it comes first in child order
        /// and the other children render above it; its outline is rebuilt on every size change.
        /// </summary>
        private ZuPathPanel bkgPanel;
        /// <summary>
        /// Created on the first ShowSyncStatus call and reused afterwards, so the autoClose passed
        /// then sticks until a project change sets this back to null.
        /// </summary>
        private ZuSyncStatusCtrl syncDisplayController;
        /// <summary>
        /// Non-null only while a sync status window is open; the Closed handler clears it so the
        /// next request opens a fresh window.
        /// </summary>
        private ZuAlertView syncDisplayWindow;

        public ZuTitleBar()
        {
            InitializeComponent();
            bkgPanel = new ZuPathPanel();
            contents.Children.Insert(0, bkgPanel);

            // Sync and task handlers are attached per project rather than here, because they
            // subscribe to the current project instance.
            PrideNixProject.SetProjectDelegates += PrideNixProject_SetProjectDelegates;
            imgSyncSpinner.MouseDown += imgSyncSpinner_MouseDown;
            imgSyncSpinner.ToolTipOpening += imgSyncSpinner_ToolTipOpening;
            ZuButton.registeredPopUps.Add(popOverTasks);
            tbFilmName.LostFocus += TbFilmName_LostFocus;
            tbFilmName.MouseDown += TbFilmName_MouseDown;
            tbFilmName.PreviewMouseDown += TbFilmName_PreviewMouseDown;

            // A press anywhere in the main window that is not over the title box ends editing;
            // Application.Current.MainWindow must already exist when this control is constructed.
            Application.Current.MainWindow.PreviewMouseDown += MainWindow_PreviewMouseDown;
        }

        private void MainWindow_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!tbFilmName.IsMouseOver)
                StopEditingTitle();
        }
        /// <summary>
        /// While the text box holds mouse capture, presses elsewhere are routed to it as well; a
        /// press whose pointer is not over the box ends editing.
        /// </summary>
        private void TbFilmName_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!tbFilmName.IsMouseOver)
                StopEditingTitle();
        }
        /// <summary>
        /// Leaving the box by any means, such as tabbing away, also commits the title.
        /// </summary>
        private void TbFilmName_LostFocus(object sender, RoutedEventArgs e)
        {
            StopEditingTitle();
        }

        private void imgSyncSpinner_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ShowSyncStatus(ZuAlertView.AlertButtons.OK, false);
        }

        /// <summary>
        /// Opens at most one status window at a time; a second call while one is open does nothing.
        /// The window is shown modelessly with Show, so this returns at once.
        /// </summary>
        public void ShowSyncStatus(ZuAlertView.AlertButtons btns, bool autoClose)
        {
            if (syncDisplayController == null)
                syncDisplayController = new ZuSyncStatusCtrl(PrideNixProject.theProject.TheProjectSyncer,autoClose);
            if (syncDisplayWindow == null) {
                syncDisplayWindow = new ZuAlertView(LocalizeTools.GetString("_Saving_project_to_network"),
                syncDisplayController, btns, ZuAlertView.DialogPosition.CenterScreen, false, false);
                syncDisplayWindow.Closed += syncDisplayWindow_Closed;
                syncDisplayWindow.Show();
            }
        }
        public event EventHandler SyncDisplayClosed;
        /// <summary>
        /// Clears the closed window's contents and forgets it only if it is still the current one,
        /// since a project change may already have nulled the field, then raises SyncDisplayClosed
        /// with null args.
        /// </summary>
        void syncDisplayWindow_Closed(object sender, EventArgs e)
        {
            var closedWindow = (ZuAlertView)sender;
            closedWindow.ClearContents();
            if (syncDisplayWindow == closedWindow)
                syncDisplayWindow = null;
            if (SyncDisplayClosed != null)
                SyncDisplayClosed(this, null);
        }

        /// <summary>
        /// Rebuilds the tooltip from the sync log each time it opens, one entry per line with a
        /// trailing newline after each; an empty log gives an empty tooltip.
        /// </summary>
        void imgSyncSpinner_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            string[] syncHistory = PrideNixProject.theProject.GetNetworkSyncEventLog();

            string log = "";
            foreach (string line in syncHistory)
                log = log + line + Environment.NewLine;

            lblSyncLog.Text = log;
        }

        /// <summary>
        /// Runs on every project change: refreshes the name label and tooltip, adds UI handlers to
        /// the project's sync events and the task reporter's events, then drops the cached status
        /// controller and window so the next ShowSyncStatus builds them for the new project's
        /// syncer.
        /// </summary>
        void PrideNixProject_SetProjectDelegates(object sender, EventArgs e)
        {
            // When the project changes
            if (PrideNixProject.theProject != null)
                lblFilmName.Content = PrideNixProject.theProject.ProjectDisplayName;
            lblFilmName.ToolTip = PrideNixProject.theProject.FullUserProjectPathandFilename;

            // While a background task is shown, a sync start is not displayed, so task progress
            // keeps the strip.
            PrideNixProject.theProject.NetworkSyncStarted += (o1, e1) =>
            {
                Dispatcher.Invoke(() =>
                {
                    if (imgBackgroundSpinner.Visibility == System.Windows.Visibility.Hidden)
                    {
                        lblFilmName.Visibility = System.Windows.Visibility.Hidden;
                        lblProcessInformation.Content = LocalizeTools.GetString("_Copying_project_to_network...");
                        lblProcessInformation.Visibility = System.Windows.Visibility.Visible;
                        imgSyncSpinner.Visibility = Visibility.Visible;
                        progChange.Visibility = System.Windows.Visibility.Hidden;
                    }
                });
            };
            // Restores the plain title only when no background task is shown; otherwise the
            // Complete branch of UpdateForBackgroundTask does that later.
            PrideNixProject.theProject.NetworkSyncFinished += (o2, e2) =>
            {
                Dispatcher.Invoke(() =>
                {
                    if (imgBackgroundSpinner.Visibility == System.Windows.Visibility.Hidden)
                    {
                        imgSyncSpinner.Visibility = System.Windows.Visibility.Hidden;
                        lblProcessInformation.Visibility = System.Windows.Visibility.Hidden;
                        lblFilmName.Visibility = System.Windows.Visibility.Visible;
                    }
                });
            };
            // Unlike start and finish, a sync error is shown whatever background task is running:
            // the home button appears, the spinner hides, and a modeless alert hosts a
            // ZuNetworkSyncError control whose selection is read when OK is clicked.
            PrideNixProject.theProject.NetworkSyncErrorOccured +=
                (senderProjectSyncer, syncErrorArgs) =>
                {
                Dispatcher.Invoke(() =>
                {
                    btnHome.Visibility = System.Windows.Visibility.Visible;
                    imgSyncSpinner.Visibility = Visibility.Hidden;
                    var thisSyncer=(ZuProjectSyncer)senderProjectSyncer;
                    var networkSyncErrorCtrl = new ZuNetworkSyncError(syncErrorArgs.error, (ZuProjectSyncer)senderProjectSyncer);
                    var avError = new ZuAlertView(LocalizeTools.GetString("_Error_Saving_Project"),
                        networkSyncErrorCtrl, ZuAlertView.AlertButtons.OK, ZuAlertView.DialogPosition.CenterScreen, false, false);

                    // Each recognised action closes the alert itself. TryAgain restores this
                    // control's visibility and calls SyncAsync(0); TryAgainIn5Minutes calls
                    // SuspendSyncingAttempts(5); SaveToNewLocation asks for a folder.
                    avError.OKBtnClicked += (oo, ee) =>
                    {
                        switch (networkSyncErrorCtrl.SelectedAction)
                        {
                            case ZuNetworkSyncError.SaveErrorActions.TryAgain:
                                avError.Close();
                                this.Visibility = Visibility.Visible;
                                thisSyncer.SyncAsync(0);
                                break;
                            case ZuNetworkSyncError.SaveErrorActions.TryAgainIn5Minutes:
                                avError.Close();
                                thisSyncer.SuspendSyncingAttempts(5);
                                break;
                            case ZuNetworkSyncError.SaveErrorActions.SaveToNewLocation:
                                using (var dialog = new CommonOpenFileDialog())
                                {
                                    // Keeps the file name and replaces only the folder: with a
                                    // destination of D:\Films\a.proj and E:\Backup picked, the new
                                    // path is E:\Backup\a.proj.
                                    string fn = System.IO.Path.GetFileName(thisSyncer.DestinationPath);
                                    string oldDir = System.IO.Path.GetDirectoryName(thisSyncer.DestinationPath);
                                    dialog.InitialDirectory = oldDir;
                                    dialog.IsFolderPicker = true;
                                    // Cancelling the folder picker sets ee.Cancel and leaves the
                                    // error alert open for another choice.
                                    if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
                                    {
                                        avError.Close();
                                        thisSyncer.DestinationPath = System.IO.Path.Combine(dialog.FileName, fn);
                                        thisSyncer.SyncAsync(0);
                                    }
                                    else
                                        ee.Cancel = true;
                                }
                                break;
                            default:
                                break;
                        }
                    };

                    avError.Show();
                });
            };
            // All three task-reporter events share one handler; the status in the args decides
            // which layout is shown.
            ZuBackgroundTaskReporter.TheTaskReporter.MostRecentBackgroundTaskStarted += (task, args) =>
            {
                UpdateForBackgroundTask(args);
            };
            ZuBackgroundTaskReporter.TheTaskReporter.MostRecentBackgroundTaskProgressChanged += (task, args) =>
            {
                UpdateForBackgroundTask(args);
            };
            ZuBackgroundTaskReporter.TheTaskReporter.MostRecentBackgroundTaskComplete += (task, args) =>
            {
                UpdateForBackgroundTask(args);
            };

            syncDisplayController = null;
            syncDisplayWindow = null;
        }

        /// <summary>
        /// Any status other than Complete switches to task mode: the sync spinner is hidden, the
        /// background spinner and progress bar are shown, the short message goes to the label and
        /// popup title, and the long message goes to the popup body.
        /// </summary>
        private void UpdateForBackgroundTask(ZuBackgroundTaskReporter.BackgroundTaskEventArgs args)
        {
            Dispatcher.Invoke(() =>
            {
                if (args.Status != ZuBackgroundTaskReporter.TaskStatus.Complete)
                {
                    imgSyncSpinner.Visibility = System.Windows.Visibility.Hidden;
                    imgBackgroundSpinner.Visibility = System.Windows.Visibility.Visible;
                    lblFilmName.Visibility = System.Windows.Visibility.Hidden;
                    lblProcessInformation.Content = args.ShortMessage;
                    lblBackgroundAsyncTitle.Text = args.ShortMessage;
                    lblBackgroundAsyncInfo.Text = args.LongMessage;

                    lblProcessInformation.Visibility = System.Windows.Visibility.Visible;
                    greenProgressBar.SetValue(args.ProgressPercentage);
                    greenProgressBar.Visibility = System.Windows.Visibility.Visible;
                    lblNumTasks.Content = args.CurrentNumberOfRunningTasks.ToString();
                    // The count appears only when more than one task runs and is hidden again only
                    // on Complete, so going from 2 tasks to 1 shows "1" while staying visible.
                    if (args.CurrentNumberOfRunningTasks > 1)
                        lblNumTasks.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    // Complete resets everything to the plain title view, including the sync
                    // spinner.
                    lblNumTasks.Visibility = System.Windows.Visibility.Hidden;
                    imgSyncSpinner.Visibility = Visibility.Hidden;
                    imgBackgroundSpinner.Visibility = System.Windows.Visibility.Hidden;
                    lblProcessInformation.Visibility = System.Windows.Visibility.Hidden;
                    lblFilmName.Visibility = System.Windows.Visibility.Visible;
                    greenProgressBar.Visibility = System.Windows.Visibility.Hidden;
                }
            });
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            bkgPanel.ControlPath = CreatePath((ZuGraphics.SizeF)sizeInfo.NewSize);

            base.OnRenderSizeChanged(sizeInfo);
        }

        /// <summary>
        /// The top line runs from x=-100, left of the control's origin, to w-25, and the bottom
        /// line runs from w-75 back to -100; two AddArc segments sized by r=60 join them on the
        /// right. For a 400-wide bar those ends are 375 and 325.
        /// </summary>
        private ZuPath CreatePath(ZuGraphics.SizeF size)
        {
            var w = size.Width;
            var h = size.Height;

            var path = new ZuPath();
            float r = 60;

            path.AddLine(-100, 0, w - 25, 0);
            path.AddArc(w - r, 0, r, r, 270, -55.5);
            path.AddArc(w - r * 2, h - r, r, r, 45, 55.5);
            path.AddLine(w - 75, h, -100, h);
            path.CloseFigure();

            return path;
        }

        private void btnTimelapse_Click(object sender, RoutedEventArgs e)
        {
            PrideNixProject.theProject.UserOpenTimelapseDialog();
        }

        /// <summary>
        /// Starts inline editing: copies the label text into the box, swaps their visibility, then
        /// focuses the box and captures the mouse so later presses are routed to it.
        /// </summary>
        private void lblFilmName_MouseDown(object sender, MouseButtonEventArgs e)
        {
            tbFilmName.Text = (String)lblFilmName.Content;
            lblFilmName.Visibility = Visibility.Hidden;
            tbFilmName.Visibility = Visibility.Visible;

            tbFilmName.Focus();
            tbFilmName.CaptureMouse();
        }

        private void TbFilmName_MouseDown(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// Return commits; other keys are left to normal text editing.
        /// </summary>
        private void tbFilmName_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                StopEditingTitle();

        }
        /// <summary>
        /// Does nothing unless the box is visible, so when several handlers fire for one action,
        /// such as a press outside followed by lost focus, the name is saved once. With no project
        /// loaded, only the label changes.
        /// </summary>
        public void StopEditingTitle()
        {
            if (tbFilmName.Visibility == Visibility.Visible)
            {
                tbFilmName.ReleaseMouseCapture();
                if (PrideNixProject.theProject != null)
                {
                    PrideNixProject.theProject.ProjectDisplayName = tbFilmName.Text;
                    PrideNixProject.theProject.SaveProject();
                }
                lblFilmName.Content = tbFilmName.Text;
                tbFilmName.Visibility = Visibility.Hidden;
                lblFilmName.Visibility = Visibility.Visible;
            }
        }


        private void tbFilmName_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Marks key-up as handled so it stops bubbling to ancestor handlers while typing.
        /// </summary>
        private void tbFilmName_KeyUp(object sender, KeyEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// True only while the edit box is both shown and focused; once StopEditingTitle hides it,
        /// this is false.
        /// </summary>
        public Boolean EdittingTitle
        {
            get { return (tbFilmName.Visibility == Visibility.Visible && tbFilmName.IsFocused) ? true : false; }
        }
        /// <summary>
        /// The home, export, settings and full-screen buttons only raise events for the owner; full
        /// screen passes the routed args, the others pass null.
        /// </summary>
        public event EventHandler HomeClicked;
        private void btnHome_Click(object sender, RoutedEventArgs e)
        {
            if (HomeClicked != null)
                HomeClicked(this, null);
        }
        public event EventHandler ExportClicked;
        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            if (ExportClicked != null)
                ExportClicked(this, null);
        }
        public event EventHandler SettingsClicked;
        private void btnSettings_Click(object sender, RoutedEventArgs e)
        {
            if (SettingsClicked != null)
                SettingsClicked(this, null);
        }

        private void popOverTasks_MouseDown(object sender, MouseButtonEventArgs e)
        {

        }



        /// <summary>
        /// Opens the tasks popup and rebuilds its list from the reporter's current tasks on each
        /// click, clearing earlier entries first so none repeat.
        /// </summary>
        private void imgBackgroundSpinner_MouseDown(object sender, MouseButtonEventArgs e)
        {
            popOverTasks.IsOpen = true;
            stackPanelBackgroundTasks.Children.Clear();
            foreach (ZuBackgroundTaskReporter.ReportingTask task in ZuBackgroundTaskReporter.TheTaskReporter.GetTasksList())
            {
                var taskDisplay = new ZuBackgroundTaskDisplay(task);
                taskDisplay.Margin = new Thickness(0);
                stackPanelBackgroundTasks.Children.Add(taskDisplay);
            }
        }

        public event EventHandler FullScreenClicked;
        private void btnFullScreen_Click(object sender, RoutedEventArgs e)
        {
            if (FullScreenClicked != null)
                FullScreenClicked(this, e);
        }
    }

}
