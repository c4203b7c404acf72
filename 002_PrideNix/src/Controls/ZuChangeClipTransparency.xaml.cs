/*
 * Reads the selected clips' transparency into a slider, then writes every later slider change back
 * to the project and shows the value as a whole percent. Drag start and end only toggle a flag, so
 * each value change during a drag is applied as it happens.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ZuiOSLib;

namespace PrideNix.Controls
{
    public partial class ZuChangeClipTransparency
    {

        /// <summary>
        /// True while the constructor loads the current transparency, so that read-back value is
        /// not written straight back to the project.
        /// </summary>
        bool loading = true;
        Guid vidTrackID;

        bool dragingStarted = false;



        public ZuChangeClipTransparency()
        {
            InitializeComponent();

            sliderFrameRate.Value = PrideNixProject.theProject.GetTransparencyOfSelectedClips();
            UpdateDisplay(sliderFrameRate.Value);
            loading = false;

        }

        private void sliderFrameRate_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!loading)
            {
                PrideNixProject.theProject.SetTransparencyOfSelectedClips(sliderFrameRate.Value);
                UpdateDisplay(sliderFrameRate.Value);
            }
        }

        private void Slider_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            dragingStarted = true;
        }

        private void Slider_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            dragingStarted = false;
        }

        private void UpdateDisplay(double val)
        {
            this.Dispatcher.InvokeAsync(() =>
            {
                // Truncates to a whole percent; 0.5 shows 50%.
                tbClipSpeed.Text = ((int)(val * 100)).ToString() + "%";
            });
        }

        private void tbClipSpeed_TextChanged(object sender, TextChangedEventArgs e)
        {

        }
    }
}
