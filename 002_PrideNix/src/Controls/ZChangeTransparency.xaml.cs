/*
 * Slider control that writes its value as the transparency of the project video track named by
 * vidTrackID, and shows that value as a whole percentage in a text box. Drag start and drag end
 * set and clear a flag.
 */
using System;
using ZuiOSLib;
using System.Windows;
using System.Windows.Controls;


namespace PrideNix.Controls
    {
    public partial class ZChangeTransparency : UserControl
        {
        private Guid vidTrackID;
        bool dragingStarted = false;
        public ZChangeTransparency()
            {
            InitializeComponent();
            }

        private void sliderFrameRate_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
            {
            // Runs on every value change, including each step of a drag, so the project is updated
            // continuously rather than only when the drag ends.
            PrideNixProject.theProject.SetVideoTrackTransparency(vidTrackID,sliderFrameRate.Value);
            UpdateDisplay(sliderFrameRate.Value);
            }

        private void Slider_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
            {
            dragingStarted = true;
            }

        private void Slider_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
            {
            dragingStarted = false;
            }
        void UpdateDisplay(double val)
            {
            // InvokeAsync queues the text update, so it lands after this handler has returned.
            this.Dispatcher.InvokeAsync(() =>
            {
                // Scales and then truncates: 0.456 becomes 45.6, then 45, and is shown as "45%".
                tbClipSpeed.Text = ((int)(val * 100)).ToString() + "%";
            });
            
            }

        private void tbClipSpeed_TextChanged(object sender, TextChangedEventArgs e)
            {


            }
        }
    }
