/*
 * Lists the title entrance and exit effects as a vertical, scrolling column of entries, each
 * showing the effect's image and name. RefreshList rebuilds the column from
 * ZuTitle.GetTitleEntranceExitEffects. Clicking an entry makes it the only selected one, records
 * its effect in selectedEffect and raises SelectionChanged. SelectEffect highlights entries from
 * code to match an effect chosen elsewhere, without touching selectedEffect or raising the event,
 * so the SelectedEffect property and the highlight are set separately.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ZuiOSLib;

namespace PrideNix.Controls.TitlesTabs {

  class ZuTitleEntranceList:ScrollViewer {

    StackPanel contents;

    ZuTitle.TitleEffects selectedEffect;

    public ZuTitleEntranceList () {
      contents = new StackPanel ();
      AddChild (contents);
      RefreshList ();

      this.Padding = new Thickness (5, 5, 0, 5);
    }

    public void RefreshList () {
      List<ZuTitle.TitleEffectInfo> elist = ZuTitle.GetTitleEntranceExitEffects ();

      if (contents == null) return;
      // Clearing first means repeated calls replace the entries rather than adding to them; a null
      // list leaves the column empty.
      contents.Children.Clear ();

      if (elist != null) {
        foreach (ZuTitle.TitleEffectInfo ef in elist) {
          ZuTitleEntranceEffectHolder c = new ZuTitleEntranceEffectHolder ();
          c.Background = null;
          c.MouseEnter += new MouseEventHandler (b_MouseEnter);
          c.MouseLeave += new MouseEventHandler (b_MouseLeave);
          c.MouseDown += new MouseButtonEventHandler (b_MouseDown);
          c.TheEffect = ef;
          c.Selected = false;

          Image i = new Image ();
          c.Height= 85;
          c.Width = 250;
          c.HorizontalAlignment = HorizontalAlignment.Left;
          
          i.Margin = new Thickness (0, 0, 0, 0);
          i.Width=120;
          // Stretch.None draws the image at its own size inside the 120-wide slot instead of
          // scaling it.
          i.Stretch = Stretch.None;
          i.Source = ef.Image.Img;
          c.Children.Add (i);

          TextBlock tx = new TextBlock ();
          tx.Text = ef.Name;
          tx.VerticalAlignment = VerticalAlignment.Center;
          tx.HorizontalAlignment = HorizontalAlignment.Right;
          tx.Margin = new Thickness (20, 0, 0, 0);
          c.Children.Add (tx);

          contents.Children.Add (c);
        }
      }
    }

    public ZuTitle.TitleEffects SelectedEffect {
      get { return selectedEffect; }
      set { selectedEffect = value; }
    }

    #region event handlers

    void b_MouseDown (object sender, MouseButtonEventArgs e) {

      foreach (ZuTitleEntranceEffectHolder p in contents.Children) {
        p.Selected = false;
      }

      ((ZuTitleEntranceEffectHolder)sender).Selected = true;
      // Only the effect value is kept, not the whole TitleEffectInfo; SelectionChanged then fires
      // with null event args, so listeners read SelectedEffect.
      selectedEffect = ((ZuTitleEntranceEffectHolder)sender).TheEffect.Effect;

      if (SelectionChanged != null)
        SelectionChanged (this, null);
    }


    void b_MouseLeave (object sender, MouseEventArgs e) {
      if (!((ZuTitleEntranceEffectHolder)sender).Selected)
        ((ZuTitleEntranceEffectHolder)sender).Background = null;
    }

    void b_MouseEnter (object sender, MouseEventArgs e) {
        ((ZuTitleEntranceEffectHolder)sender).Background = Brushes.LightBlue;
    }

    #endregion

    #region internal classes
    class ZuTitleEntranceEffectHolder:StackPanel {

      ZuTitle.TitleEffectInfo theEffect;
      bool selected;

      public ZuTitleEntranceEffectHolder ()
        : base () {

        Orientation = System.Windows.Controls.Orientation.Horizontal;
      }

      public ZuTitle.TitleEffectInfo TheEffect {
        get { return theEffect; }
        set { theEffect = value; }
      }

      /// <summary>
      /// Selected entries are painted blue, and unselected ones get no background, which is also
      /// what b_MouseLeave restores.
      /// </summary>
      public bool Selected {
        get {
          return selected;
        }
        set {
          selected = value;
          if (selected) {
            Background = Brushes.Blue;
          } else {
            Background = null;
          }
        }
      }
    }
    #endregion

    /// <summary>
    /// Every entry whose effect equals the argument is marked and the rest are cleared, so several
    /// entries sharing an effect would all show as selected.
    /// </summary>
    public void SelectEffect (ZuTitle.TitleEffects effect) {
      foreach (ZuTitleEntranceEffectHolder sentry in this.contents.Children) {
        if (sentry != null) {
          if (sentry.TheEffect.Effect == effect) {
            sentry.Selected = true;
          } else
            sentry.Selected = false;
        }
      }
    }


    public event EventHandler SelectionChanged;

  }
}
