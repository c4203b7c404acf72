using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace PrideNix.Controls
{
	/// <summary>
	/// Interaction logic for ZuTrimVideoClip.xaml
	/// </summary>
	public partial class ZuTrimVideoClip : UserControl
	{
		/// <summary>
		/// Holds no logic; the layout is an empty Grid.
		/// </summary>
		public ZuTrimVideoClip()
		{
			InitializeComponent();
		}
	}
}
