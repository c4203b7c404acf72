/*
 * A WPF tile for one file in an import list, showing its shell thumbnail, its file name, an
 * optional checkbox and a video marker for video extensions. The host supplies IsVisibleInScroll
 * and calls UpdateThumbnail, which loads the thumbnail once on a background task and hands the
 * frozen bitmap back through the Dispatcher. Mouse clicks on the image toggle the checkbox and
 * raise events so the host can handle range, single or added selection. The holder background
 * turns blue when the item is selected and transparent when it is not.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Microsoft.WindowsAPICodePack.Shell;
using ZuiOSLib;

namespace PrideNix.Dialogs
{
    /// <summary>
    /// Interaction logic for ZuImportImgItem.xaml
    /// </summary>
    public partial class ZuImportImgItem : UserControl
    {
        public event EventHandler DeSelectOthers;
        public event EventHandler ShiftClicked;
        public event EventHandler NonShiftClicked;
        /// <summary>
        /// The default returns false, so no thumbnail loads until the host replaces this callback.
        /// </summary>
        public Func<UserControl, bool> IsVisibleInScroll = (c) => { return false; };

        /// <summary>
        /// This is set once and never reset, so a thumbnail load that fails is not retried.
        /// </summary>
        private volatile bool loadingBegun = false;
        private string path;

        public ZuImportImgItem(string imgPath, bool shwChkBox)
        {
            InitializeComponent();
            if (shwChkBox)
            {
                chkSelected.Visibility = Visibility.Visible;
            }
            else
            {
                chkSelected.Visibility = Visibility.Collapsed;
            }

            theImg.MouseDown += TheImg_MouseDown;
            this.path = imgPath;
            this.IsVisibleChanged += ZuImportImgItem_IsVisibleChanged;
            // The extension is taken without its dot, so "clip.mp4" gives "mp4" for the lookup.
            var ex = System.IO.Path.GetExtension(imgPath).Trim(".".ToCharArray());
            if (ZuiOSLib.PrideNixProject.VideoExtension.Contains(ex))
            {
                videoIcon.Visibility = Visibility.Visible;
            }
            lblFilename.Content = LC.gs(System.IO.Path.GetFileName(imgPath));
        }

        private void ZuImportImgItem_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
           
        }

        public string ImagePath
        {
            get
            {
                return path;
            }
        }

        /// <summary>
        /// This only clears the callback, so UpdateThumbnail must not reach the callback check
        /// afterwards.
        /// </summary>
        public void Dispose()
        {
            this.IsVisibleInScroll = null;
        }
        public void UpdateThumbnail()
        {
            // The callback is checked last, so the host is queried only when the cheaper checks
            // pass.
            if (!loadingBegun && this.IsVisible && theImg.Source == null && this.IsVisibleInScroll(this))
            {
                // The flag is set before the task starts, so repeated calls while scrolling queue
                // only one load.
                loadingBegun = true;
                Task.Factory.StartNew(() =>
                {
                    var shf= ShellFile.FromFilePath(path);
                    if (shf != null && shf.Thumbnail != null)
                    {
                        try
                        {
                            var bs = shf.Thumbnail.BitmapSource;
                            // The bitmap is created on a worker thread, so it must be frozen
                            // before the UI thread can use it.
                            bs.Freeze();
                            this.Dispatcher.InvokeAsync(() =>
                            {
                                this.theImg.Source = bs;
                            });
                            // Any exception here is swallowed, which leaves the image empty.
                            shf.Dispose();
                        }
                        catch { }
                       
                    }
                });
            }
        }

        private void TheImg_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A click on an unselected item selects it. With Shift held it raises ShiftClicked.
            // With no Shift or Ctrl it raises NonShiftClicked, then DeSelectOthers. With only Ctrl
            // held it raises no event, so the item is added to the current selection.
            if (this.chkSelected.IsChecked != true)
            {
                this.chkSelected.IsChecked = true;
                holder.Background = Brushes.Blue;
                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                {
                    ShiftClicked(this, null);
                }
                else if (!Keyboard.IsKeyDown(Key.RightCtrl) && !Keyboard.IsKeyDown(Key.LeftCtrl))
                {
                    if (NonShiftClicked != null) NonShiftClicked(this, null);
                    if (DeSelectOthers != null) DeSelectOthers(this, null);
                }
            }
            else
            {
                // A click on a selected item without Shift deselects it and still raises
                // DeSelectOthers. With Shift held the click does nothing.
                if (!Keyboard.IsKeyDown(Key.LeftShift) && !Keyboard.IsKeyDown(Key.RightShift))
                {
                    this.chkSelected.IsChecked = false;
                    holder.Background = Brushes.Transparent;
                    if (DeSelectOthers != null) DeSelectOthers(this, null);

                }
            }
        }
        public bool IsSelected
        {
            get
            {
                return chkSelected.IsChecked == true;
            }
            set
            {

                chkSelected.IsChecked = value;
                // The getter reads the checkbox back, so the highlight follows the stored check
                // state.
                if(!this.IsSelected)
                {
                    holder.Background = Brushes.Transparent;

                }
                else
                {
                    holder.Background = Brushes.Blue;

                }
            }
        }

        /// <summary>
        /// The holder is highlighted whenever the checkbox becomes checked, whether by a click or
        /// by code.
        /// </summary>
        private void chkSelected_Checked(object sender, RoutedEventArgs e)
        {
            holder.Background = Brushes.Blue;
        }

        private void chkSelected_Unchecked(object sender, RoutedEventArgs e)

        {
            holder.Background = Brushes.Transparent;
        }
    }
}
