/*
 * Sounds library tab: it lists the project's sounds as selectable panels and lets the user import
 * a file, record, play, delete, or drag a sound onto the timeline. RefreshProjectSoundsList
 * rebuilds the list on load, each time project delegates are set, and after every add or remove.
 * contentsPanel holds the current panels and is null while there are no sounds, when a label image
 * shows instead, so handlers that walk the panels test it first. Recording goes through one
 * ZuRecordAudio kept in recordAudio until the dialog's OK or Closed handler releases it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZuiOSLib;
using PrideNix.Dialogs;
using PrideNix.Controls.Importing;
using LorriBex;

namespace PrideNix.Controls
{
    public partial class ZuAudioTab : UserControl
        {
        DlgAudioLibBrowser frmAudioLibB;

        /// <summary>
        /// Built on first need and then reused every time the list is empty.
        /// </summary>
        Image imgButtonLabels = null;
        /// <summary>
        /// Panels of the current list; null while the label image is showing.
        /// </summary>
        StackPanel contentsPanel;

        /// <summary>
        /// Set while a record dialog is open; cleared by that dialog's OK or Closed handler.
        /// </summary>
        ZuRecordAudio recordAudio = null;

        public ZuAudioTab()
            {
            InitializeComponent();

            Loaded += ZuAudioTab_Loaded;
            // A static event, so the handler refreshes the list each time project delegates are
            // set, whichever project is current.
            PrideNixProject.SetProjectDelegates += PrideNixProject_SetProjectDelegates;
            ZuHelpOverlay.SetupToolTips((Grid)this.Content);
            }

        void PrideNixProject_SetProjectDelegates(object sender, EventArgs e)
            {
            this.RefreshProjectSoundsList();
            // Adds a handler to the current project's OpenImportAudioDialog each time this event
            // fires; autoAdd is passed through so that route can also place the sound on the
            // timeline.
            PrideNixProject.theProject.OpenImportAudioDialog += (bool autoAdd) => { importSound(autoAdd); };
            }

        void ZuAudioTab_Loaded(object sender, RoutedEventArgs e)
            {
            this.RefreshProjectSoundsList();
            }

        private void btnImportSound_Click(object sender, RoutedEventArgs e)
            {
            importSound(false);
            }

        private void importSound(bool autoAddToTimeline)
            {
            ZuImportAudio impico = new ZuImportAudio();
            // Callback from the import control with the chosen file and the user's name for it:
            // the file is converted into the project's SoundsPath, added as a project sound, and
            // the list is rebuilt.
            impico.OpenFile += (string fullFilename, string username) =>
            {
                ZuSoundConverter sndCon = new ZuSoundConverter(fullFilename, PrideNixProject.theProject.SoundsPath, username);
                ZuSound sound =  PrideNixProject.theProject.AddNewProjectSound(sndCon, 20);
                // Only on the auto-add route: the new sound goes onto the timeline at the current
                // frame index.
                if (autoAddToTimeline)
                    PrideNixProject.theProject.AddSoundToTimeline(sound, PrideNixProject.theProject.CurrentFrameIndex, 1);
                this.RefreshProjectSoundsList();
            };
            ZuAlertView av = new ZuAlertView("_Import_Audio", impico, ZuAlertView.AlertButtons.None, ZuAlertView.DialogPosition.CenterScreen, false, true);
            av.Show();
            }

        /// <summary>
        /// Rebuilds the list from scratch on each call. With a null or empty sound list it shows
        /// the shared label image and nulls contentsPanel; otherwise it makes a fresh StackPanel
        /// holding one ZuSoundPanel per sound, wired for selection, dragging and playback-complete.
        /// </summary>
        private void RefreshProjectSoundsList()
            {

            // make sure sounds library is populated
            if ((PrideNixProject.theProject.ProjectSounds == null) || (PrideNixProject.theProject.ProjectSounds.Count == 0))
                {
                // set up the button labels
                if (imgButtonLabels == null)
                    {
                    imgButtonLabels = new System.Windows.Controls.Image();

                    imgButtonLabels.Stretch = System.Windows.Media.Stretch.None;
                    imgButtonLabels.Source = ZuiOSLib.LocalizeTools.SoundsLabel.Img;
                    }
                contentsPanel = null;
                scrollProjectSounds.Content = imgButtonLabels;
                }
            else
                {
        // clear any existing project sounds from the library regardless
                contentsPanel = new StackPanel();
                scrollProjectSounds.Content = contentsPanel;

                foreach (ZuSound snd in PrideNixProject.theProject.ProjectSounds)
                {
                    ZuSoundPanel sndPanel = new ZuSoundPanel(snd);
                    sndPanel.MouseDown += new MouseButtonEventHandler(soundPanel_MouseDown);
                    sndPanel.QueryContinueDrag += new QueryContinueDragEventHandler(soundPanel_QueryContinueDrag);
                    sndPanel.GiveFeedback += new GiveFeedbackEventHandler(soundPanel_GiveFeedback);
                    sndPanel.Width = scrollProjectSounds.Width;
                    sndPanel.SelectedChanged += new EventHandler(soundPanel_SelectedChanged);
                    contentsPanel.Children.Add(sndPanel);
                    snd.SoundPlaybackComplete += snd_SoundPlaybackComplete;

                    }
                }
            }

        /// <summary>
        /// Dispatcher.Invoke runs the button reset on the UI thread, whichever thread raises the
        /// event.
        /// </summary>
        void snd_SoundPlaybackComplete(object sender, EventArgs e)
            {
            this.Dispatcher.Invoke(new Action(() => { this.btnPlaySound.Selected = false; }));
            }

        /// <summary>
        /// Keeps a single selection: when a panel becomes selected, every other panel with a
        /// different Sound is deselected; deselecting a panel changes nothing else.
        /// </summary>
        void soundPanel_SelectedChanged(object sender, EventArgs e)
            {
            if (((ZuSoundPanel)sender).Selected == true)
                foreach (ZuSoundPanel sndPanel in contentsPanel.Children)
                    if (sndPanel.Sound != ((ZuSoundPanel)sender).Sound)
                        sndPanel.Selected = false;

            }

        /// <summary>
        /// Replaces the drag cursor with one built from the dragged panel and its sound's name;
        /// setting UseDefaultCursors to false and Handled to true stops WPF from putting its own
        /// cursor back.
        /// </summary>
        void soundPanel_GiveFeedback(object sender, GiveFeedbackEventArgs e)
            {
            ZuSoundPanel draggingPanel = e.Source as ZuSoundPanel;
            e.UseDefaultCursors = false;
            Mouse.SetCursor(ZuCursor.CreateCursor(draggingPanel, draggingPanel.Sound.DisplayName));
            e.Handled = true;
            }

        void soundPanel_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
            {
            ZuSoundPanel draggingPanel = e.Source as ZuSoundPanel;
            }

        void soundPanel_MouseDown(object sender, MouseButtonEventArgs e)
            {
            // drag the sound so it can be added to the soundtrack
            ZuSoundPanel draggingPanel = e.Source as ZuSoundPanel;
            // A left-button press starts a copy drag that carries the ZuSound itself as data;
            // DoDragDrop returns only when the drag ends.
            if (e.LeftButton == MouseButtonState.Pressed)
                {
                DragDrop.DoDragDrop(draggingPanel, draggingPanel.Sound, DragDropEffects.Copy);
                }

            }

        /// <summary>
        /// The button toggles before anything else, even when there is no list. Turned on, it plays
        /// the sound of each selected panel; turned off, it stops every panel's sound.
        /// </summary>
        private void btnPlaySound_Click(object sender, RoutedEventArgs e)
            {
            btnPlaySound.Selected = !btnPlaySound.Selected;
            if (contentsPanel == null)
                return;
            foreach (ZuSoundPanel sndPanel in contentsPanel.Children)
                {
                if (this.btnPlaySound.Selected)
                {
                    if (sndPanel.Selected)
                        sndPanel.Sound.Play();
                    }
                else
                    sndPanel.Sound.Stop();
                }

            }


        private void btnRecordSound_Click(object sender, RoutedEventArgs e)
            {
            // Only one recorder dialog at a time. The field is cleared in the OK handler, or when
            // the dialog is closed another way.
            if (this.recordAudio == null)
                {
                recordAudio = new ZuRecordAudio();
                ZuAlertView av = new ZuAlertView("Record Sound", recordAudio, ZuAlertView.AlertButtons.OK, ZuAlertView.DialogPosition.BottomCenter,false,false);
                av.OKBtnClicked += av_OKBtnClicked;
                av.Closed += av_Closed;
                av.Show();
                }
            }

        void av_Closed(object sender, EventArgs e)
            {
            // Closed without OK: the recording is dropped and the recorder released.
            if (recordAudio != null)
                {
                recordAudio.StopAll();
                recordAudio.Dispose();
                recordAudio = null;
                }
            }

        /// <summary>
        /// Stops recording and, if anything was recorded, converts it into SoundsPath under the
        /// user's name, adds it and rebuilds the list. A conversion error is logged and shown to
        /// the user; any other error is only logged. recordAudio is nulled at the end in every
        /// case, so a later Closed event finds nothing left to stop or dispose.
        /// </summary>
        void av_OKBtnClicked(object sender, System.ComponentModel.CancelEventArgs e)
            {
            try
            {
                recordAudio.StopAll();
                if (recordAudio.SoundRecorded)
                {
                    try
                    {
                        ZuSoundConverter sndCon = new ZuSoundConverter(recordAudio.AudioFilePath, PrideNixProject.theProject.SoundsPath, recordAudio.UserSoundName);
                        PrideNixProject.theProject.AddNewProjectSound(sndCon, 20);
                        this.RefreshProjectSoundsList();
                    }
                    catch (Exception ex)
                    {
                        ErrorLog.LogError(ex, "recordAudio.SoundRecorded", new string[0]);
                        MessageBox.Show("_Error_importing_sound_file: ".gs() + ex.Message, "Error importing sound", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                recordAudio.Dispose();
            }

            catch (Exception ex)
            {
                ErrorLog.LogError(ex, "recordAudio.SoundRecorded2", new string[0]);
            }
            recordAudio = null;
            }

        /// <summary>
        /// Takes the last selected panel found, which is the only one under the single selection
        /// kept by soundPanel_SelectedChanged. That sound is removed from the project and the list
        /// rebuilt; with nothing selected nothing happens.
        /// </summary>
        private void btnDeleteSound_Click(object sender, RoutedEventArgs e)
            {
            if (contentsPanel == null)
                return;
            ZuSoundPanel panelToRemove = null;
            foreach (ZuSoundPanel sndPanel in contentsPanel.Children)
                {
                if (sndPanel.Selected)
                    panelToRemove = sndPanel;
                }
            if (panelToRemove != null)
                {
                PrideNixProject.theProject.RemoveProjectSound(panelToRemove.Sound);
                RefreshProjectSoundsList();
                }
            }
        }
    }
