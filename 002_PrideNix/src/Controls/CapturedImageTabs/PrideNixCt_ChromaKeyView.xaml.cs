/*
 * Shows one chroma key as a colour swatch and a tolerance slider, and sends the user's edits back
 * to the shared project. Slider drag events bracket a fast chroma mode on the project. Drag start
 * sets that mode up, value changes during the drag push tolerance updates, and drag end takes it
 * down. Clicking the swatch opens a settings dialog seeded with the swatch colour. OK applies the
 * colour and preserve flag for this key's ID, while cancel drops the settings so the next click
 * builds them afresh. Removing the key and several other actions show avExit in place of btnClose.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ZuGraphics;
using ZuiOSLib;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Threading;
using PrideNix.Dialogs;

namespace PrideNix.Controls.CapturedImageTabs
{
    /// <summary>
    /// Interaction logic for PrideNixCt_ChromaKeyView.xaml
    /// </summary>
    public partial class ZuChromaKeyView : UserControl
    {
        /// <summary>
        /// Built lazily on the first swatch click and set back to null on cancel, so the next click
        /// builds new settings and a new alert view; after OK it is kept and reused.
        /// </summary>
        ZuChromaKeySettings chromaSettings = null;
        private ChromaKey theKey;
        ZuAlertView avChromaSettings = null;

        public ZuChromaKeyView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The slider runs from 0 to the key's Maximum and starts at its Tolerance. Setting Value
        /// here happens while dragingStarted is false, so it sends nothing to the project.
        /// </summary>
        public ZuChromaKeyView(ZuGraphics.ChromaKey key)
        {
            InitializeComponent();

            theKey = key;
            sliderTolerance.Minimum = 0;
            sliderTolerance.Maximum = key.Maximum;
            sliderTolerance.Value = theKey.Tolerance;
            rectKeyColor.Fill = new SolidColorBrush(theKey.KeyColour.BaseColor);
        }

        /// <summary>
        /// The OK handler captures the keyID of the call that built the dialog. Later calls reuse
        /// that dialog and its captured ID until a cancel clears chromaSettings.
        /// </summary>
        private void ShowChromaKeySettingsView(Guid keyID, bool preserve)
        {
            if (chromaSettings == null)
            {
                chromaSettings = new ZuChromaKeySettings();
                chromaSettings.Preserve = preserve;
                avChromaSettings = new ZuAlertView("Tap on the image to select a colour",
                                                   chromaSettings,
                                                   ZuAlertView.AlertButtons.OKandCancel,
                                                   ZuAlertView.DialogPosition.BottomCenter,
                                                   false,
                                                   false);
                avChromaSettings.OKBtnClicked += (sender, e) => 
                {
                    avExit.Visibility = Visibility.Visible;
                    btnClose.Visibility = Visibility.Collapsed;
                    PrideNixProject.theProject.UserUpdateActiveFrameChromaKey(keyID, chromaSettings.SelectedColour, chromaSettings.Preserve);
                };
                avChromaSettings.CancelBtnClicked += AvChromaSettings_CancelBtnClicked;
            }

            if (rectKeyColor != null)
            {
                // The selected colour is reseeded from the swatch on every open; the cast relies
                // on Fill being the SolidColorBrush set in the constructor.
                chromaSettings.SelectedColour = new ZuColor(((SolidColorBrush)rectKeyColor.Fill).Color);
            }
            
            avChromaSettings.Show();
        }

        private void AvChromaSettings_CancelBtnClicked(object sender, System.ComponentModel.CancelEventArgs e)
        {
            chromaSettings = null;  // remove it entirely
        }

        /// <summary>
        /// True only between DragStarted and DragCompleted, so slider value changes outside a drag
        /// never reach the project.
        /// </summary>
        private bool dragingStarted = false;
        private void sliderTolerance_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (dragingStarted)
            {
                // Updates are sent only when the active frame is in fast chroma mode, or when
                // there is no active frame and the live image is being drawn.
                if ((PrideNixProject.theProject.ActivePlaybackFrame != null && PrideNixProject.theProject.ActivePlaybackFrame.InFastChromaMode) ||
                    (PrideNixProject.theProject.ActivePlaybackFrame == null && PrideNixProject.theProject.DrawLiveImage))
                {
                    PrideNixProject.theProject.UserUpdateActiveFrameChromaKey(theKey.ID, (int)sliderTolerance.Value);
                }
            }
        }

        private void Slider_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            // Fast mode is set up before the flag lets ValueChanged send tolerance updates.
            PrideNixProject.theProject.InitActiveFrameFastChromaMode();
            dragingStarted = true;
        }

        private void Slider_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            dragingStarted = false;
            // Exit is revealed unless there is no active frame and the live image is drawn, which
            // is exactly the live case.
            if (PrideNixProject.theProject.ActivePlaybackFrame != null || !PrideNixProject.theProject.DrawLiveImage)
            {
                avExit.Visibility = Visibility.Visible;
                btnClose.Visibility = Visibility.Collapsed;
            }
            // Fast mode ends after every drag, whichever branch ran above.
            PrideNixProject.theProject.EndActiveFrameFastChromaMode();
        }

        private void btnClose_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            avExit.Visibility = Visibility.Visible;
            btnClose.Visibility = Visibility.Collapsed;
            PrideNixProject.theProject.UserRemoveActiveFrameChromaKey(theKey.ID);
        }

        private void rectKeyColor_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ShowChromaKeySettingsView(theKey.ID, theKey.Preserve);
        }
    }
}
