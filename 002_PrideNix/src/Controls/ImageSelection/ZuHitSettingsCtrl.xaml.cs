/*
 * Sets up a tolerance slider ranging from 0 to 127, because 255/2 is integer division, starting at
 * 40, and reports its value truncated to an int.
 */
using System.Windows;
using System.Windows.Controls;
using ZuiOSLib;
using ZuGraphics;

namespace PrideNix.Controls.ImageSelection {
	/// <summary>
	/// Interaction logic for ZuHistSettingsCtrl.xaml
	/// </summary>
	public partial class ZuHistogramSettings : UserControl {
		public ZuHistogramSettings() {
			this.InitializeComponent();

			this.sliderTolerance.Minimum = 0;
			this.sliderTolerance.Maximum = 255/2;

			sliderTolerance.Value = 40;
		}

		public int SliderValue {
			get {
				return (int)this.sliderTolerance.Value;
			}
		}
	}
}
