/*
 * Exposes a fill-tolerance slider, set up here to range from 0 to 128 and start at 60, and reports
 * its value truncated to a whole number.
 */
using System.Windows;
using System.Windows.Controls;
using ZuiOSLib;
using ZuGraphics;

namespace PrideNix.Controls.DrawingTab {
	/// <summary>
	/// Interaction logic for ZuFillSettings.xaml
	/// </summary>
	public partial class ZuFillSettings : UserControl {
		public ZuFillSettings() {
			this.InitializeComponent();

			this.sliderFillTolerance.Minimum = 0;
			this.sliderFillTolerance.Maximum = 128;
			this.sliderFillTolerance.Value = 60;
		}

		public int SliderTolerance {
			get {
				return (int)this.sliderFillTolerance.Value;
			}
		}
	}
}
