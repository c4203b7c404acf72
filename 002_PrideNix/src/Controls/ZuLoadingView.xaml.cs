/*
 * Loading screen showing a localized message beside a progress indicator; SetErrorMessage swaps
 * the indicator for error text.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;
using ZuiOSLib;
using ZuGraphics;

namespace PrideNix.Controls
{
    /// <summary>
    /// Interaction logic for ZuLoadingView.xaml
    /// </summary>
    public partial class ZuLoadingView : UserControl
    {
        public ZuLoadingView()
        {
            InitializeComponent();
            tbErrorMessage.Visibility = Visibility.Hidden;
            lblMessage.Content = LocalizeTools.GetString("_Loading_Project_Data...");
        }

        public void SetMessage(string mess)
        {
            lblMessage.Content = mess;
        }

        /// <summary>
        /// Nothing here hides the error again or restores the indicator, so this switch is one-way
        /// for the control's lifetime.
        /// </summary>
        public void SetErrorMessage(string erMes)
        {
            progIndicator.Visibility = Visibility.Hidden;
            tbErrorMessage.Visibility = Visibility.Visible;
            tbErrorMessage.Text = erMes;
        }


    }
}
