/*
 * Lets the user browse folders for audio files, preview them, and pass the chosen path plus a
 * display name to the OpenFile callback. Loading the window fills the location combo box, and
 * choosing a location rebuilds the folder tree. Expanding a folder lists its subfolders only on
 * demand, and selecting a folder fills SoundFileCollection with its audio files. Row selection,
 * play buttons and double-clicks all set selectedSoundFile, which Play and OK read. One NAudio
 * player and one reader are reused across previews and released in OnClosing.
 */
namespace PrideNix.Dialogs
{
  using Microsoft.Win32;

  using NAudio.Wave;

  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.ComponentModel;
  using System.IO;
  using System.Linq;
  using System.Threading.Tasks;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Controls.Primitives;
  using System.Windows.Input;
  using System.Windows.Media;
  using Xceed.Wpf.Toolkit;
  using Point = System.Windows.Point;
  using System.Windows.Interop;
  using System.Runtime.InteropServices;

  using NAudio.CoreAudioApi;
/// <summary>
  /// Interaction logic for DlgAudioLibBrowser.xaml
  /// </summary>
  public partial class DlgAudioLibBrowser : Window
  {
    string path = AppDomain.CurrentDomain.BaseDirectory;
    string initalDir;
    string filename;
    string projectSoundName;
    /// <summary>
    /// Three fixed locations come first; ready drives are appended later on the UI thread, so the
    /// list grows after the combo box is bound to it.
    /// </summary>
    private List<BrowseLocations> browseLocations;
    /// <summary>
    /// Placeholder child that gives a collapsed TreeViewItem an expander; folder_Expanded treats a
    /// folder whose only child is this value as not yet loaded.
    /// </summary>
    private object dummyNode = null;
    ScrollViewer m_scrollViewer;
    /// <summary>
    /// Receives the chosen file's full path and a display name; when it is null, OK only closes the
    /// window.
    /// </summary>
    public Action<string, string> OpenFile;
    /// <summary>
    /// Full path the current reader was opened for; Play reuses the reader only while the selected
    /// file still matches it.
    /// </summary>
    private string lastPlayed;
    private MediaFoundationReader reader;
    private IWavePlayer wavePlayer;
    private FileInfo selectedSoundFile;
    /// <summary>
    /// Button whose icon was switched to pause, kept so its icon can be set back to play when
    /// playback stops or another button is pressed.
    /// </summary>
    private Button lastPlayedButtonRef;

    public DlgAudioLibBrowser()
    {
      InitializeComponent();
    }

    public string Filename
    {
      get { return filename; }
      set { filename = value; }
    }

    public string ProjectSoundName
    {
      get { return projectSoundName; }
    }

    public delegate void SelectionChangedHandler(string path);
    public event SelectionChangedHandler SelectionChanged;

    public DlgAudioLibBrowser(string initaldir)
    {
      InitializeComponent();
      WindowStyle = System.Windows.WindowStyle.ToolWindow;
    }

    private class BrowseLocations
    {
      public string FullPath { get; set; }
      public string DisplayName { get; set; }
      public override string ToString()
      {
        return DisplayName;
      }
    }

    private void SetupLocations()
    {
      string zu3dlib = Path.Combine(path, @"MediaLib\Audio Library\");
      browseLocations = new List<BrowseLocations>();
      browseLocations.Add(new BrowseLocations() { FullPath = zu3dlib, DisplayName = "PrideNix Audio Library" });
      browseLocations.Add(new BrowseLocations() { FullPath = Environment.GetFolderPath(Environment.SpecialFolder.MyMusic), DisplayName = "My Music" });
      browseLocations.Add(new BrowseLocations() { FullPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal), DisplayName = "My Documents" });
      cbBrowseLocation.ItemsSource = browseLocations;


      // Drives are queried off the UI thread so the window isn't held up; a drive that throws is
      // logged and left out, and the continuation runs on the UI context before touching the list
      // and combo box.
      Task.Factory.StartNew(() =>
      {
        var drives = new List<BrowseLocations>();
        foreach (DriveInfo d in DriveInfo.GetDrives())
        {
          try
          {
            if (d.IsReady == true)
            {
              // A drive labelled Data at C:\ is shown as "Data (C:\)".
              drives.Add(new BrowseLocations() { FullPath = d.Name, DisplayName = d.VolumeLabel + " (" + d.Name + ")" });
            }
          }
          catch (Exception ex)
          {
            ZuiOSLib.ErrorLog.LogError(ex, "SetupLocations - DriveInfo");
          }
        }
        return drives;
      }).ContinueWith(t =>
      {
        browseLocations.AddRange(t.Result);
        // A List raises no change notifications, so the combo box is refreshed by hand.
        cbBrowseLocation.Items.Refresh();
      }, TaskScheduler.FromCurrentSynchronizationContext());
    }

