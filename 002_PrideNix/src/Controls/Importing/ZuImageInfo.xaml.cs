namespace PrideNix.Controls.Importing
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ZuImageInfo.xaml
    /// </summary>
    public partial class ZuImageInfo : UserControl
    {
        /// <summary>
        /// Only loads the XAML layout; there is no logic.
        /// </summary>
        public ZuImageInfo()
        {
            this.InitializeComponent();
        }
    }
}
