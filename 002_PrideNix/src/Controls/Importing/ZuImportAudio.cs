/*
 * Lets the user browse folders for audio files, preview them and pass the chosen file and a
 * display name to the OpenFile callback. On load, the location box gets fixed entries at once and
 * the ready drives a little later from a background task. Choosing a location rebuilds the folder
 * tree, whose nodes load their subfolders only when first expanded. Selecting a folder fills
 * SoundFileCollection with rows for files whose extensions match PrideNixProject.AudioExtension,
 * and selecting a row sets selectedSoundFile and the custom name box. Every preview shares one
 * MediaFoundationReader and one WaveOutEvent, and both are released when the hosting window
 * closes.
 */
namespace PrideNix.Controls.Importing
{
    using Microsoft.Win32;
    using NAudio.Wave;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using PrideNix;
    using ZuiOSLib;

    public partial class ZuImportAudio : UserControl
    {
        public delegate void SelectionChangedHandler(string path);

        /// <summary>
        /// Entry in cbBrowseLocation: FullPath becomes the tree root in LoadTreeView, and
        /// DisplayName is both the text the combo box shows (through ToString) and the header of
        /// the root node.
        /// </summary>
        private class BrowseLocations
        {
            public string FullPath
            {
                get;
                set;
            }

            public string DisplayName
            {
                get;
                set;
            }

            public override string ToString()
            {
                return this.DisplayName;
            }
        }

        /// <summary>
        /// One row of dgSounds. Building a row opens the file with MediaFoundationReader, so a file
        /// it cannot decode throws here, and the caller logs it and skips that file.
        /// </summary>
        public class SoundFileData
        {
            private FileInfo fileInfo;

            public FileInfo FileInfo
            {
                get
                {
                    return this.fileInfo;
                }
            }

            public string Duration { get; set; }

            public string Filename { get; set; }

            public string Type { get; set; }

            public string Modified { get; set; }

            /// <summary>
            /// The reader is opened only to read the length and is disposed at once, so a row keeps
            /// no file open. Duration uses the TimeSpan "g" format, so 3 minutes 25.5 seconds shows
            /// as 0:03:25.5. Filename drops the extension and Type keeps its dot, such as ".mp3".
            /// </summary>
            public SoundFileData(FileInfo f)
            {
                var reader = new MediaFoundationReader(f.FullName);
                Duration = reader.TotalTime.ToString("g");
                reader.Dispose();
                Filename = Path.GetFileNameWithoutExtension(f.Name);
                this.Type = f.Extension;
                this.Modified = f.LastWriteTime.ToShortDateString();
                fileInfo = f;
            }
        }

        private string initalDir;

        private string filename;

        private string projectSoundName;

        private List<BrowseLocations> browseLocations;

        /// <summary>
        /// Placeholder child put under every node that has not been expanded yet, so the tree shows
        /// an expander for it; folder_Expanded finds it by reference and replaces it with the real
        /// subfolders.
        /// </summary>
        private object dummyNode;

        private ScrollViewer m_scrollViewer;

        /// <summary>
        /// Application base directory, under which the built-in audio library lives.
        /// </summary>
        private string path = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// Receives the full path of the chosen file and a name, which is tbCustomName's text or,
        /// on a row double-click, the row's Filename; the window is closed after the call.
        /// </summary>
        public Action<string, string> OpenFile;

        /// <summary>
        /// Full path of the file the current reader was opened on; Play reuses the reader only
        /// while this matches the file it is asked to play.
        /// </summary>
        private string lastPlayed;

        /// <summary>
        /// Reader and output are shared by every preview; Play and CreatePlayer create them when
        /// needed and W_Closing disposes them.
        /// </summary>
        private MediaFoundationReader reader;
        private IWavePlayer wavePlayer;

        private ObservableCollection<SoundFileData> _SoundFileCollection = new ObservableCollection<SoundFileData>();

        private FileInfo selectedSoundFile;

        /// <summary>
        /// Button whose image was last switched to the pause icon, so it can get the play icon back
        /// when playback stops or another row's button is pressed.
        /// </summary>
        private Button lastPlayedButtonRef;