    public string SelectedImagePath { get; set; }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      SetupLocations();
      // Selecting index 0 raises cbBrowseLocation_SelectionChanged, which builds the tree for the
      // first fixed location.
      cbBrowseLocation.SelectedIndex = 0;
    }

    /// <summary>
    /// Replaces the tree with one root for thePath, seeded with the placeholder; setting IsExpanded
    /// right away runs folder_Expanded to load its first level.
    /// </summary>
    private void LoadTreeView(string thePath, string rootname)
    {
      foldersItem.Items.Clear();
      TreeViewItem rootitem = new TreeViewItem();
      rootitem.Header = rootname;
      rootitem.Tag = thePath;
      rootitem.FontWeight = FontWeights.Normal;
      rootitem.Items.Add(dummyNode);
      rootitem.Expanded += new RoutedEventHandler(folder_Expanded);
      foldersItem.Items.Add(rootitem);
      rootitem.IsExpanded = true;

      foldersItem.LayoutUpdated += new EventHandler(foldersItem_LayoutUpdated);
    }

    void foldersItem_LayoutUpdated(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Scroll if below/above a certain point
    /// </summary>
    internal void ScrollIfNeeded(Point mouseLocation)
    {
      // The mouse within 20 pixels of the viewport's bottom scrolls down 3, within 20 of the top
      // scrolls up 3, and the result is clamped to 0..ScrollableHeight; offset 10 with the mouse
      // at Y 5 gives 7.
      if (null != ScrollViewer)
      {
        double scroll = 0;
        if (ScrollViewer.ViewportHeight - mouseLocation.Y < 20)
        {
          scroll = 3;
        }
        else if (mouseLocation.Y < 20)
        {
          scroll = -3;
        }
        if (scroll != 0)
        {
          scroll = scroll + ScrollViewer.VerticalOffset;
          if (scroll < 0) scroll = 0;
          else if (scroll > ScrollViewer.ScrollableHeight) scroll = ScrollViewer.ScrollableHeight;
          ScrollViewer.ScrollToVerticalOffset(scroll);
        }
      }
    }
    private ScrollViewer ScrollViewer
    {
      get
      {
        // Found by walking the tree view's template, taking its first child's first child; while
        // the template isn't applied this stays null and the lookup repeats on the next call.
        if (null == m_scrollViewer)
        {
          var border = VisualTreeHelper.GetChild(foldersItem, 0) as DependencyObject;
          if (null != border)
          {
            m_scrollViewer = VisualTreeHelper.GetChild(border, 0) as ScrollViewer;
          }
        }
        return m_scrollViewer;
      }
    }

    private void folder_Expanded(object sender, RoutedEventArgs e)
    {
      TreeViewItem item = (TreeViewItem)sender;
      // Only a folder still holding just the placeholder is read, so expanding it again doesn't
      // list its subfolders twice.
      if (item.Items.Count == 1 && item.Items[0] == dummyNode)
      {
        item.Items.Clear();
        // A folder that can't be read ends up with no children.
        try
        {
          foreach (string s in Directory.GetDirectories(item.Tag.ToString()))
          {
            DirectoryInfo di = new DirectoryInfo(s);
            if ((di.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden)
            {
              TreeViewItem newitem = new TreeViewItem();
              // The header is the text after the last backslash, so C:\Music\Rock shows as Rock.
              newitem.Header = s.Substring(s.LastIndexOf("\\") + 1);
              newitem.Tag = s;
              newitem.FontWeight = FontWeights.Normal;
              newitem.Items.Add(dummyNode);
              newitem.Expanded += new RoutedEventHandler(folder_Expanded);
              // For the first location, new folders are marked expanded as they are added, so that
              // tree opens beyond one level.
              if (cbBrowseLocation.SelectedIndex == 0) newitem.IsExpanded = true;
              item.Items.Add(newitem);
            }
          }
        }
        catch (System.Exception) { }
      }
      if (cbBrowseLocation.SelectedIndex == 0)
        item.IsExpanded = true;
    }

    private void foldersItem_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
    {
      TreeViewItem currItem = (TreeViewItem)((TreeView)sender).SelectedItem;
      if (null == currItem) return;

      // Cleared before the folder is read, so a folder that fails to open shows an empty list.
      SoundFileCollection.Clear();

      try
      {
        DirectoryInfo dirInfo = new DirectoryInfo(currItem.Tag.ToString());

        // Keeps files whose extension, without the dot and lowercased, is contained in
        // AudioExtension; Song.MP3 is checked as mp3.
        FileInfo[] filesInDirectory = dirInfo.GetFiles().Where(o => ZuiOSLib.PrideNixProject.AudioExtension.Contains(o.Extension.Trim(".".ToCharArray()).ToLower())).ToArray();
          foreach (FileInfo fSounds in filesInDirectory)
          {
            // Each file is opened to read its length; an unreadable file is logged and skipped,
            // and the rest of the folder is still listed.
            try
            {
              SoundFileCollection.Add(new SoundFileData(fSounds));
            }
            catch (Exception ex)
            {
              ZuiOSLib.ErrorLog.LogError(ex, "foldersItem_SelectedItemChanged", fSounds.FullName);
            }
          }
        
      }
      catch (Exception ex)
      {
        ZuiOSLib.ErrorLog.LogError(ex, "foldersItem_SelectedItemChanged");
      }
    }

    ObservableCollection<SoundFileData> _SoundFileCollection = new ObservableCollection<SoundFileData>();
    /// <summary>
    /// One grid row; the constructor opens the file with Media Foundation only to read its length,
    /// so a file it can't decode throws here and the caller skips it.
    /// </summary>
    public class SoundFileData
    {
      FileInfo fileInfo;
      public FileInfo FileInfo { get { return fileInfo; } }
      public SoundFileData(FileInfo f)
      {
        var mfr = new MediaFoundationReader(f.FullName);

        // The "g" format drops the day part, so 3 minutes 25.5 seconds reads 0:03:25.5.
        Duration = mfr.TotalTime.ToString("g");
        mfr.Dispose();


        Filename = Path.GetFileNameWithoutExtension(f.Name);
        Type = f.Extension;
        Modified = f.LastWriteTime.ToShortDateString();
        fileInfo = f;
      }
      public string Duration { get; set; }
      public string Filename { get; set; }
      public string Type { get; set; }
      public string Modified { get; set; }
    }

    public ObservableCollection<SoundFileData> SoundFileCollection
    {
      get { return _SoundFileCollection; }
    }

    private void btnOK_Click(object sender, RoutedEventArgs e)
    {
      // The custom name box text goes with the path, so the user's edit of the suggested name is
      // what the caller receives.
      if (null != OpenFile && selectedSoundFile != null)
      {
        OpenFile(selectedSoundFile.FullName, tbCustomName.Text);
      }
      Close();
    }

    protected override void OnClosing(CancelEventArgs e)
    {
      // The player is stopped and disposed before the reader it was initialised with, whichever
      // button closes the window.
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

      base.OnClosing(e);
    }

    /// <summary>
    /// Plays selectedSoundFile from the start: the player is created on first use, running playback
    /// is stopped, and the reader is reopened only when the file differs from lastPlayed, otherwise
    /// the same reader is rewound.
    /// </summary>
    private void Play()
    {
      if (selectedSoundFile == null)
      {
        return;
      }

      string fileName = selectedSoundFile.FullName;

      if (string.IsNullOrEmpty(fileName))
      {
        return;
      }
      if (wavePlayer == null)
      {
        CreatePlayer();
      }
      if (wavePlayer.PlaybackState != PlaybackState.Stopped)
      {
        wavePlayer.Stop();
      }
      if (lastPlayed != fileName && reader != null)
      {
        reader.Dispose();
        reader = null;
      }

      if (reader == null)
      {
        try
        {
          reader = new MediaFoundationReader(fileName);

          lastPlayed = fileName;
          // If Init throws, the reader is released below so nothing is played.
          wavePlayer.Init(reader);
        }
        catch (Exception ex)
        {
          ZuiOSLib.ErrorLog.LogError(ex, "Create MediaFoundationReader", fileName);
          if (reader != null)
          {
            reader.Dispose();
            reader = null;
          }
        }
      }
      if (reader == null)
      {
        return;
      }
      // Rewinding makes a replay of the same file start from the beginning rather than where it
      // stopped.
      reader.Seek(0, SeekOrigin.Begin);
      wavePlayer.Play();
    }

    private void CreatePlayer()
    {
      wavePlayer = new WaveOutEvent();
      wavePlayer.PlaybackStopped += WavePlayerOnPlaybackStopped;
    }

    private void WavePlayerOnPlaybackStopped(object sender, StoppedEventArgs stoppedEventArgs)
    {
      // Sets the last play button back to the play icon once the player reports Stopped, whether
      // playback reached the end or was stopped.
      if (wavePlayer != null && wavePlayer.PlaybackState == PlaybackState.Stopped)
      {
        ResetLastPlayButton();
      }
    }

    private void ResetLastPlayButton()
    {
      if (lastPlayedButtonRef != null)
      {
        ((Image)lastPlayedButtonRef.Content).Source = ZuiOSLib.LocalizeTools.PlayBtnIcon.Img;
      }
    }

    private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (e.AddedItems.Count > 0)
      {
        var item = (SoundFileData)e.AddedItems[0];

        selectedSoundFile = item.FileInfo;
        // Underscores become spaces, so door_slam.wav suggests the name "door slam".
        tbCustomName.Text = System.IO.Path.GetFileNameWithoutExtension(selectedSoundFile.Name).Replace("_", " ");
      }
    }

    public bool IsPlaying
    {
      get { return (wavePlayer != null  && wavePlayer.PlaybackState == PlaybackState.Playing); }
    }

    public bool IsStopped
    {
      // Also true before any player exists, so a fresh dialog counts as stopped.
      get { return (wavePlayer == null || wavePlayer.PlaybackState == PlaybackState.Stopped); }
    }

    private void cbBrowseLocation_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (e.AddedItems.Count > 0)
      {
        BrowseLocations item = (BrowseLocations)e.AddedItems[0];

        LoadTreeView(item.FullPath, item.DisplayName);
      }
    }

