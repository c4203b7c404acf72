/*
 * Lets the user pick a location and lists that location's project folders in a grid, filtered by a
 * search box; selecting a row fills the summary panel, and Open passes that panel's project path
 * to OpenProjectClicked. The locations are built on a background task and then bound to the combo
 * box on the UI thread. Selecting a location loads the list, and the sentinel entry with a null
 * path opens a folder picker instead. projectsList holds the full unfiltered list, while
 * _projectFileList holds the rows currently shown, which the search rebuilds from projectsList. A
 * second route opens a project file directly through the standard file dialog.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.IO;
using System.Windows.Threading;
using ZuiOSLib;

namespace PrideNix.Dialogs
{
    public partial class ZuOpenProjectCrtl : UserControl
    {
        ObservableCollection<ZuiOSLib.PrideNixProject.PrideNixProjectSummary> projectFileCollection = new ObservableCollection<ZuiOSLib.PrideNixProject.PrideNixProjectSummary>();
        List<ZuiOSLib.PrideNixProject.PrideNixProjectSummary> projectsList = new List<ZuiOSLib.PrideNixProject.PrideNixProjectSummary>();

        /// <summary>
        /// Written by the background task in SetupLocations, so it is null until that task
        /// finishes; ChooseCustomLocation appends to it, which assumes the list already exists.
        /// </summary>
        List<BrowseLocations> browseLocations;

        class BrowseLocations
        {
            public string FullPath { get; set; }

            public string DisplayName { get; set; }

            public override string ToString()
            {
                return DisplayName;
            }
        }

        public ZuOpenProjectCrtl()
        {
            InitializeComponent();

            tbSearch.Watermark = ZuiOSLib.LC.gs("Search...");

            btnOK.Content = ZuiOSLib.LC.gs("Open");
            btnCancel.Content = ZuiOSLib.LC.gs("Cancel"); 

            SetupLocations();

            // Headers are set by column position, so columns 1 to 3 must stay in this order in the
            // XAML; column 0 is left as the XAML defines it.
            dgProjects.Columns[1].Header = ZuiOSLib.LC.gs("_Project_name");
            dgProjects.Columns[2].Header = ZuiOSLib.LC.gs("Modified");
            dgProjects.Columns[3].Header = ZuiOSLib.LC.gs("frames"); 

            projectSummaryDispla.Visibility = Visibility.Hidden; //not visible when no project is highlighted.
        }

        private void SetupLocations()
        {
            // Enumerating drives and reading volume labels can be slow, so the list is built off
            // the UI thread and only handed to the combo box in the continuation.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                string dfltproj = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "PrideNix Projects");

                browseLocations = new List<BrowseLocations>();
                browseLocations.Add(new BrowseLocations() { FullPath = dfltproj, DisplayName = "PrideNix Projects" });
                browseLocations.Add(new BrowseLocations() { FullPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal), DisplayName = "My Documents" });

                foreach (System.IO.DriveInfo i in System.IO.DriveInfo.GetDrives())
                {
                    try
                    {
                        // Reading VolumeLabel can throw for some drives, so each drive has its own
                        // try and a failing drive is logged and left out without losing the rest.
                        if (i.IsReady) browseLocations.Add(new BrowseLocations() { FullPath = i.Name, DisplayName = i.VolumeLabel + " (" + i.Name + ")" });
                    }
                    catch (Exception ex)
                    {
                        ZuiOSLib.ErrorLog.LogError(ex, "SetupLocations - DriveInfo", new string[] { } ); 
                    }
                }

                // The null FullPath marks this entry as the "choose a folder" command;
                // cbBrowseLocation_SelectionChanged checks for it.
                browseLocations.Add(new BrowseLocations() { FullPath = null, DisplayName = ZuiOSLib.LocalizeTools.GetString("_Select_another_location") });
            }).ContinueWith(new Action<Task>((tt) =>
            {
                this.Dispatcher.Invoke(() =>
                {
                    // WPF does not allow ItemsSource to be set while Items still holds entries, so
                    // Items is cleared first.
                    cbBrowseLocation.Items.Clear();
                    cbBrowseLocation.ItemsSource = browseLocations;
                    // Selecting index 0 raises SelectionChanged, which loads the project list for
                    // the default projects folder.
                    cbBrowseLocation.SelectedIndex = 0;
                });
            }), TaskScheduler.Current);
        }

        #region Tree Folders
        /// <summary>
        /// Null placeholder child that gives an unexpanded folder its expand arrow; folder_Expanded
        /// recognises it by comparing Items[0] with it.
        /// </summary>
        private object dummyNode = null;

        
        private void foldersItem_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeViewItem temp = (TreeViewItem)((TreeView)sender).SelectedItem;
            if (temp == null)
                return;

            // The folder counts as a project only if it directly contains a .z3d file, and only
            // the first one found is summarised; an unreadable file, or no such file, clears the
            // summary panel.
            DirectoryInfo dir = new DirectoryInfo(((WPF_Explorer_Tree.TreeViewInfoItem)temp.Tag).fullPath);

            var projfiles = dir.GetFiles("*.z3d");
            if (projfiles.Length > 0)
            {
                try
                {
                    var items = ZuiOSLib.PrideNixProject.GetProjectSummaryFromProjectFile(projfiles[0].FullName);
                    projectSummaryDispla.Setup(items);
                }
                catch (Exception)
                {
                    projectSummaryDispla.Setup(null); 
                }
            }
            else
                projectSummaryDispla.Setup(null); 
        }

        #endregion

        private void btnOSDialog_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dlg = new OpenFileDialog();

            dlg.Filter = "PrideNix Projects (*.z3dm;*.z3d)| *.z3dm;*.z3d";
            // The control hides while the dialog is open and stays hidden after a file is chosen;
            // it becomes visible again only when the dialog is cancelled.
            Visibility = Visibility.Hidden; 
            var newFile = dlg.ShowDialog();

            if (newFile == true)
            {
                if (OpenProjectClicked != null && String.IsNullOrWhiteSpace(dlg.FileName) == false && File.Exists(dlg.FileName))
                    OpenProjectClicked(dlg.FileName);
            }
            else
                Visibility = Visibility.Visible; 
        }

        public event EventHandler CancelClicked;
        public Action<string> OpenProjectClicked;
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Uses whatever project the summary panel shows, whether it was set by a grid row or
            // by a tree selection.
            if (OpenProjectClicked != null) OpenProjectClicked(projectSummaryDispla.FullPathToProjectFile);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (CancelClicked != null) CancelClicked(this, null);
        }

        private void cbBrowseLocation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0 && e.AddedItems[0] is BrowseLocations)
            {
                var browseLocation = (BrowseLocations)e.AddedItems[0];
                // A real path reloads the grid, and the null-path sentinel asks for a custom
                // folder instead.
                if (browseLocation.FullPath != null)
                    LoadProjectList(browseLocation.FullPath);
                else
                    ChooseCustomLocation();
            }
        }

        private void LoadTreeView(string thePath, string rootname)
        {
            foldersItem.Items.Clear();
            TreeViewItem rootItem = new TreeViewItem();

            rootItem.Header = rootname;
            // The false flag marks the root as a non-project folder, so folder_Expanded fills in
            // its subfolders lazily.
            rootItem.Tag = new WPF_Explorer_Tree.TreeViewInfoItem(thePath, false);
            rootItem.FontWeight = FontWeights.Normal;
            rootItem.Items.Add(dummyNode);
            rootItem.Expanded += new RoutedEventHandler(folder_Expanded);
            foldersItem.Items.Add(rootItem);
            // Setting IsExpanded raises Expanded, which replaces the dummy node with the real
            // subfolders right away.
            rootItem.IsExpanded = true;
        }

        private void folder_Expanded(object sender, RoutedEventArgs e)
        {
            TreeViewItem item = (TreeViewItem)sender;

            // if the item only contains the dummy data 
            if (item.Items.Count == 1 && item.Items[0] == dummyNode)
            {
                // Children are loaded only once, the first time the dummy node is found; later
                // expansions keep the existing items.
                item.Items.Clear();
                try
                {
                    // get the folders from the path stored in the tag property 
                    foreach (string s in System.IO.Directory.GetDirectories(((WPF_Explorer_Tree.TreeViewInfoItem)item.Tag).fullPath))
                    {
                        DirectoryInfo dirInfo = new DirectoryInfo(s);

                        var subDirs = dirInfo.GetFiles("*.z3dm");
                        // The .z3dm lookup runs before the hidden check, so a hidden folder is
                        // still read but never shown.
                        if ((dirInfo.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden) //don't show hidden directories. 
                        {
                            TreeViewItem subitem = new TreeViewItem();
                            subitem.Header = s.Substring(s.LastIndexOf("\\") + 1);
                            // A folder with a .z3dm file is tagged as a project and gets no dummy
                            // child, so it is shown as a leaf that cannot be expanded.
                            subitem.Tag = new WPF_Explorer_Tree.TreeViewInfoItem(s, subDirs.Length != 0);
                            subitem.FontWeight = FontWeights.Normal;
                            // add a dummy item so that it can be expanded 
                            if (subDirs.Length == 0)
                            {
                                subitem.Items.Add(dummyNode);
                                subitem.Expanded += new RoutedEventHandler(folder_Expanded);
                                // Expanding the child raises folder_Expanded for it, so with the
                                // default projects location selected the whole non-project folder
                                // tree opens recursively.
                                if (cbBrowseLocation.SelectedIndex == 0)        //If we are browsing the users own pridenix projects subfolder, expand all
                                    subitem.IsExpanded = true;
                            }
                            item.Items.Add(subitem);
                        }
                    }
                }
                catch (Exception) { }
            }

            // Also forces the expanded state on items that already had their children loaded, so
            // they stay open while the default location is selected.
            if(cbBrowseLocation.SelectedIndex == 0)        //If we are browsing the users own pridenix projects subfolder, expand all
                item.IsExpanded = true;
        }

        private void btnBrowseLocation_Click(object sender, RoutedEventArgs e)
        {
            ChooseCustomLocation();
        }

        private void ChooseCustomLocation()
        {
            using (CommonOpenFileDialog d = new CommonOpenFileDialog())
            {
                // Starts the picker in the folder typed in the location text box.
                d.InitialDirectory = tbBrowseLocation.Text;
                d.IsFolderPicker = true;

                if (d.ShowDialog() == CommonFileDialogResult.Ok)
                {
                    var bl = new BrowseLocations();
                    // The last path segment becomes the label, so C:\Work\Clients is shown as
                    // "Clients".
                    bl.DisplayName = System.IO.Path.GetFileNameWithoutExtension(d.FileName);
                    bl.FullPath = d.FileName;

                    browseLocations.Add(bl);
                    // browseLocations is a plain List that sends no change notifications, so the
                    // combo box has to be refreshed by hand to show the new entry.
                    cbBrowseLocation.Items.Refresh();
                    // Selecting the new last entry raises SelectionChanged, which loads that
                    // folder's project list.
                    cbBrowseLocation.SelectedIndex = browseLocations.Count - 1;
                }
            }
        }

        private void tbBrowseLocation_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Reloads only when the typed text names an existing directory, so partial paths typed
            // along the way are ignored.
            if (System.IO.Directory.Exists(tbBrowseLocation.Text))
                LoadProjectList(tbBrowseLocation.Text); 
        }

        private void LoadProjectList(string folder)
        {
            // The full list is rebuilt from scratch, so results from the previous location are
            // dropped even if the new folder cannot be read.
            projectsList.Clear(); 

            string[] folders;
            try
            {
                folders = System.IO.Directory.GetDirectories(folder);
            }
            catch (Exception ex)
            {
                ZuiOSLib.ErrorLog.LogError(ex, "Load project list", new string[] { folder });
                folders = new string[0];
            }

            foreach (var s in folders)
            {
                try
                {
                    DirectoryInfo dirInfo = new DirectoryInfo(s);

                    var subDirs = dirInfo.GetFiles("*.z3dm");

                    // Only immediate subfolders are checked; a visible subfolder with at least one
                    // .z3dm file becomes a project, and only the first such file is read.
                    if ((dirInfo.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden && subDirs.Length != 0)
                    {
                        var project = ZuiOSLib.PrideNixProject.GetProjectSummaryFromProjectFile(subDirs[0].FullName);
                        if(project != null)
                            projectsList.Add(project); 
                    }
                }
                catch (Exception ex)
                {
                    // A single unreadable project is logged and skipped so the other projects
                    // still load.
                    ZuiOSLib.ErrorLog.LogError(ex, "Load project list", new string[] { s }); 
                }
            }

            _projectFileList.Clear();
            // Shows every project without applying the current search text; filtering happens
            // again only when the search box changes.
            projectsList.ForEach(_projectFileList.Add);

            dgProjects.Visibility = Visibility.Visible; 
            plLoading.Visibility = Visibility.Hidden; 
        }

        public ObservableCollection<ZuiOSLib.PrideNixProject.PrideNixProjectSummary> ProjectFileList { get { return _projectFileList; } }
        private ObservableCollection<PrideNixProject.PrideNixProjectSummary> _projectFileList = new ObservableCollection<PrideNixProject.PrideNixProjectSummary>(); 

        /// <summary>
        /// Information about the selected project changed, update display information.
        /// </summary>
        private void dgProjects_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // When only a deselection happens, AddedItems is empty and the summary panel keeps
            // showing the previous project.
            if (e.AddedItems.Count > 0)
            {
                if (e.AddedItems[0] is PrideNixProject.PrideNixProjectSummary)
                {
                    var proj = (PrideNixProject.PrideNixProjectSummary)e.AddedItems[0];
                    projectSummaryDispla.Setup(proj);
                }
                else
                {
                    projectSummaryDispla.Setup(null);
                }
            }
        }

        private void dgProjects_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var pos = e.GetPosition(dgProjects);
        }

        private void tbSearch_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {

        }

        private void tbSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            //filter project list based on search
            if (String.IsNullOrWhiteSpace(tbSearch.Text))
            {
                _projectFileList.Clear();
                projectsList.ForEach(_projectFileList.Add);
            }
            else
            {
                List<ZuiOSLib.PrideNixProject.PrideNixProjectSummary> newSearch = new List<PrideNixProject.PrideNixProjectSummary>(); //display
                foreach(var proj in projectsList)
                {
                    // The length check keeps Substring from throwing when the search text is
                    // longer than the name.
                    if (tbSearch.Text.Length <= proj.Displayname.Length)
                    {
                        // Prefix matches come first, compared without regard to case; for the
                        // search "an", the names "Animals", "Banana" and "Plan" list as Animals
                        // here, then Banana and Plan from the contains pass.
                        if (String.Compare(proj.Displayname.Substring(0, tbSearch.Text.Length), tbSearch.Text, true) == 0)
                            newSearch.Add(proj);
                    }
                }

                //Add contained matches
                foreach(var proj in projectsList)
                {
                    // The second pass adds names that contain the text anywhere; the Contains
                    // check stops prefix matches from being added twice.
                    if (proj.Displayname.ToLower().Contains(tbSearch.Text.ToLower()) && !newSearch.Contains(proj))
                        newSearch.Add(proj); 
                }

                _projectFileList.Clear();
                newSearch.ForEach(_projectFileList.Add);
            }
        }

    }
}
