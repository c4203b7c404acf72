/*
 * Drives an auto-capture panel from the ZuAutoCapture singleton. Its events update three LEDs, a
 * countdown label, a fading image and a level meter, and each handler runs its UI work on the UI
 * thread through Dispatcher.Invoke. A 20 ms timer rocks the display image back and forth, with a
 * swing that grows with the current frame difference, to give motion feedback. Dragging the meter
 * thumb sets HandInThreshold, and the slider sets the required number of steady shots. After the
 * project reports a captured frame, a one-shot one-second timer resets the LEDs and shows the
 * ready label.
 */
namespace PrideNix.Controls.CameraTab
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Threading;
    using ZuiOSLib;

    /// <summary>
    /// Interaction logic for ZuAutoCapture.xaml
    /// </summary>
    public partial class ZuAutoCaptureCtrl : UserControl
    {
        /// <summary>
        /// Current rotation angle of the display image in degrees; rc is the signed step added to
        /// it on each tick.
        /// </summary>
        double r;
        double rc = 8;

        public ZuAutoCaptureCtrl()
        {
            this.InitializeComponent();
            ZuAutoCapture.Instance.OnAutoCaptureDifferenceChanged += new EventHandler<ZuAutoCapture.AutoCaptureThresholdEventArgs>(Project_OnAutoCaptureDifferenceChanged);
            ZuAutoCapture.Instance.OnAutoCaptureFrameChanged += new EventHandler(Project_OnAutoCaptureFrameChanged);
            ZuAutoCapture.Instance.OnNumberSteadyShotsChanged += new EventHandler(theProject_OnNumberSteadyShotsChanged);
            ZuAutoCapture.Instance.OnAutoCaptureFrameTaken += new EventHandler(theProject_OnAutoCaptureFrameTaken);
            PrideNixProject.SetProjectDelegates += new EventHandler(PrideNixProject_SetProjectDelegates);
            this.sliderSteadyShots.Value = ZuAutoCapture.Instance.AutoCapRequiredNumberSteadyShots;

            // Set our slider
            double topDuh = meterDisplay.Height - (ZuAutoCapture.Instance.HandInThreshold / MAXVAL * meterDisplay.Height);
            // The thumb's top is measured down from the canvas top, so a threshold of MAXVAL puts
            // it at 0 and a threshold of 0 at the meter's full height; 25000 on a 200-high meter
            // gives 100.
            Canvas.SetTop(myThumb, topDuh);

            // We keep our image wiggler going so we can get motion feedback
            DispatcherTimer t = new DispatcherTimer();
            t.Tick += new EventHandler(t_Tick);
            t.Interval = TimeSpan.FromMilliseconds(20);
            t.Start();

            this.Peak = 0;
        }

        void t_Tick(object sender, EventArgs e)
        {
            // Wiggle it
            this.imgDisplay.RenderTransformOrigin = new Point(0.8, 0.5);
            this.imgDisplay.RenderTransform = new RotateTransform(r);

            // Modulate rotation amount with differnce in image
            float percent = (float)(ZuAutoCapture.Instance.DifferenceToLast / MAXVAL * 20.0f); // More than 5% has maximum affect
            if (percent > 1.0f)
                percent = 1.0f;

            float amt = percent * 8.0f;

            // The step is zero only after a tick in which amt was zero, so this picks up the new
            // amount and restarts the swing once motion returns.
            if ( rc == 0 )
            {
                rc = amt;
            }

            // Direction flips past ±30·percent degrees, so the bounds shrink and grow with the
            // difference while the step keeps its size.
            if (r > 30.0f * percent)
            {
                rc = -amt;

            }
            if (r < -30.0f * percent)
            {
                rc = amt;
            }

            r += rc;
        }

        void PrideNixProject_SetProjectDelegates(object sender, EventArgs e)
        {
            // This is subscribed only when SetProjectDelegates fires, because theProject is used
            // here; each time that event fires, another handler is added.
            PrideNixProject.theProject.FrameCaptured += new Action<AnimationFrame>((AnimationFrame fr) =>
            {
                // Display an image that indicates we just captured
                DispatcherTimer t2 = new DispatcherTimer();
                t2.Tick += new EventHandler(t2_Tick);
                // The one-second delay is a one-shot, because t2_Tick stops the timer on its first
                // tick.
                t2.Interval = new TimeSpan(0, 0, 1);
                t2.Start();
                imgCamera.Visibility = Visibility.Hidden;
                lblReady.Visibility = Visibility.Visible;
            });
        }

        void t2_Tick(object sender, EventArgs e)
        {
            // Reset our LEDs
            this.led1.IsActive = null;
            this.led2.IsActive = null;
            this.led3.IsActive = null;
            this.imgCamera.Visibility = Visibility.Hidden;
            this.lblReady.Visibility = Visibility.Visible;

            // Turn off the timer after we fired once
            ((DispatcherTimer)sender).Stop();
        }

        

        /// <summary>
        /// Steady shots we get once we are in Auto Capture mode
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void theProject_OnAutoCaptureFrameTaken(object sender, EventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
                {
                    // led3 lights only after at least one steady shot has been counted.
                    if (ZuAutoCapture.Instance.NumberSteadyShots > 0)
                        this.led3.IsActive = true;
                }));
        }


        // How many are left until we capture? Update our countdown and opacity
        void theProject_OnNumberSteadyShotsChanged(object sender, EventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                // Update our countdown timer
                int countDown = ZuAutoCapture.Instance.AutoCapRequiredNumberSteadyShots + 1 - ZuAutoCapture.Instance.NumberSteadyShots;
                this.lblCountDown.Content = countDown.ToString();

                if (ZuAutoCapture.Instance.NumberSteadyShots == 0)
                {
                    this.led2.IsActive = false;
                    this.imgDisplay.Opacity = 1.0f;
                    this.lblCountDown.Visibility = Visibility.Hidden;
                }
                else
                {
                    this.imgDisplay.Visibility = Visibility.Visible;
                    this.led2.IsActive = true;
                    this.lblCountDown.Visibility = Visibility.Visible;

                    // Blend our image
                    double percent = 1.0 - (double)ZuAutoCapture.Instance.NumberSteadyShots / (double)ZuAutoCapture.Instance.AutoCapRequiredNumberSteadyShots;
                    this.imgDisplay.Opacity = percent;
                }

                // A countdown of zero shows the camera image and hides the number.
                if (countDown == 0)
                {
                    this.imgCamera.Visibility = Visibility.Visible;
                    this.lblCountDown.Visibility = Visibility.Hidden;
                }
                else
                {
                    this.imgCamera.Visibility = Visibility.Hidden;
                    this.lblReady.Visibility = Visibility.Hidden;
                }
            }));
        }

        void Project_OnAutoCaptureFrameChanged(object sender, EventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
                {
                    this.imgDisplay.Visibility = Visibility.Visible;
                    this.lblReady.Visibility = Visibility.Hidden;
                    this.led1.IsActive = true;
                }));
        }

        void Project_OnAutoCaptureDifferenceChanged(object sender, ZuAutoCapture.AutoCaptureThresholdEventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                // The difference is normalised against MAXVAL and capped at 1, so the meter never
                // overfills.
                float v = (float)(e.DifferenceToCaptured / MAXVAL);
                if (v > 1)
                    v = 1;

                this.Peak = v;
            }));
        }

        private void onDragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            double cy = Canvas.GetTop(myThumb);
            // The thumb moves only while it stays more than 10 units inside either end of the
            // meter; otherwise the drag step is ignored.
            if (cy + e.VerticalChange < this.meterDisplay.Height - 10 &&
                cy + e.VerticalChange > 10)
                Canvas.SetTop(myThumb, cy + e.VerticalChange);

            cy = Canvas.GetTop(myThumb);
            // This inverts the mapping used in the constructor: a top of 50 on a 200-high meter
            // gives 37500.
            double hack = (((this.meterDisplay.Height - cy) / this.meterDisplay.Height) * MAXVAL);
            ZuAutoCapture.Instance.HandInThreshold = (int)hack;
        }

        float peak;
        const float MAXVAL = 50000.0f;
        public float Peak
        {
            get { return peak; }
            set
            {
                // The clip is recomputed only when the value actually changes.
                if (peak != value)
                {
                    peak = value;
                    Rect rct = this.rectMeterClipper2.Rect;

                    // Clip based on our level
                    this.rectMeterClipper2.Rect = new Rect(rct.X, this.meterDisplay.Height - this.meterDisplay.Height * this.peak, rct.Width, this.meterDisplay.Height);
                }
            }
        }

        private void sliderSteadyShots_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Fractional slider values are cut off by the int cast.
            ZuAutoCapture.Instance.AutoCapRequiredNumberSteadyShots = (int)this.sliderSteadyShots.Value;
        }
    }
}
