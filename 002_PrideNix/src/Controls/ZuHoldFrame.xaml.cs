using System.Windows;
using System.Windows.Controls;

namespace PrideNix.Controls
{
    /// <summary>
    /// Interaction logic for ZuHoldFrame.xaml
    /// </summary>
    public partial class ZuHoldFrame : UserControl
    {
        /// <summary>
        /// All content and layout come from the XAML; this class keeps no state.
        /// </summary>
        public ZuHoldFrame()
        {
            InitializeComponent();
        }
    }
}
