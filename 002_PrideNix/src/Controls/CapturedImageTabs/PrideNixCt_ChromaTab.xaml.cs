/*
 * Shows the chroma keys of the active frame and switches between panels according to the project's
 * chroma display mode. When the project's delegates are set, the constructor subscribes to frame,
 * playback, key-change and frame-lock events. Each handler marshals onto the UI thread with
 * Dispatcher.Invoke and rebuilds the panel through ReloadChromaKeyList, most of them only once the
 * control has loaded. The buttons forward to project user actions. Background and foreground
 * import go through a media picker dialog that hands the chosen filename to a callback.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ZuiOSLib;
using PrideNix.Dialogs;
using System.Windows.Threading;

namespace PrideNix.Controls.CapturedImageTabs
{
    /// <summary>
    /// Interaction logic for PrideNixCt_ChromaTab.xaml
    /// </summary>
    public partial class ZuChromaTab : UserControl
    {
        /// <summary>
        /// Set true by the Loaded handler and never reset here; it keeps most event handlers from
        /// rebuilding the panel before the control has loaded.
        /// </summary>
        private bool loaded = false;

        public ZuChromaTab()
        {
            InitializeComponent();

            lblChromaHelpArrows.Source = ZuiOSLib.LocalizeTools.GetImage("greenscreenscenery.png").Img;

            this.Loaded += ZuChromaTab_Loaded;

            // This runs on every SetProjectDelegates event and attaches handlers to whichever
            // project is current at that moment.
            PrideNixProject.SetProjectDelegates += (sender, e)=> 
            {
                // Frame changes during playback are ignored, so advancing frames do not rebuild
                // the key list; PlayBackStopped reloads it afterwards.
                PrideNixProject.theProject.CurrentFrameChanged += ()=>
                {
                    this.Dispatcher.Invoke(()=>
                    {
                        if (loaded && !PrideNixProject.theProject.IsPlaying)
                        {
                            ReloadChromaKeyList();
                        }
                    });
                };

                // Starting playback hides the key list and help image and disables auto chroma;
                // these stay hidden until a later reload restores them.
                PrideNixProject.theProject.PlayBackStarted += ()=> 
                {
                    this.Dispatcher.Invoke(() => 
                    {                        
                        if (loaded)
                        {
                            lblChromaHelpArrows.Visibility = Visibility.Collapsed;
                            tableChromaKeys.Visibility = Visibility.Collapsed;
                            btnAutoChroma.IsEnabled = false;
                        }
                    });
                };
                PrideNixProject.theProject.PlayBackStopped += ()=> 
                {
                    this.Dispatcher.Invoke(() => 
                    {
                        if (loaded)
                        {
                            ReloadChromaKeyList();
                        }
                    });
                };

                // Unlike the other handlers, this one reloads without checking loaded.
                PrideNixProject.theProject.ChromaKeysChanged += ()=> 
                {
                    this.Dispatcher.Invoke(() => 
                    {
                        ReloadChromaKeyList();                        
                    });
                };

                // The frame ID is compared on the raising thread before dispatching. A change for
                // another frame, or any change while there is no active playback frame, is
                // ignored.
                PrideNixProject.theProject.ChromaKeysChangedForFrameWithID += (int frameID)=> 
                {
                    if (PrideNixProject.theProject.ActivePlaybackFrame != null && PrideNixProject.theProject.ActivePlaybackFrame.FrameID == frameID)
                    {
                        this.Dispatcher.Invoke(() => 
                        {
                            ReloadChromaKeyList();                        
                        });
                    }
                };

                PrideNixProject.theProject.SomeFramesHaveBeenLockedForAccess += ()=> 
                {
                    this.Dispatcher.Invoke(() => 
                    {
                        if (loaded && Parent != null)
                        {
                            // Only do it if we're on this tab
                            ReloadChromaKeyList();                   
                        }
                    });
                };

                // If the tab has already loaded when the delegates are set, the panel is refreshed
                // at once for the new project.
                if (loaded)
                {
                    this.Dispatcher.Invoke(() => 
                    {
                        ReloadChromaKeyList();
                    });
                }
            };

            lblNeedToConvert.Text = ZuiOSLib.LocalizeTools.GetString("_This_clip_must_be_converted_to_frames_to_be_made_editable");
            lblTapOnScreen.Text = ZuiOSLib.LocalizeTools.GetString("_Tap_on_the_image_to_select_a_colour_to_remove");
        }

        /// <summary>
        /// Auto chroma enablement is refreshed first, then exactly one panel is shown per display
        /// mode: the key list, a progress indicator, the convert prompt, or the tap-on-image
        /// prompt.
        /// </summary>
        private void ReloadChromaKeyList()
        {
            btnAutoChroma.IsEnabled = PrideNixProject.theProject.EnableAutoChromaButton;

            switch(PrideNixProject.theProject.CurrentChromaKeyDisplayMode)
            {
                case PrideNixProject.ChromaKeyDisplayMode.Controls: 
                {
                    // The list is rebuilt from scratch, with one ZuChromaKeyView per key; a null
                    // array leaves it empty.
                    ZuGraphics.ChromaKey[] keys = PrideNixProject.theProject.GetActiveChromaKeys();
                    tableChromaKeys.Children.Clear();
                    if (keys != null)
                    {

                        foreach (ZuGraphics.ChromaKey key in keys)
                        {
                            tableChromaKeys.Children.Add(new ZuChromaKeyView(key));
                        }
                    }

                    tableChromaKeys.Visibility = Visibility.Visible;
                    btnAddKey.Visibility = Visibility.Visible;
                    // With zero keys the help image shows and Add is hidden, overriding the
                    // Visible set just above. With one or more keys the help image is hidden and
                    // Add shows.
                    if (keys == null || keys.Length == 0)
                    {
                        lblChromaHelpArrows.Visibility = Visibility.Visible;
                        btnAddKey.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        lblChromaHelpArrows.Visibility = Visibility.Collapsed;
                        btnAddKey.Visibility = Visibility.Visible;
                    }

                    lblNeedToConvert.Visibility = Visibility.Collapsed;
                    lblTapOnScreen.Visibility = Visibility.Collapsed;
                    btnConvert.Visibility = Visibility.Collapsed;
                    progIndicator.Visibility = Visibility.Collapsed;
                }
                    break;

                case PrideNixProject.ChromaKeyDisplayMode.Busy:
                {
                    tableChromaKeys.Visibility = Visibility.Collapsed;
                    btnAddKey.Visibility = Visibility.Collapsed;

                    lblTapOnScreen.Visibility = Visibility.Collapsed;
                    lblNeedToConvert.Visibility = Visibility.Collapsed;
                    lblChromaHelpArrows.Visibility = Visibility.Collapsed;
                    btnConvert.Visibility = Visibility.Collapsed;
                    progIndicator.Visibility = Visibility.Visible;
                }
                    break;

                case PrideNixProject.ChromaKeyDisplayMode.Convert:
                {
                    tableChromaKeys.Visibility = Visibility.Collapsed;
                    btnAddKey.Visibility = Visibility.Collapsed;

                    lblTapOnScreen.Visibility = Visibility.Collapsed;
                    lblChromaHelpArrows.Visibility = Visibility.Collapsed;
                    progIndicator.Visibility = Visibility.Collapsed;

                    lblNeedToConvert.Visibility = Visibility.Visible;
                    btnConvert.Visibility = Visibility.Visible;
                }
                    break;

                case PrideNixProject.ChromaKeyDisplayMode.WaitingForNewColour:
                {
                    tableChromaKeys.Visibility = Visibility.Collapsed;
                    btnAddKey.Visibility = Visibility.Collapsed;

                    lblChromaHelpArrows.Visibility = Visibility.Collapsed;
                    btnConvert.Visibility = Visibility.Collapsed;
                    lblNeedToConvert.Visibility = Visibility.Collapsed;

                    lblTapOnScreen.Visibility = Visibility.Visible;
                }
                    break;
            }
        }

        /// <summary>
        /// Loading enables the event-driven reloads and fills the panel for the first time.
        /// </summary>
        private void ZuChromaTab_Loaded(object sender, RoutedEventArgs e)
        {
            loaded = true;
            ReloadChromaKeyList();
        }

        private void btnAutoChroma_Click(object sender, RoutedEventArgs e)
        {
            PrideNixProject.theProject.UserAutoChromaCurrentFrameAsync(true);
        }

        private void btnInsertBackground_Click(object sender, RoutedEventArgs e)
        {
            this.Import(ZuImportMedia.ImportImageVideoLocations.PrideNixBackgrounds, (string filename)=>
            {
                PrideNixProject.theProject.UserAutoAddBackground(filename);
            });
        }

        private void btnAddKey_Click(object sender, RoutedEventArgs e)
        {
            PrideNixProject.theProject.UserStartWaitingForChromaKeyColourSelection();
        }

        private void btnInsertForeground_Click(object sender, RoutedEventArgs e)            
        {
            this.Import(ZuImportMedia.ImportImageVideoLocations.PrideNixForegrounds, (string filename) =>
            {
                PrideNixProject.theProject.UserAutoAddForeground(filename);
            });
        }

        /// <summary>
        /// Shows ZuImportMedia in a centred alert with no buttons. When it closes, the callback
        /// runs only if at least one filename was chosen and the callback is not null. It receives
        /// the single Filename value, not the whole array, so closing without a choice does
        /// nothing.
        /// </summary>
        private void Import(ZuImportMedia.ImportImageVideoLocations baseLocation, Action<string> actionOnFile)
        {
            ZuImportMedia importMedia = new ZuImportMedia(baseLocation, false, null);

            ZuAlertView av = new ZuAlertView("", importMedia, ZuAlertView.AlertButtons.None, ZuAlertView.DialogPosition.CenterScreen, false, true);

            av.Closed += (s, ee) => 
            {
                if (importMedia.Filenames != null && importMedia.Filenames.Length > 0 && actionOnFile != null)
                {
                    actionOnFile(importMedia.Filename);
                }
            };

            av.Show();
        }

        private void btnConvert_Click(object sender, RoutedEventArgs e)
        {
            // The project is checked for null only here; the other handlers call it directly.
            if (PrideNixProject.theProject != null)
            {
                PrideNixProject.theProject.UserConvertCurrentDervivedClipToFrames();
            }
        }
    }

}
