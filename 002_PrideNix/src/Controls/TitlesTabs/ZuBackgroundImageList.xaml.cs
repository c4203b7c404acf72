/*
 * Shows the sample background images as a scrolling, wrapping grid of clickable entries, each
 * pairing a thumbnail with a title-cased name. The constructor builds the list once from
 * ZuTitle.GetSampleBackgroundImages, and mouse handlers on each entry manage hover colours and a
 * single selection. A click clears every entry's highlight, marks the clicked one, stores its info
 * in selectedBackgroundInfo and passes it to the BackgroundInfoSelected callback, which a parent
 * hooks to react to the choice.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;
using ZuiOSLib;

namespace PrideNix.Controls.TitlesTabs {
  partial class ZuBackgroundImageList:ScrollViewer {
    
    /// <summary>
    /// Holds one ZuBackgroundImageEntry per sample; b_MouseDown walks it and casts each child to
    /// that type, so every child must be one.
    /// </summary>
    WrapPanel contents;

    ZuTitle.BackgroundImageInfo selectedBackgroundInfo;
    public Action<ZuTitle.BackgroundImageInfo> BackgroundInfoSelected;

    public ZuBackgroundImageList () {
      contents = new WrapPanel ();
      AddChild (contents);
      this.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
      RefreshList ();

      this.Padding = new Thickness (5);
    }

    public void RefreshList () {
      try {
        // If fetching the samples or building an entry throws, the exception is swallowed and any
        // entries added before it stay in place. Entries are appended to whatever children already
        // exist.
        List<ZuTitle.BackgroundImageInfo> list = ZuTitle.GetSampleBackgroundImages ();

        foreach(ZuTitle.BackgroundImageInfo entry in list) {
          AddBackgroundImageEntry (entry);
        }
      } catch (Exception) {
      }
    }

    void AddBackgroundImageEntry (ZuTitle.BackgroundImageInfo ef) {

      ZuBackgroundImageEntry c = new ZuBackgroundImageEntry ();
      c.MouseEnter += new MouseEventHandler (b_MouseEnter);
      c.MouseLeave += new MouseEventHandler (b_MouseLeave);
      c.MouseDown += new MouseButtonEventHandler (b_MouseDown);
      c.TheBackgroundImageInfo = ef;
      // Selected's setter also paints the resting light-gray background, replacing the purple set
      // by the entry's constructor.
      c.Selected = false;

      Image i = new Image ();
      c.Height = 85;
      c.Width = 250;
      c.HorizontalAlignment = HorizontalAlignment.Left;

      i.Margin = new Thickness (0, 0, 0, 0);
      i.Width = 120;
      i.Stretch = Stretch.Uniform;
      i.Source = ef.ThumbnailImage.Img;
      i.HorizontalAlignment = HorizontalAlignment.Left;
      c.Children.Add (i);

      TextBlock tx = new TextBlock ();
      // ToTitleCase capitalises each word for display, so a name such as "blue sky" shows as "Blue
      // Sky"; the stored info keeps the name unchanged.
      tx.Text = CultureInfo.CurrentCulture.TextInfo.ToTitleCase (ef.Name);
      tx.VerticalAlignment = VerticalAlignment.Center;
      tx.HorizontalAlignment = HorizontalAlignment.Right;
      tx.Margin = new Thickness (20, 0, 0, 0);
      c.Children.Add (tx);

      contents.Children.Add (c);

    }

    /// <summary>
    /// Setting this only stores the value; it changes no entry's highlight and does not run
    /// BackgroundInfoSelected.
    /// </summary>
    public  ZuTitle.BackgroundImageInfo SelectedBackgroundInfo {
      get { return selectedBackgroundInfo; }
      set { selectedBackgroundInfo = value; }
    }

    #region event handlers

    void b_MouseDown (object sender, MouseButtonEventArgs e) {

      foreach (ZuBackgroundImageEntry p in contents.Children) {
        p.Selected = false;
      }

      ((ZuBackgroundImageEntry)sender).Selected = true;
      // The callback receives the same info just stored, and runs only when something has
      // subscribed.
      selectedBackgroundInfo = ((ZuBackgroundImageList.ZuBackgroundImageEntry)sender).TheBackgroundImageInfo;

      if (this.BackgroundInfoSelected != null)
        this.BackgroundInfoSelected (selectedBackgroundInfo);
    }

    /// <summary>
    /// Hover colours apply only to unselected entries, so the selected entry stays white while the
    /// pointer passes over it.
    /// </summary>
    void b_MouseLeave (object sender, MouseEventArgs e) {
      if (!((ZuBackgroundImageEntry)sender).Selected)
        ((ZuBackgroundImageEntry)sender).Background = Brushes.LightGray;
    }

    void b_MouseEnter (object sender, MouseEventArgs e) {
      if (!((ZuBackgroundImageEntry)sender).Selected)
        ((ZuBackgroundImageEntry)sender).Background = Brushes.LightBlue;
    }


    #endregion

    #region internal classes

    internal partial class ZuBackgroundImageEntry:StackPanel {

      ZuTitle.BackgroundImageInfo theBackgroundImageInfo;
      bool selected;

      public ZuBackgroundImageEntry () {
        this.Orientation = System.Windows.Controls.Orientation.Horizontal;
        this.Background = Brushes.Purple;
      }

      public ZuTitle.BackgroundImageInfo TheBackgroundImageInfo {
        get { return theBackgroundImageInfo; }
        set { theBackgroundImageInfo = value; }
      }

      /// <summary>
      /// Each assignment repaints the entry: white marks the selection, and light gray is the
      /// resting state that b_MouseLeave also restores.
      /// </summary>
      public bool Selected {
        get {
          return selected;
        }
        set {
          selected = value;
          if (selected) {
            Background = Brushes.White;
          } else {
            Background = Brushes.LightGray;
          }
        }
      }
    }
    #endregion
  }
}
