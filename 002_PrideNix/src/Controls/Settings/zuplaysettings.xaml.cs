using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using ZuiOSLib;

namespace PrideNix.Controls.Settings
{
    /// <summary>
    /// Interaction logic for ZuPlaySettings.xaml
    /// </summary>
    public partial class ZuPlaySettings : System.Windows.Controls.UserControl
    {
        public ZuPlaySettings()
        {
            InitializeComponent();
        }

        public ZuiOSLib.PlayButtonAction GetSettings()
        {
            ZuiOSLib.PlayButtonAction pla = new ZuiOSLib.PlayButtonAction();
            // The combo item order must match PlayAction's numeric values, since the index is cast
            // directly.
            pla.PlackbackAction = (ZuiOSLib.PlayAction)this.cbPlayAction.SelectedIndex;
            // Value is nullable; if the user clears the box, the default PreviewFrames
            // of the new PlayButtonAction is kept.
            if (this.tbPreviewFrames.Value.HasValue)
                pla.PreviewFrames = this.tbPreviewFrames.Value.Value;
            return pla;
        }
        public void Setup(ZuiOSLib.PlayButtonAction plbuttonAction)
        {
            this.cbPlayAction.SelectedIndex = (int)plbuttonAction.PlackbackAction;
            this.tbPreviewFrames.Value = plbuttonAction.PreviewFrames;
        }
    }
}