    private void btnCancel_Click(object sender, RoutedEventArgs e)
    {
      Close();
    }

    private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
      if (null != wavePlayer)
      {
        // Applies only to a player that already exists.
        wavePlayer.Volume = (float)sliderVolume.Value;
      }
    }

    private void btnOSDialog_Click(object sender, RoutedEventArgs e)
    {
      OpenFileDialog dlg = new OpenFileDialog();
      dlg.Filter = ZuiOSLib.PrideNixProject.AudioExtensionFilterFull;
      // The window is hidden while the system dialog is open; cancelling shows it again, while
      // accepting closes it whether or not a file was passed to OpenFile.
      Visibility = System.Windows.Visibility.Collapsed;
      if (dlg.ShowDialog(this) == true)
      {
        if (OpenFile != null && !string.IsNullOrWhiteSpace(dlg.FileName) && File.Exists(dlg.FileName))
          OpenFile(dlg.FileName, tbCustomName.Text);
        Close();
      }
      else
      {
        Visibility = System.Windows.Visibility.Visible;
      }
    }

    /// <summary>
    /// Each play button carries its FileInfo in Tag: pressing the button of the file now playing
    /// stops it, and any other press resets the previous button's icon, shows pause here and plays
    /// this file.
    /// </summary>
    private void Button_Click(object sender, RoutedEventArgs e)
    {
      var btn = (Button)sender;
      var img = (Image)btn.Content;
      FileInfo f = (FileInfo)btn.Tag;
      selectedSoundFile = f;

      ResetLastPlayButton();

      if (wavePlayer != null && wavePlayer.PlaybackState == PlaybackState.Playing && lastPlayed == f.FullName)
      {
        wavePlayer.Stop();
        img.Source = ZuiOSLib.LocalizeTools.PlayBtnIcon.Img;
        return;
      }
      else
      {
        img.Source = ZuiOSLib.LocalizeTools.PauseBtnIcon.Img;
        
        Play();
      }

      // Set only when playback started; after a stop the old reference stays, and its icon already
      // reads play.
      lastPlayedButtonRef = btn;
    }

    private void dgSounds_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (e.AddedItems.Count > 0)
      {
        var item = (SoundFileData)e.AddedItems[0];

        selectedSoundFile = item.FileInfo;
        // Unlike ListView_SelectionChanged, underscores are kept in the suggested name here.
        tbCustomName.Text = System.IO.Path.GetFileNameWithoutExtension(item.Filename);
      }
    }

    private void dgSounds_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      Point p = e.GetPosition(dgSounds);
    }

    private void Row_DoubleClick(object sender, MouseButtonEventArgs e)
    {
      var row = sender as DataGridRow;

      if (row != null)
      {
        if (row.Item is SoundFileData)
        {
          selectedSoundFile = ((SoundFileData)row.Item).FileInfo;
          // A double-clicked row is opened at once under its file name, not the custom name box
          // text.
          OpenFile(selectedSoundFile.FullName, ((SoundFileData)row.Item).Filename);
          Close();
        }
      }
    }
  }
}
