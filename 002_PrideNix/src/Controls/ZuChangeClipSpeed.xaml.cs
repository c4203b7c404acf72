/*
 * Lets the user set the speed of the selected clips with a slider and shows the value as a
 * percentage. While the thumb is dragged, each value change goes through the project's fake
 * speed-change call. The real change is made once when the drag completes. A value change made
 * without a drag, such as a click on the track, applies the real change at once.
 */
using System.Windows;
using System.Windows.Controls;
using ZuiOSLib;

namespace PrideNix.Controls
{
	public partial class ZuChangeClipSpeed
	{
        /// <summary>
        /// Stays false while the constructor sets the initial slider value, so that value is not
        /// pushed back to the project as a speed change.
        /// </summary>
        bool loaded = false;
        bool dragingStarted = false;
        public ZuChangeClipSpeed(double speed)
        {
            InitializeComponent();
            sliderFrameRate.Value = speed;
            UpdateDisplay(speed);
            loaded = true;
        }

        private void sliderFrameRate_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!loaded)
                return;
            if (dragingStarted)
                FakeChangeClipSpeed(sliderFrameRate.Value);
            else
                ChangeClipSpeed(sliderFrameRate.Value);
        }

        private void Slider_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            dragingStarted = true;
        }

        /// <summary>
        /// Commits the final slider value through the real speed-change call.
        /// </summary>
        private void Slider_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            dragingStarted = false;
            ChangeClipSpeed(sliderFrameRate.Value);
        }

        private void FakeChangeClipSpeed(double value)
        {
            PrideNixProject.theProject.UserFakeChangeSpeedOfSelectedClips(value);
            UpdateDisplay(value);
        }

        private void ChangeClipSpeed(double value)
        {
            if (!loaded)
                return;
            PrideNixProject.theProject.UserChangeSpeedOfSelectedClips((float)value);
            UpdateDisplay(value);
        }

        private void UpdateDisplay(double val)
        {
            // Shows the value as a truncated whole percent: 1.5 shows 150%, 0.255 shows 25%.
            this.Dispatcher.InvokeAsync(() =>
            {
                tbClipSpeed.Text = ((int)(val * 100)).ToString() + "%";
            });
        }
        
        private void tbClipSpeed_TextChanged(object sender, TextChangedEventArgs e)
        {

        }
	}
}
