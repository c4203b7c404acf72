using System.Windows;
using System.Windows.Controls;
using ZuiOSLib;

namespace PrideNix.Controls
{
	/// <summary>
	/// Interaction logic for ZuMainTabX.xaml
	/// </summary>
	public partial class ZuMainTabX : UserControl
	{
		/// <summary>
		/// All content and layout come from the XAML.
		/// </summary>
		public ZuMainTabX()
		{
			this.InitializeComponent();
		}
	}
}