        /// <summary>
        /// The rest of the setup waits for Loaded, because Window.GetWindow needs the control to be
        /// placed in a window.
        /// </summary>
        public ZuImportAudio()
        {
            InitializeComponent();

            this.dgSounds.Columns[0].Header = LC.gs("Filename");
            this.dgSounds.Columns[1].Header = LC.gs("Duration");

            this.Loaded += ZuImportAudio_Loaded;
        }

        /// <summary>
        /// Hooks the window's Closing to release audio, fills the locations and selects index 0,
        /// the built-in library; that selection goes through cbBrowseLocation_SelectionChanged and
        /// loads the tree.
        /// </summary>
        private void ZuImportAudio_Loaded(object sender, RoutedEventArgs e)
        {
            Window w = Window.GetWindow(this);

            w.Closing += W_Closing;

            this.SetupLocations();

            this.cbBrowseLocation.SelectedIndex = 0;
        }

        /// <summary>
        /// The player is stopped and disposed before the reader it plays from; both are set to
        /// null, so a later Play builds new ones.
        /// </summary>
        private void W_Closing(object sender, CancelEventArgs e)
        {
            if (wavePlayer != null)
            {
                wavePlayer.Stop();
                wavePlayer.Dispose();
                wavePlayer = null;
            }

            if (reader != null)
            {
                reader.Dispose();
                reader = null;
            }
        }

        public string Filename
        {
            get
            {
                return this.filename;
            }
            set
            {
                this.filename = value;
            }
        }

        public string ProjectSoundName
        {
            get
            {
                return this.projectSoundName;
            }
        }

        public event ZuImportAudio.SelectionChangedHandler SelectionChanged;

