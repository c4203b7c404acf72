/*
 * Lets the user set one video track's transparency with a slider. The current value is read from
 * the shared project on construction, and every change is written straight back and shown as a
 * percentage.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.Win32;
using System.Windows.Media.Animation;


using ZuiOSLib;

namespace PrideNix.Controls
{
    public partial class ZuSetTransparancy : UserControl
    {
        Guid videoTrackID;

        public ZuSetTransparancy(Guid vidTrackID)
        {
            this.InitializeComponent();
            videoTrackID = vidTrackID;

            // Set after the track ID is stored, so the write-back from ValueChanged targets this
            // track.
            sliderTrans.Value = PrideNixProject.theProject.GetVideoTrackTransparency(this.videoTrackID);
        }

        private void sliderTrans_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The null checks cover ValueChanged firing before both controls exist. For example, a
            // value of 0.35 displays as 35%.
            if (this.tbTrans != null && this.sliderTrans != null)
            {
                this.tbTrans.Text = this.sliderTrans.Value.ToString("0%");
                PrideNixProject.theProject.SetVideoTrackTransparency(this.videoTrackID, this.sliderTrans.Value);
            }
        }
    }
}
