/*
 * Hosts the title-related toolbar, whose buttons open the project's dialogs for inserting titles,
 * credits, subtitles, text overlays and speech bubbles, and for editing selected titles. Each
 * button handler does nothing when no project is loaded. The constructor swaps in localized button
 * images for non-default cultures and subscribes to PrideNixProject.SetProjectDelegates. That
 * event's handler hooks the current project's RefreshTimelineFunctionBtns so the Edit Titles
 * button is enabled only while titles are selected.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using ZuGraphics;
using LorriBex;

namespace PrideNix.Controls {
  public partial class ZuTitlesTab : UserControl {

    public ZuTitlesTab () {
      InitializeComponent ();
      ZuiOSLib.PrideNixProject.SetProjectDelegates += PrideNixProject_SetProjectDelegates;

      // setup unique tooltips
      ZuHelpOverlay.SetupToolTips ((Grid) Content);
      // The default-culture images come from the XAML; only other cultures replace the five
      // images, loading localized files by name.
      if (!ZuiOSLib.LocalizeTools.IsDefaultCulture) {
        imgInsertTitle.Source = ZuiOSLib.LocalizeTools.GetImage<System.Windows.Media.Imaging.BitmapImage> ("insert_title.png");
        imgInsertCredits.Source= ZuiOSLib.LocalizeTools.GetImage<System.Windows.Media.Imaging.BitmapImage> ("insert_credits.png");
        imgInsertText.Source= ZuiOSLib.LocalizeTools.GetImage<System.Windows.Media.Imaging.BitmapImage> ("insert_text.png");
        imgInsertSubtitles.Source= ZuiOSLib.LocalizeTools.GetImage<System.Windows.Media.Imaging.BitmapImage> ("insert_subtitles.png");
        imgEditTitles.Source= ZuiOSLib.LocalizeTools.GetImage<System.Windows.Media.Imaging.BitmapImage> ("edit-title.png");
      }

		}




		/// <summary>
		/// Reads theProject directly, so the event must be raised after theProject is assigned.
		/// Dispatcher.Invoke runs the update on the control's UI thread and waits for it, so the
		/// project can raise RefreshTimelineFunctionBtns from any thread.
		/// </summary>
		void PrideNixProject_SetProjectDelegates(object sender, EventArgs e) {
			ZuiOSLib.PrideNixProject.theProject.RefreshTimelineFunctionBtns += new Action (() => {
				this.Dispatcher.Invoke( new Action(()=>{
					btnEditTitles.IsEnabled = ZuiOSLib.PrideNixProject.theProject.AreTitlesSelected ();
				}));
			});
        }



        #region button event handlers

        private void btnInsertTitles_Click (object sender, RoutedEventArgs e) {
            if (ZuiOSLib.PrideNixProject.theProject != null)
                ZuiOSLib.PrideNixProject.theProject.UserInsertTitleDialog ();
        }

        private void btnEditTitles_Click (object sender, RoutedEventArgs e) {
            if (ZuiOSLib.PrideNixProject.theProject != null)
                ZuiOSLib.PrideNixProject.theProject.UserEditTitleDialog ();
        }

        private void btnOverlaySpeechBubbles_Click (object sender, RoutedEventArgs e) {
          if (ZuiOSLib.PrideNixProject.theProject != null)
            ZuiOSLib.PrideNixProject.theProject.UserOverlaySpeechBubbleDialog ();  
        }

        private void btnOverlayText_Click (object sender, RoutedEventArgs e) {
          if (ZuiOSLib.PrideNixProject.theProject != null)
            ZuiOSLib.PrideNixProject.theProject.UserOverlayTextDialog ();  
        }

        private void btnInsertSubTitles_Click (object sender, RoutedEventArgs e) {
          if (ZuiOSLib.PrideNixProject.theProject != null)
            ZuiOSLib.PrideNixProject.theProject.UserInsertSubTitles ();
        }

        private void btnInsertCredits_Click (object sender, RoutedEventArgs e) {
          if (ZuiOSLib.PrideNixProject.theProject != null)
            ZuiOSLib.PrideNixProject.theProject.UserInsertCreditsDialog ();
        }


        #endregion

    }
}