        /// <summary>
        /// The three fixed locations are listed at once. Drive lookup runs as a task, and its
        /// continuation is scheduled on the captured synchronization context, so the drives are
        /// appended on the UI thread.
        /// </summary>
        private void SetupLocations()
        {
            // The built-in library is at index 0, and folder_Expanded treats that index specially
            // by opening every folder under it.
            string captureConnectionSearch = Path.Combine(this.path, "MediaLib\\Audio Library\\");

            this.browseLocations = new List<BrowseLocations>();

            this.browseLocations.Add(new BrowseLocations()
            {
                FullPath = captureConnectionSearch,
                DisplayName = LC.gs("_PrideNix_Audio_Library")
            });

            this.browseLocations.Add(new BrowseLocations()
            {
                FullPath = Environment.GetFolderPath(Environment.SpecialFolder.MyMusic),
                DisplayName = "My Music"
            });

            this.browseLocations.Add(new BrowseLocations()
            {
                FullPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                DisplayName = "My Documents"
            });

            this.cbBrowseLocation.ItemsSource = this.browseLocations;

            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                List<BrowseLocations> drives = new List<BrowseLocations>();
                foreach (DriveInfo item in System.IO.DriveInfo.GetDrives())
                {
                    // A drive that throws while being read is logged and left out, so the other
                    // drives are still listed.
                    try
                    {
                        if (item.IsReady)
                        {
                            // The shown text is the volume label followed by the root in brackets;
                            // a drive labelled Data at D:\ shows as "Data (D:\)".
                            drives.Add(new BrowseLocations()
                            {
                                FullPath = item.Name,
                                DisplayName = item.VolumeLabel + " (" + item.Name + ")"
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        ErrorLog.LogError(ex, "SetupLocations - DriveInfo");
                    }
                }
                return drives;
            }).ContinueWith(t =>
            {
                // Refreshing the items on the UI thread makes the combo box show the drives added
                // by the background task; a List gives no change notice by itself.
                this.browseLocations.AddRange(t.Result);
                this.cbBrowseLocation.Items.Refresh();
            }, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
        }

        public string SelectedImagePath
        {
            get;
            set;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Replaces the whole tree with a single root node for thePath. Setting IsExpanded after
        /// the node is added raises folder_Expanded, which swaps the placeholder for the first
        /// level of subfolders.
        /// </summary>
        private void LoadTreeView(string thePath, string rootname)
        {
            this.foldersItem.Items.Clear();

            var item = new TreeViewItem();
            item.Header = rootname;
            item.Tag = thePath;
            item.FontWeight = FontWeights.Normal;
            item.Items.Add(this.dummyNode);
            item.Expanded += new RoutedEventHandler(folder_Expanded);

            this.foldersItem.Items.Add(item);

            item.IsExpanded = true;

            this.foldersItem.LayoutUpdated += foldersItem_LayoutUpdated;
        }

        void foldersItem_LayoutUpdated(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Scrolls the folder tree by 3 units when the point is within 20 units of the bottom or
        /// top of the viewport, keeping the offset between 0 and ScrollableHeight. With
        /// ViewportHeight 300, Y 290 and offset 100 it scrolls to 103; with Y 10 and offset 1 it
        /// gets -2 and stops at 0.
        /// </summary>
        internal void ScrollIfNeeded(Point mouseLocation)
        {
            if (this.ScrollViewer != null)
            {
                double height = 0;

                if (ScrollViewer.ViewportHeight - mouseLocation.Y < 20)
                {
                    //Scroll down
                    height = 3;
                }
                else if (mouseLocation.Y < 20)
                {
                    //Scroll up
                    height = -3;
                }

                if (height != 0)
                {
                    height = height + ScrollViewer.VerticalOffset;

                    if (height < 0)
                        height = 0;
                    else if (height > ScrollViewer.ScrollableHeight)
                        height = ScrollViewer.ScrollableHeight;

                    ScrollViewer.ScrollToVerticalOffset(height);
                }
            }
        }

        /// <summary>
        /// Takes the tree's ScrollViewer as the first child of the tree's first visual child. Only
        /// a found viewer is cached, so the search runs again until one is found.
        /// </summary>
        private ScrollViewer ScrollViewer
        {
            get
            {
                if (this.m_scrollViewer == null)
                {
                    DependencyObject border = VisualTreeHelper.GetChild(this.foldersItem, 0);

                    if (border != null)
                    {
                        this.m_scrollViewer = VisualTreeHelper.GetChild(border, 0) as ScrollViewer;
                    }
                }

                return this.m_scrollViewer;
            }
        }

        /// <summary>
        /// Subfolders are loaded only on the first expansion, which is recognised by the
        /// placeholder being the only child; later expansions keep the children already there.
        /// </summary>
        private void folder_Expanded(object sender, RoutedEventArgs e)
        {
            TreeViewItem item = (TreeViewItem)sender;
            if (item.Items.Count == 1 && item.Items[0] == this.dummyNode)
            {
                item.Items.Clear();
                try
                {
                    foreach (string s in System.IO.Directory.GetDirectories(item.Tag.ToString()))
                    {
                        DirectoryInfo dir = new DirectoryInfo(s);

                        // Hidden folders are skipped. Each new node gets its own placeholder and
                        // this handler, so it also loads lazily.
                        if ((dir.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden)
                        {
                            var iItem = new TreeViewItem();
                            // The header is the text after the last backslash, so C:\Music\Rock
                            // shows as Rock.
                            iItem.Header = s.Substring(s.LastIndexOf("\\") + 1);
                            iItem.Tag = s;
                            iItem.FontWeight = FontWeights.Normal;
                            iItem.Items.Add(this.dummyNode);
                            iItem.Expanded += this.folder_Expanded;

                            // Inside the built-in library each child is expanded as soon as it is
                            // created, which runs this handler on it in turn, so the library tree
                            // opens level by level.
                            if (this.cbBrowseLocation.SelectedIndex == 0)
                            {
                                iItem.IsExpanded = true;
                            }

                            item.Items.Add(iItem);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            if (this.cbBrowseLocation.SelectedIndex == 0)
            {
                item.IsExpanded = true;
            }
        }

        /// <summary>
        /// Rebuilds the file list for the selected folder. The collection is cleared first, so a
        /// folder that cannot be read shows an empty list.
        /// </summary>
        private void foldersItem_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeViewItem item = (TreeViewItem)((TreeView)sender).SelectedItem;
            if (item == null)
            {
                return;
            }

            this._SoundFileCollection.Clear();

            try
            {
                DirectoryInfo directorySelected = new DirectoryInfo(item.Tag.ToString());

                // Extensions are compared without their dot and in lower case against
                // PrideNixProject.AudioExtension, so ".MP3" matches "mp3".
                foreach (FileInfo fileInfo in directorySelected.GetFiles()
                    .Where(o => PrideNixProject.AudioExtension
                        .Contains(o.Extension.Trim(".".ToCharArray())
                        .ToLower())).ToArray())
                {
                    // Each file has its own try, so a file that cannot be decoded is logged and
                    // skipped and the rest of the folder is still listed.
                    try
                    {
                        this._SoundFileCollection.Add(new SoundFileData(fileInfo));
                    }
                    catch (Exception fileEx)
                    {
                        ErrorLog.LogError(fileEx, "foldersItem_SelectedItemChanged");
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogError(ex, "foldersItem_SelectedItemChanged");
            }
        }

        public ObservableCollection<SoundFileData> SoundFileCollection
        {
            get
            {
                return this._SoundFileCollection;
            }
        }

        /// <summary>
        /// The window closes even when no file is selected or no callback is set; in those cases
        /// nothing is opened.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (this.OpenFile != null)
            {
                if (this.selectedSoundFile != null)
                {
                    this.OpenFile(this.selectedSoundFile.FullName, this.tbCustomName.Text);
                }
            }

            Window w = Window.GetWindow(this);

            w.Close();
        }

        /// <summary>
        /// Plays selectedSoundFile from its start. The output is created on first use and stopped
        /// if it is busy. The reader is kept when the same file is played again and replaced for a
        /// different file. A file that fails to open is logged and leaves reader null, so nothing
        /// plays.
        /// </summary>
        void Play()
        {
            if (this.selectedSoundFile == null)
            {
                return;
            }
            var filename = this.selectedSoundFile.FullName;

            if (string.IsNullOrEmpty(filename))
            {
                return;
            }

            if (wavePlayer == null) CreatePlayer();
            if (wavePlayer.PlaybackState != PlaybackState.Stopped)
            {
                wavePlayer.Stop();
            }

            if (this.lastPlayed != filename)
            {
                if (this.reader != null)
                {
                    this.reader.Dispose();
                    this.reader = null;
                }
            }

            // Init runs only with a newly opened reader, so playing the same file again reuses the
            // output that is already set up.
            if (this.reader == null)
            {
                try
                {
                    this.reader = new MediaFoundationReader(filename);
                    this.lastPlayed = filename;
                    wavePlayer.Init(reader);
                }
                catch (Exception ex)
                {
                    ErrorLog.LogError(ex, "Create MediaFoundationReader", filename);
                    if (this.reader != null)
                    {
                        this.reader.Dispose();
                        this.reader = null;
                    }
                }
            }

            if (this.reader == null)
            {
                return;
            }

            // Rewinds so that a replay, or a preview that was stopped partway, starts at the
            // beginning.
            reader.Seek(0, SeekOrigin.Begin);
            wavePlayer.Play();
        }

        /// <summary>
        /// The PlaybackStopped handler puts the play icon back on the last used row button.
        /// </summary>
        private void CreatePlayer()
        {
            wavePlayer = new WaveOutEvent();
            wavePlayer.PlaybackStopped += WavePlayerOnPlaybackStopped;
        }

        /// <summary>
        /// The icon is reset only while the player reports Stopped, so a stop notice that arrives
        /// after a new preview has started leaves the pause icon in place.
        /// </summary>
        void WavePlayerOnPlaybackStopped(object sender, StoppedEventArgs stoppedEventArgs)
        {
            if (this.wavePlayer != null)
            {
                if (this.wavePlayer.PlaybackState == PlaybackState.Stopped)
                {
                    this.ResetLastPlayButton();
                }
            }
        }

        /// <summary>
        /// The row button's content is expected to be an Image, whose source is set back to the
        /// play icon.
        /// </summary>
        private void ResetLastPlayButton()
        {
            if (this.lastPlayedButtonRef != null)
            {
                Image playbackImage = (System.Windows.Controls.Image)this.lastPlayedButtonRef.Content;
                playbackImage.Source = LocalizeTools.PlayBtnIcon.Img;
            }
        }

        /// <summary>
        /// The suggested name is the file name without its extension, with underscores turned into
        /// spaces, so rain_on_roof.mp3 gives "rain on roof".
        /// </summary>
        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                var fileData = (SoundFileData)e.AddedItems[0];
                this.selectedSoundFile = fileData.FileInfo;
                this.tbCustomName.Text = Path.GetFileNameWithoutExtension(selectedSoundFile.Name).Replace("_", " ");
            }
        }

        public bool IsPlaying
        {
            get
            {
                return wavePlayer != null && wavePlayer.PlaybackState == PlaybackState.Playing;
            }
        }

        public bool IsStopped
        {
            get
            {
                return wavePlayer == null || wavePlayer.PlaybackState == PlaybackState.Stopped;
            }
        }
        /// <summary>
        /// Each location choice rebuilds the folder tree, rooted at that location.
        /// </summary>
        private void cbBrowseLocation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                var obj = (ZuImportAudio.BrowseLocations)e.AddedItems[0];

                LoadTreeView(obj.FullPath, obj.DisplayName);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            var owWindow = Window.GetWindow(this);

            if (owWindow != null)
            {
                owWindow.Close();
            }
        }

        /// <summary>
        /// The slider sets the volume only while a player exists.
        /// </summary>
        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (this.wavePlayer != null)
            {
                this.wavePlayer.Volume = (float)this.sliderVolume.Value;
            }
        }

        /// <summary>
        /// Hides this control while the system file dialog is open. After a confirmed choice, the
        /// file is passed to OpenFile only if it exists, and the window closes. A cancelled dialog
        /// shows the control again.
        /// </summary>
        private void btnOSDialog_Click(object sender, RoutedEventArgs e)
        {
            Window owWindow = Window.GetWindow(this);
            OpenFileDialog ofd = new OpenFileDialog();

            // Set filter for file extension
            ofd.Filter = PrideNixProject.AudioExtensionFilterFull;

            // Display OpenFileDialog by calling ShowDialog method 
            this.Visibility = Visibility.Hidden;
            bool? result = ofd.ShowDialog(owWindow);

            if (result == true)
            {
                if (this.OpenFile != null)
                {
                    if (!string.IsNullOrWhiteSpace(ofd.FileName) && File.Exists(ofd.FileName))
                    {
                        this.OpenFile(ofd.FileName, this.tbCustomName.Text);
                    }
                }

                owWindow.Close();
            }
            else
            {
                this.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Play button of a row: its Tag holds the row's FileInfo and its content is an Image.
        /// Pressing it while its own file is playing stops playback and shows the play icon. Any
        /// other press resets the previously used button, shows the pause icon here and plays this
        /// file from the start.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var button = (Button)sender;
            Image playbackImage = (System.Windows.Controls.Image)button.Content;
            var file = (FileInfo)button.Tag;
            this.selectedSoundFile = file;

            this.ResetLastPlayButton();

            if (wavePlayer != null)
            {
                if (wavePlayer.PlaybackState == PlaybackState.Playing)
                {
                    if (lastPlayed == file.FullName)
                    {
                        wavePlayer.Stop();
                        playbackImage.Source = LocalizeTools.PlayBtnIcon.Img;
                        return;
                    }
                }
            }

            playbackImage.Source = LocalizeTools.PauseBtnIcon.Img;
            Play();

            // Remembered so that ResetLastPlayButton can give this button the play icon back
            // later.
            this.lastPlayedButtonRef = button;
        }

        /// <summary>
        /// Filename already has no extension, so this call also drops any text after another dot:
        /// a.b.mp3 has the row Filename a.b, which gives "a".
        /// </summary>
        private void dgSounds_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                var fileData = (SoundFileData)e.AddedItems[0];
                this.selectedSoundFile = fileData.FileInfo;
                this.tbCustomName.Text = Path.GetFileNameWithoutExtension(fileData.Filename);
            }
        }

        private void dgSounds_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Point pt = e.GetPosition(dgSounds);
        }

        /// <summary>
        /// Opens the double-clicked row at once, using the row's Filename rather than tbCustomName,
        /// then closes the window.
        /// </summary>
        private void Row_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            var row = sender as DataGridRow;
            if (row == null)
            {
                return;
            }
            if (!(row.Item is SoundFileData))
            {
                return;
            }

            this.selectedSoundFile = ((SoundFileData)row.Item).FileInfo;
            this.OpenFile(this.selectedSoundFile.FullName, ((SoundFileData)row.Item).Filename);

            Window w = Window.GetWindow(this);

            if (w != null)
            {
                w.Close();
            }
        }
    }
}
