/*
 * Lets the user browse folders for images and videos, preview one, and hand the chosen paths back
 * to whoever opened the hosting window. When the control loads, it builds a list of browse
 * locations and binds it to the location combo box. Choosing a location fills a lazily expanded
 * folder tree and a list of one ZuImportImgItem per matching file. Clicking an item previews it,
 * and the import buttons gather the selected paths into filenames and close the window. A video
 * import is first routed through meMediaPlayer, whose ImportComplete event replaces the result
 * with a single path before closing, and files picked in the OS dialog pass through ImportList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Windows.Media;
using ZuGraphics;
using Size = System.Windows.Size;
using System.Windows.Forms.Integration;
using System.ComponentModel;
using LorriBex;
using System.Windows.Input;
using System.IO.Pipes;
using System.Windows.Threading;
using PrideNix.Conversion;
using ZuiOSLib;
using System.Threading.Tasks;
using Microsoft.Win32;


namespace PrideNix.Dialogs
{
    public partial class ZuImportMedia : UserControl
    {
        /// <summary>
        /// Kinds of start location; SetupLocations maps each to a start folder, window title and
        /// root display name.
        /// </summary>
        public enum ImportImageVideoLocations { PrideNixBackgrounds,PrideNixForegrounds,PrideNixSprites,MyPictures,MyVideos, PrideNixImportedVideos}
        /// <summary>
        /// Passed to every ZuImportImgItem; when false, LoadFilenames keeps only the first selected
        /// item.
        /// </summary>
        private bool alllowMultipleSelections;
        private ImportImageVideoLocations baseLocation;
        /// <summary>
        /// Compared case-insensitively by name without extension in FolderSelected, so a matching
        /// file is selected and previewed as soon as its folder is listed.
        /// </summary>
        private string autoSelectInitalFile;
        /// <summary>
        /// Display name for the first browse location; when null, SetupLocations falls back to the
        /// start folder's own name.
        /// </summary>
        private string rootDescription;
        private string initalDir;
        /// <summary>
        /// The dialog's result, read through Filename and Filenames after the window closes; it
        /// stays null if the window is closed through Cancel.
        /// </summary>
        private string[] filenames;
        private bool convertImmediately;
        private string projectSoundName;
        /// <summary>
        /// Placeholder child put under every unloaded tree node so the node can be expanded;
        /// folder_Expanded treats a node whose only child is this value as not yet loaded.
        /// </summary>
        private object dummyNode = null;

        public Action<string> OpenFile;


        /// <summary>
        /// Most setup waits for Loaded, because SetupLocations needs the hosting window, which it
        /// casts to ZuAlertView.
        /// </summary>
        public ZuImportMedia(ImportImageVideoLocations importLocation, bool multiSelect, string autoSelectFile = null)
        {
            InitializeComponent();

            Margin = new Thickness(0, 0, 0, 0);
            baseLocation = importLocation;
            alllowMultipleSelections = multiSelect;
            Loaded += ZuImportMedia_Loaded;
            autoSelectInitalFile = autoSelectFile;
            
            // Mirrors the media player's clip name into the file name label while a video is
            // previewed.
            meMediaPlayer.tbClipName.TextChanged += TbClipName_TextChanged;
            btnImportAsFrames.Content = LC.gs("Import");
        }

        private void TbClipName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Edits made before the control is loaded are not copied to the label.
            if (IsLoaded)
                lblFileanme.Content=meMediaPlayer.tbClipName.Text;              
        }


      
        #region Setup form
        private void ZuImportMedia_Loaded(object sender, RoutedEventArgs e)
        {
            cbBrowseLocation.SelectedIndex = 0;
            SetupLocations();


            // The media player raises this when its own import finishes. The single resulting path
            // replaces anything LoadFilenames stored, and Dispatcher.Invoke lets the window close
            // on the UI thread whichever thread raised the event.
            meMediaPlayer.ImportComplete += (filename) =>
                {
                    filenames = new string[] { filename };
                    Dispatcher.Invoke(() =>
                    {
                        var window = Window.GetWindow(this);
                        if (window != null)
                            window.Close();
                    });
                };

        }

        #endregion

        #region Retrieve Result Properties

        /// <summary>
        /// First result path, or null when nothing was chosen or the dialog was cancelled.
        /// </summary>
        public string Filename
        {
            get
            {
                if (filenames != null && filenames.Length > 0)
                    return filenames[0];
                else
                    return null;
            }
        }

        /// <summary>
        /// Null after Cancel; an empty array if an import button was pressed with no item selected.
        /// </summary>
        public string[] Filenames
        {
            get
            {
                return filenames; 
            }
        }

        /// <summary>
        /// True when the dialog was closed through the Import As Frames button, false for Import As
        /// Video Clip.
        /// </summary>
        public bool ConvertImmediately { get { return convertImmediately; } }

        public string CustomClipName {  get { return meMediaPlayer.tbClipName.Text; } }

        /// <summary>
        /// Walks the items in display order and collects the selected ones. For example, with items
        /// A, B, C where B and C are selected, multi-select gives [B, C] and single-select gives
        /// [B].
        /// </summary>
        private void LoadFilenames()
        {
            List<string> selectedFilenames = new List<string>();

            foreach (ZuImportImgItem itm in stkImages.Children)
            {
                if (itm.IsSelected)
                {
                    selectedFilenames.Add(itm.ImagePath);
                    if (!alllowMultipleSelections)
                        break;
                }
            }

            filenames = selectedFilenames.ToArray();
        }

        public string ProjectSoundName
        {
            get
            {
                return projectSoundName;
            }
        }
        
        #endregion

        #region Location history
        /// <summary>
        /// The list lives in the project's interface settings, not in this control, so every read
        /// and write goes through that shared object; SetupLocations replaces it with a fresh list
        /// each time.
        /// </summary>
        List<BrowseLocations> browseLocations
        {
            get
            {
                return PrideNixProject.theProject.TheInterfaceSettings.BrowseLocations;
            }
            set
            {
                PrideNixProject.theProject.TheInterfaceSettings.BrowseLocations = value; 
            }
        }

        /// <summary>
        /// Paths are compared with exact string equality, so the same folder written with different
        /// casing counts as new. A position of -1 appends; any other value inserts there, for
        /// example 0 to put a custom folder first.
        /// </summary>
        private void addLocationIfNotExists(BrowseLocations loc, int position = -1)
        {
            if (browseLocations.Where(b => b.FullPath == loc.FullPath).Count() == 0)
            {
                if (position == -1)
                    browseLocations.Add(loc);
                else
                    browseLocations.Insert(position, loc);
            }
        }

        #endregion

        private void SetupLocations()
        {
            // The bundled media libraries are looked up relative to the application's base
            // directory.
            var progressDir = System.AppDomain.CurrentDomain.BaseDirectory;
            var tbTitleText = "";

            switch(baseLocation)
            {
                case ImportImageVideoLocations.PrideNixForegrounds:
                    initalDir = Path.Combine(progressDir, "MediaLib\\Scene Library\\Foregrounds");
                    tbTitleText = LC.gs("_Import_Foreground");
                    rootDescription = LC.gs("_PrideNix_Foregrounds");
                    break;

                case ImportImageVideoLocations.PrideNixBackgrounds:
                    initalDir = Path.Combine(progressDir, "MediaLib\\Scene Library\\Backgrounds");
                    tbTitleText = LC.gs("_Import_Background");
                    rootDescription = LC.gs("_PrideNix_Backgrounds");
                    break;

                case ImportImageVideoLocations.PrideNixSprites:
                    initalDir = Path.Combine(progressDir, "MediaLib\\Sprite Library");
                    tbTitleText = LC.gs("_Import_Sprite");
                    rootDescription = LC.gs("_PrideNix_Sprites");
                    break;

                case ImportImageVideoLocations.MyPictures:
                    initalDir = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                    rootDescription = LC.gs("_My_Pictures");
                    tbTitleText = LC.gs("_Import_Pictures");
                    break;

                case ImportImageVideoLocations.MyVideos:
                    initalDir = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
                    rootDescription = LC.gs("_My_Videos");
                    tbTitleText = LC.gs("_Import_Video");
                    break;

                case ImportImageVideoLocations.PrideNixImportedVideos:
                    initalDir = PrideNixProject.FullPathToImportedVideosFolder;
                    rootDescription = "PrideNix Imported Videos";
                    tbTitleText = LC.gs("_Import_Video");
                    break;
            }
            ((ZuAlertView)Window.GetWindow(this)).lblTitle.Content = tbTitleText;


            // Uses rootDescription when set, otherwise the last segment of the start folder, for
            // example "Foregrounds" from "...\\Scene Library\\Foregrounds".
            var rootFolderName = rootDescription ?? Path.GetFileNameWithoutExtension(initalDir);

            // Starting from an empty list means the start folder always becomes entry 0, which the
            // tree code treats as the home location.
            browseLocations = new List<BrowseLocations>();
            addLocationIfNotExists(new BrowseLocations() { FullPath = initalDir, DisplayName = rootFolderName});

            // My Pictures is skipped here when it is the start folder, since it is already entry 0
            // under its own name.
            if(baseLocation != ImportImageVideoLocations.MyPictures)
                addLocationIfNotExists(new BrowseLocations() { FullPath = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), DisplayName = LC.gs("_My_Pictures") });

            addLocationIfNotExists(new BrowseLocations() { FullPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal), DisplayName = "My Documents" });

            if (baseLocation != ImportImageVideoLocations.MyVideos)
                addLocationIfNotExists(new BrowseLocations() { FullPath = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos), DisplayName = LC.gs("_My_Videos") });
            if (baseLocation != ImportImageVideoLocations.PrideNixImportedVideos)
                addLocationIfNotExists(new BrowseLocations() { FullPath = PrideNixProject.FullPathToImportedVideosFolder, DisplayName = "PrideNix Imported Videos" });

            // The drive queries run on a worker task so they do not hold the UI thread. Each drive
            // is tried on its own, so a failing drive is logged and the rest are still added.
            Task.Factory.StartNew(() =>
                {
                    foreach (var drive in System.IO.DriveInfo.GetDrives())
                    {
                        try
                        {
                            if (drive.IsReady)
                                addLocationIfNotExists(new BrowseLocations() { FullPath = drive.Name, DisplayName = drive.VolumeLabel + " (" + drive.Name + ")" });
                        }
                        catch (Exception ex)
                        {
                            ErrorLog.LogError(ex, "SetupLocations - DriveInfo");
                        }
                    }

                    // An entry with a null FullPath is added last; BrowseLocationSelected treats a
                    // null path as a request to open the folder picker.
                    addLocationIfNotExists(new BrowseLocations() { FullPath = null, DisplayName = LocalizeTools.GetString("_Select_another_location")});
                }).ContinueWith((t) =>
                    {
                        // Runs after the worker task finishes, on the synchronization context of
                        // the calling thread, so the combo box can be touched. Items must be empty
                        // before ItemsSource is set, which is why btnResetList_Click detaches
                        // ItemsSource before calling this method again.
                        cbBrowseLocation.Items.Clear();

                        cbBrowseLocation.ItemsSource = browseLocations;

                        // Selecting the start folder raises cbBrowseLocation_SelectionChanged,
                        // which loads its tree and files; the loop stops at the first matching
                        // path.
                        for (int i = 0; i < browseLocations.Count; i++)
                        {
                            if (browseLocations[i].FullPath == initalDir)
                            {
                                cbBrowseLocation.SelectedIndex = i;

                                return;
                            }
                        }
                    }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        public string SelectedImagePath { get; set; }

        public event SelectionChangedHandler SelectionChanged;

        private void SetupPictureBox()
        {
            WindowsFormsHost host = new WindowsFormsHost();
            pbDisplay = new System.Windows.Forms.PictureBox();
            pbDisplay.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            host.Child = pbDisplay;
            host.Background = Brushes.Red;
            host.Width = 200;
            host.Height = 200;
            gridDisplay.Children.Add(host);
        }
        
        #region TreeView
        public delegate void SelectionChangedHandler(string path);

        private System.Windows.Forms.PictureBox pbDisplay;
        private ScrollViewer m_scrollViewer;

        /// <summary>
        /// Replaces the tree with a single root node for the chosen location. Setting IsExpanded
        /// after the node is added raises Expanded, so folder_Expanded loads the first level of
        /// subfolders straight away.
        /// </summary>
        private void LoadTreeView(string thePath, string rootname)
        {
            foldersItem.Items.Clear();
            TreeViewItem d = new TreeViewItem();
            d.Header = rootname;
            d.Tag = thePath;
            d.FontWeight = System.Windows.FontWeights.Normal;
            d.Items.Add(dummyNode);
            d.Expanded += new RoutedEventHandler(folder_Expanded);
            foldersItem.Items.Add(d);
            d.IsExpanded = true;


            foldersItem.LayoutUpdated += foldersItem_LayoutUpdated;
        }
        void foldersItem_LayoutUpdated(object sender, EventArgs e)
        {
        }


        /// <summary>
        /// Scrolls the folder tree by 3 units when the point is within 20 units of its bottom or
        /// top edge, clamped to 0..ScrollableHeight. For example, with ViewportHeight 300 and Y
        /// 290, 300 - 290 = 10 &lt; 20, so a VerticalOffset of 100 becomes 103.
        /// </summary>
        internal void ScrollIfNeeded(System.Windows.Point mouseLocation)
        {
            if (ScrollViewer != null)
            {
                double offsetY = 0;

                if(ScrollViewer.ViewportHeight -mouseLocation.Y <20)
                    offsetY = 3;
                else if (mouseLocation.Y < 20)
                    offsetY = -3;

                if (offsetY != 0)
                {
                    offsetY += ScrollViewer.VerticalOffset;
                    if (offsetY < 0) offsetY = 0;
                    else if (offsetY > ScrollViewer.ScrollableHeight) offsetY = ScrollViewer.ScrollableHeight;
                    ScrollViewer.ScrollToVerticalOffset(offsetY);
                }
            }
        }

        /// <summary>
        /// Finds the tree's ScrollViewer as the first child of its first visual child, which
        /// depends on the TreeView template having been applied, and caches it after the first
        /// successful lookup.
        /// </summary>
        ScrollViewer ScrollViewer
        {
            get
            {
                if (m_scrollViewer == null)
                {
                    DependencyObject firstChild = VisualTreeHelper.GetChild(foldersItem, 0);
                    if (firstChild != null)
                        m_scrollViewer = VisualTreeHelper.GetChild(firstChild, 0) as ScrollViewer;
                }
                return m_scrollViewer;
            }

        }


        private void AddDirContents(string path, ItemCollection Items)
        {
            Items.Clear();
            try
            {
                foreach (string s in Directory.GetDirectories(path))
                {
                    DirectoryInfo d = new DirectoryInfo(s);
                    if ((d.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden)
                    {
                        TreeViewItem item = new TreeViewItem();
                        item.Header = s.Substring(s.LastIndexOf("\\") + 1);
                        item.Tag = s;
                        item.FontWeight = FontWeights.Normal;
                        item.Items.Add(dummyNode);
                        item.Expanded += new RoutedEventHandler(folder_Expanded);

                        if (cbBrowseLocation.SelectedIndex == 0)
                            item.IsExpanded = true;

                        Items.Add(item);
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Path of the last location loaded by BrowseLocationSelected, so choosing the same
        /// location again does not reload it.
        /// </summary>
        string lastSelectedFolder = null;

        /// <summary>
        /// Loads subfolders lazily. Only a node whose single child is the placeholder is filled, so
        /// collapsing and expanding again keeps the existing children.
        /// </summary>
        private void folder_Expanded(object sender, RoutedEventArgs e)
        {
            TreeViewItem item = (TreeViewItem)sender;
            if (item.Items.Count == 1 && item.Items[0] == dummyNode)
            {
                item.Items.Clear();
                try
                {
                    // Hidden folders are left out, and each header is the text after the last
                    // backslash, for example "Trees" from "C:\\Lib\\Trees". Any exception, such as
                    // a folder the user cannot read, is swallowed and leaves the node empty.
                    foreach (string s in Directory.GetDirectories(item.Tag.ToString()))
                    {
                        DirectoryInfo d = new DirectoryInfo(s);
                        if ((d.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden)
                        {
                            TreeViewItem item2 = new TreeViewItem();
                            item2.Header = s.Substring(s.LastIndexOf("\\") + 1);
                            item2.Tag = s;
                            item2.FontWeight = FontWeights.Normal;
                            item2.Items.Add(dummyNode);
                            item2.Expanded += new RoutedEventHandler(folder_Expanded);

                            // On the home location of a bundled library, child nodes are set
                            // expanded, and their headers are replaced by LC.gs applied to the
                            // folder name.
                            if (cbBrowseLocation.SelectedIndex == 0)
                            {
                                if(baseLocation == ImportImageVideoLocations.PrideNixBackgrounds || baseLocation == ImportImageVideoLocations.PrideNixForegrounds || baseLocation == ImportImageVideoLocations.PrideNixSprites)
                                {
                                    item2.IsExpanded = true;
                                    item2.Header = LC.gs(item2.Header.ToString());
                                }
                            }

                            item.Items.Add(item2);
                        }
                    }
                }
                catch (Exception) { }
            }

            // On the home location, the expanded node is kept open.
            if(cbBrowseLocation.SelectedIndex==0)
                item.IsExpanded = true;
        }


        /// <summary>
        /// SelectedItem is null when the selection is cleared; otherwise the node's Tag holds the
        /// full folder path.
        /// </summary>
        private void foldersItem_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeViewItem item = (TreeViewItem)((TreeView)sender).SelectedItem;
            if (item == null) return;
            FolderSelected(item.Tag.ToString());
        }

        private void ClearStkImages()
        {
            foreach (var ctrl in stkImages.Children)
            {
                var itk = (ZuImportImgItem)ctrl;
                itk.MouseDown -= ThisImg_MouseDown;
                itk.DeSelectOthers -= ThisImg_DeSelectOthers;
                itk.ShiftClicked -= ThisImg_ShiftClicked;
                itk.Dispose();
            }

            stkImages.Children.Clear();
        }
        /// <summary>
        /// Rebuilds the file list for one folder (subfolders are not scanned), then refreshes
        /// thumbnails and scrolls back to the top.
        /// </summary>
        private void FolderSelected(string path)
        {
            stkImages.Children.Clear();
            var theComputer = new DirectoryInfo(path);

            try
            {
                // Files are kept when their extension, with the dot trimmed and lowercased, is in
                // ImageAndVideoExtensionFilter; for example "Photo.JPG" gives "jpg". A failure to
                // read the folder is logged, while a failure building one item only skips that
                // file.
                foreach (var file in theComputer.GetFiles().Where(o => PrideNixProject.ImageAndVideoExtensionFilter.Contains(o.Extension.Trim(".".ToCharArray()).ToLower())).ToArray())
                {
                    try
                    {
                        ZuImportImgItem itm = new ZuImportImgItem(file.FullName, alllowMultipleSelections);
                        itm.MouseDown += ThisImg_MouseDown;
                        itm.DeSelectOthers += ThisImg_DeSelectOthers;
                        itm.ShiftClicked += ThisImg_ShiftClicked;

                        // A null autoSelectInitalFile never matches, because string.Compare ranks
                        // any non-null name above null.
                        if (string.Compare(Path.GetFileNameWithoutExtension(file.FullName), Path.GetFileNameWithoutExtension(autoSelectInitalFile), true) == 0)
                        {
                            itm.IsSelected = true;
                            ItemSelected(itm);
                        }

                        // Maps the item's bounds into scrollImageList's coordinates and intersects
                        // them with its rendered area; an empty intersection means the item is
                        // scrolled out of view.
                        itm.IsVisibleInScroll = (ctrl) =>
                        {
                            Rect visibleRect = ctrl.TransformToAncestor(scrollImageList).TransformBounds(new Rect(new Point(0, 0), new Size(ctrl.Width, ctrl.Height)));
                            Rect viewport = Rect.Intersect(new Rect(new Point(0, 0), scrollImageList.RenderSize), visibleRect);
                            if (viewport.Equals(Rect.Empty))
                            {
                                return false; // hidden
                            }
                            return true;
                        };

                        stkImages.Children.Add(itm);                        
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogError(ex, "foldersItem_SelectedItemChanged");
            }
            
            // Called once here because no scroll event fires for a freshly filled list.
            UpdateVisibleThumbnails();

            scrollImageList.ScrollToTop();
        }

        /// <summary>
        /// Anchor for shift-click range selection, set by ItemSelected when Shift is not held and
        /// cleared by ThisImg_DeSelectOthers.
        /// </summary>
        ZuImportImgItem firstShiftItem = null;

        /// <summary>
        /// Selects every item from the anchor, or from the first item when there is none, down to
        /// and including the clicked item, without clearing other selections. For example, with
        /// items A to D, anchor B and a click on D, items B, C and D become selected.
        /// </summary>
        void ThisImg_ShiftClicked(object sender, EventArgs e)
        {
            bool between = false;
            
            foreach (ZuImportImgItem theUserControl in stkImages.Children)
            {
                if (theUserControl == firstShiftItem || firstShiftItem == null)
                    between = true;

                if (between == true)
                    theUserControl.IsSelected=true;

                if (theUserControl == (ZuImportImgItem)sender)
                    break;
            }
        }

        /// <summary>
        /// Clears the anchor and deselects all items except the sender.
        /// </summary>
        void ThisImg_DeSelectOthers(object sender, EventArgs e)
        {
            firstShiftItem = null;
            foreach (ZuImportImgItem theUserControl in stkImages.Children)
            {
                if (theUserControl != (ZuImportImgItem)sender)
                    theUserControl.IsSelected = false;
            }
        }

        void ThisImg_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ItemSelected((ZuImportImgItem)sender);
        }

        /// <summary>
        /// Shows a preview chosen by file extension; only one of imgDisplay and meMediaPlayer is
        /// left visible.
        /// </summary>
        private void ItemSelected(ZuImportImgItem item)
        {
            // With Shift held, the anchor is kept, so a shift-click extends the range from the
            // earlier item.
            if (!Keyboard.IsKeyDown(Key.RightShift) && !Keyboard.IsKeyDown(Key.LeftShift))
                firstShiftItem = item;

            var imgPath = item.ImagePath;
            var extension = Path.GetExtension(imgPath).ToLower().Trim(".".ToCharArray());

            lblFileanme.Content = Path.GetFileNameWithoutExtension(imgPath);

            meMediaPlayer.Visibility = System.Windows.Visibility.Hidden;

            // Gif is tested before the ImageExtensions check so it takes the animated path. A bad
            // URI falls back to clearing the animation, and Source is cleared so no earlier still
            // image stays on screen.
            if (extension== "gif")
            {
                try
                {
                    XamlAnimatedGif.AnimationBehavior.SetSourceUri(imgDisplay, new Uri(imgPath));
                }
                catch
                {
                    XamlAnimatedGif.AnimationBehavior.SetSourceUri(imgDisplay, null);
                }

                imgDisplay.Source=null;
                meMediaPlayer.Visibility = System.Windows.Visibility.Hidden;
                imgDisplay.Visibility = System.Windows.Visibility.Visible;
                return;
            }
            else if(PrideNixProject.ImageExtensions.Contains(extension))
            {
                meMediaPlayer.Visibility=System.Windows.Visibility.Hidden;
                imgDisplay.Visibility = System.Windows.Visibility.Visible;
                // Clears any gif animation left on imgDisplay from an earlier selection before the
                // still image is assigned.
                XamlAnimatedGif.AnimationBehavior.SetSourceUri(imgDisplay, null);
                imgDisplay.Source = ZuGraphics.ZuImage.FromFile(imgPath).Img;             
            }
            else if (PrideNixProject.VideoExtension.Contains(extension))
            {
                imgDisplay.Visibility = System.Windows.Visibility.Hidden;
                meMediaPlayer.Visibility = System.Windows.Visibility.Visible;

                // Hands the video to the media player, whose visibility StartImport later uses to
                // decide how to import.
                meMediaPlayer.Setup(imgPath);
                
            }
        }

        /// <summary>
        /// Records which import button was used before either path runs.
        /// </summary>
        private void StartImport(bool convertVidClipToFrames)
        {
            convertImmediately = convertVidClipToFrames;

            // With a video previewed, the selected paths are stored, and the media player's import
            // then raises ImportComplete, which overwrites them with its result and closes the
            // window. Otherwise the window closes at once with the selected paths.
            if (meMediaPlayer.Visibility==Visibility.Visible)
            {
                LoadFilenames();
                
                meMediaPlayer.StartImport();
            }
            else{                          
                LoadFilenames();
                Window.GetWindow(this).Close();
            }
        }

        
        /// <summary>
        /// Only BrowseLocations entries are acted on; selection changes that add nothing, such as
        /// the list being cleared, are ignored.
        /// </summary>
        void cbBrowseLocation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0 && e.AddedItems[0] is BrowseLocations)
            {
                BrowseLocations loc = (BrowseLocations)e.AddedItems[0];
                BrowseLocationSelected(loc);
            }
        }

        /// <summary>
        /// A null path opens the folder picker; any other path loads that location unless it is
        /// already the one shown.
        /// </summary>
        private void BrowseLocationSelected(BrowseLocations loc)
        {
            if (loc.FullPath == null)
                ChooseCustomLocation();
            else
            {
                if (lastSelectedFolder == loc.FullPath)
                    return;

                lastSelectedFolder = loc.FullPath;

                DirectoryInfo dir = new DirectoryInfo(loc.FullPath);

                // The tree column is shown only when the location has subfolders; a folder with
                // only files hides it and widens the preview from 425 to 433.
                if (dir.GetDirectories().Length > 0)
                {
                    LoadTreeView(loc.FullPath, loc.DisplayName);

                    // Widths are restored only when the tree was collapsed, so a width the user
                    // set with the splitter is kept.
                    if (colTree.Width.Value == 0)
                    {
                        colTree.Width = new GridLength(166);
                        colTreeSplitter.Width = new GridLength(6);
                        colPreview.Width = new GridLength(425);
                    }
                }
                else
                {

                    colTree.Width = new GridLength(0);
                    colTreeSplitter.Width = new GridLength(0);
                    colPreview.Width = new GridLength(433);
                }

                // The location's own files are listed straight away, without waiting for a tree
                // selection.
                FolderSelected(loc.FullPath);
            }

        }

        private void ChooseCustomLocation()
        {
            using (var dlg = new Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog())
            {
                dlg.IsFolderPicker = true;

                if (dlg.ShowDialog() == Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialogResult.Ok)
                {
                    BrowseLocations loc = new BrowseLocations();
                    loc.DisplayName = Path.GetFileNameWithoutExtension(dlg.FileName);
                    loc.FullPath = dlg.FileName;
                    // Inserted at position 0 and then selected by index 0, which raises the
                    // selection handler to load it.
                    addLocationIfNotExists(loc, 0);
                    // Refresh is needed because the bound List raises no change notifications.
                    cbBrowseLocation.Items.Refresh();

                    cbBrowseLocation.SelectedIndex = 0;
                }
            }

        }
        #endregion

        /// <summary>
        /// Closing here leaves filenames unset, so callers see null.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(this).Close();
        }

        /// <summary>
        /// Processes files one at a time by recursion, so they finish in input order and each video
        /// import starts only after the previous file is done. It consumes remainingFiles, so the
        /// caller's list ends up empty.
        /// </summary>
        private void ImportList(List<string> remainingFiles, Action<List<string>> finalAction, List<string> movedFiles = null)
        {
            if (remainingFiles.Count > 0)
            {
                if (movedFiles == null)
                    movedFiles = new List<string>();

                // For example, [a.png, b.mp4] adds a.png unchanged, then imports b.mp4 and adds
                // the path returned to the callback, then calls finalAction with both.
                var filename = remainingFiles[0];
                remainingFiles.RemoveAt(0);
                var extension = Path.GetExtension(filename);
                var recogFileType = PrideNixProject.RecognisedFileType(extension);
                // Continuing from the import callback is what keeps the order when the import
                // completes later.
                if (recogFileType == PrideNixProject.RecognisedFileTypes.VideoFile)
                {
                    PrideNixProject.theProject.ImportVideoIntoVideoSourcesFolderAsync(
                        filename, null, null,
                        false, (s) =>
                        {
                            movedFiles.Add(s);
                            ImportList(remainingFiles, finalAction, movedFiles);
                        }, null);
                }
                else
                {
                    movedFiles.Add(filename);
                    ImportList(remainingFiles, finalAction, movedFiles);
                }
            }
            else
            {
                // If the list is empty on the first call, finalAction receives null, because
                // movedFiles is only created on the non-empty path.
                if (finalAction != null)
                    finalAction(movedFiles);
            }
        }

        /// <summary>
        /// Lets the user pick files with the standard OS dialog instead of the built-in browser.
        /// </summary>
        private void btnOSDialog_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = PrideNixProject.VideoAndImageExtensionFilterFull;
            // The control is hidden while the OS dialog is open and shown again only if the dialog
            // is cancelled.
            this.Visibility = System.Windows.Visibility.Hidden;
            dlg.Multiselect = true;

            var result = dlg.ShowDialog();
            if (result == true)
            {
                var path = Path.GetDirectoryName(dlg.FileName);

                // The folder of the first picked file is added as a browse location at position 0,
                // unless that path is already listed.
                addLocationIfNotExists(new BrowseLocations() { DisplayName = Path.GetFileNameWithoutExtension(path), FullPath = path }, 0);

                List<string> selectedFiles = new List<string>(dlg.FileNames);

                // The whole window is hidden while the files are processed, and it closes once
                // ImportList reports the final list.
                Window.GetWindow(this).Visibility = System.Windows.Visibility.Hidden;
  
                ImportList(selectedFiles, (movedFiles) =>
                {
                    filenames = movedFiles.ToArray();
                    Dispatcher.Invoke(() =>
                    {
                        Window.GetWindow(this).Close();
                    });
                });
            }
            else
                this.Visibility = System.Windows.Visibility.Visible;
        }

        volatile bool updatingThumbnails = false;

        /// <summary>
        /// Fires for any scroll offset, extent or viewport change, so thumbnails are refreshed as
        /// items come into view.
        /// </summary>
        private void scrollImageList_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            UpdateVisibleThumbnails();
        }

        /// <summary>
        /// Calls UpdateThumbnail on every item in the list; items received their visibility test in
        /// FolderSelected.
        /// </summary>
        private void UpdateVisibleThumbnails()
        {
            updatingThumbnails = true;

            foreach (var itm in stkImages.Children)
                ((ZuImportImgItem)itm).UpdateThumbnail();

            updatingThumbnails = false;
        }

        /// <summary>
        /// Marks the import as to be converted immediately (ConvertImmediately becomes true).
        /// </summary>
        private void btnImportAsFrames_Click(object sender, RoutedEventArgs e)
        {
            StartImport(true);
        }

        /// <summary>
        /// Imports with ConvertImmediately left false.
        /// </summary>
        private void btnImportAsVideoClip_Click(object sender, RoutedEventArgs e)
        {
            StartImport(false);
        }

        /// <summary>
        /// Rebuilds the location list from scratch, dropping custom folders added earlier.
        /// </summary>
        private void btnResetList_Click(object sender, RoutedEventArgs e)
        {
            // ItemsSource is detached first because SetupLocations clears Items, which is not
            // allowed while ItemsSource is set.
            cbBrowseLocation.ItemsSource = null;
            browseLocations = null;
            SetupLocations();
        }
    }
}
