/*
 * Shows one ZuSound as a selectable panel with its name and duration, toggling selection on each
 * mouse down. It draws the sound's conversion progress as a bar that grows from the left. Progress
 * events are marshalled to the UI thread, and the bar's width and both clip rectangles follow the
 * panel's rendered size.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using Microsoft.Win32;
using System.Windows.Media.Animation;


using ZuiOSLib;

namespace PrideNix.Controls
{
    public partial class ZuSoundPanel : UserControl
    {
        ZuSound thisSound;
        public ZuSound Sound
        { get { return thisSound; } }

        public ZuSoundPanel(ZuSound snd)
        {
            this.InitializeComponent();

            lblSoundName.Content = snd.DisplayName;
            lblDuration.Content = snd.DisplayTime;
            thisSound = snd;
            // The panel stays subscribed to conversion progress, and each report updates the bar.
            thisSound.ConvertSoundProgressChanged += new ZuiOSLib.ZuSound.ConvertSoundProgressChangedEventHandler(thisSound_ConvertSoundProgressChanged);

            this.MouseDown += new MouseButtonEventHandler(ZuSoundPanel_MouseDown);
        }

        void ZuSoundPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Selected = !this.Selected;
        }


        public event EventHandler SelectedChanged;
        private bool selected = false;
        public bool Selected
        {
            get { return selected; }
            set
            {
                // SelectedChanged fires only on a real change, but the background is repainted on
                // every set: white to yellow when selected, white to green otherwise.
                bool changed = selected != value;
                selected = value;
                if (changed)
                {
                    if (SelectedChanged != null)
                        SelectedChanged(this, null);
                }

                if (selected)
                {
                    progressRect.Background = new LinearGradientBrush(Colors.White, Colors.Yellow, new Point(0, 0), new Point(0, 1));
                }
                else
                {
                    progressRect.Background = new LinearGradientBrush(Colors.White, Color.FromArgb(255, 20, 199, 2), new Point(0, 0), new Point(0, 1));
                }
            }
        }

        void thisSound_ConvertSoundProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            // Progress may be reported off the UI thread, so the margin update is queued on the
            // dispatcher.
            this.Dispatcher.InvokeAsync(new Action(() =>
            {
                // The right margin hides the unfinished part. For example, a Width of 200 at 30%
                // gives ceiling(60) = 60 shown and a right margin of 140.
                progressRect.Margin = new Thickness(0, 0, this.Width - Math.Ceiling(this.Width * ((float)e.ProgressPercentage / 100.0f)), 0);
            }));
        }


        protected override void OnRenderSizeChanged(System.Windows.SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            // Both clip rectangles and the bar's width track the new size, so the progress margin
            // cuts the bar back from the full panel width.
            clipRect.Rect = new Rect(0, 0, sizeInfo.NewSize.Width, sizeInfo.NewSize.Height);
            clipRect2.Rect = new Rect(0, 0, sizeInfo.NewSize.Width, sizeInfo.NewSize.Height);
            this.progressRect.Width = sizeInfo.NewSize.Width;
        }

        private void UserControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }


    }
}
