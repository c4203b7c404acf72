/*
 * Shows a centred, localized prompt asking the user to pick a source frame on the timeline.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;
using ZuiOSLib;

namespace PrideNix.Controls.CapturedImageTabs
{
    /// <summary>
    /// Interaction logic for PrideNixCt_SelectFrameOnTimeline.xaml
    /// </summary>
    public partial class ZuSelectFrameOnTimeline : UserControl
    {
        public ZuSelectFrameOnTimeline()
        {
            InitializeComponent();

            lblText.Text = LocalizeTools.GetString("_Select_a_frame_on_the_timeline_to_use_as_the_source_image");
            lblText.TextAlignment = TextAlignment.Center;
        }
    }
}
