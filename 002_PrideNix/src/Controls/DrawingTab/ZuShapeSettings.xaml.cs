/*
 * Holds the shape drawing options: a line-width slider and three buttons for fill only, outline
 * only, or fill and outline. SetupForShape paints a small preview of the chosen shape on each
 * button in the current colours. SelectedFillMode reads back whichever button is selected, and the
 * thin and fat buttons move the slider by a tenth of its range, clamped to its bounds.
 */
using System.Windows;
using System.Windows.Controls;
using ZuiOSLib;
using ZuGraphics;

namespace PrideNix.Controls.DrawingTab {
	/// <summary>
	/// Interaction logic for ZuShapeSettings.xaml
	/// </summary>
	public partial class ZuShapeSettings : UserControl {
		public ZuShapeSettings() {
			this.InitializeComponent();

			sliderLineWidth.Value = 3;
		}

		/// <summary>
		/// The cast truncates the slider value, so 3.9 reads as 3.
		/// </summary>
		public int LineWidth {
			get {
				return (int)sliderLineWidth.Value;
			}
		}

		/// <summary>
		/// Fill is checked first, then outline; if neither of those is selected, Both is returned,
		/// even when no button is selected.
		/// </summary>
		public DrawingLayer.ShapeFillMode SelectedFillMode {
			get {
				if (btnFillOnly.Selected)
					return DrawingLayer.ShapeFillMode.Fill;
				else if (btnLineOnly.Selected)
					return DrawingLayer.ShapeFillMode.Outline;
				else
					return DrawingLayer.ShapeFillMode.Both;
			}
		}

		/// <summary>
		/// Each preview is sized from its own button's Width and Height, with backcol used for the
		/// fill and forecol for the outline.
		/// </summary>
		public void SetupForShape(PrideNixProject.DrawingShapes shape, ZuColor forecol, ZuColor backcol) {
			imgFillOnly.Source = GetShapeImage(shape, DrawingLayer.ShapeFillMode.Fill, forecol, backcol, btnFillOnly).Img;
			imgLineOnly.Source = GetShapeImage(shape, DrawingLayer.ShapeFillMode.Outline, forecol, backcol, btnLineOnly).Img;
			imgFillandLine.Source = GetShapeImage(shape, DrawingLayer.ShapeFillMode.Both, forecol, backcol, btnFillandLine).Img;
		}

		private ZuImage GetShapeImage(PrideNixProject.DrawingShapes shape, LorriBex.ZuBlankButton btn) {
			RectangleF rf = new RectangleF(new PointF(0, 0), (SizeF)btn.RenderSize);
			rf.Inflate(-10, -10);
			SizeF sz = new SizeF(rf.Height, rf.Height);

			ZuGraphics.ZuGraphicsContext zgc = ZuGraphics.ZuGraphicsContext.ForImage((int)sz.Width, (int)sz.Height);
			ZuPath path = DrawingLayer.GetPath(new PointF(2, 2), new PointF(sz.Width - 2, sz.Height - 2), shape);

			zgc.FillPath(ZuColor.Yellow, path);
			zgc.StrokePath(ZuColor.Black, 1, path);

			ZuGraphics.ZuImage img = zgc.UnderLyingImage;

			zgc.Dispose();

			return img;
		}

		/// <summary>
		/// The image is a square whose side is the button height less 20. For example, an 80 by 60
		/// button gives a 40 by 40 image, and the path spans (2,2) to (38,38).
		/// </summary>
		private ZuGraphics.ZuImage GetShapeImage(PrideNixProject.DrawingShapes shape, DrawingLayer.ShapeFillMode fillmode, ZuColor forecol, ZuColor backcol, LorriBex.ZuBlankButton btn) {
			ZuGraphics.RectangleF rf = new ZuGraphics.RectangleF(new ZuGraphics.PointF(0, 0), new ZuGraphics.SizeF(btn.Width, btn.Height));

			rf.Inflate(-10, -10);
			ZuGraphics.SizeF sz = new ZuGraphics.SizeF(rf.Height, rf.Height);
			
			ZuGraphics.ZuGraphicsContext zgc = ZuGraphics.ZuGraphicsContext.ForImage((int)sz.Width, (int)sz.Height);
			ZuPath path = DrawingLayer.GetPath(new PointF(2, 2), new PointF(sz.Width - 2, sz.Height - 2), shape);

			if(fillmode == DrawingLayer.ShapeFillMode.Both || fillmode == DrawingLayer.ShapeFillMode.Fill) {
				zgc.FillPath(backcol, path);
			}
			if(fillmode == DrawingLayer.ShapeFillMode.Both || fillmode == DrawingLayer.ShapeFillMode.Outline) {
				zgc.StrokePath(forecol, 1, path);
			}

			ZuGraphics.ZuImage img = zgc.UnderLyingImage;

			zgc.Dispose();

			return img;
		}


		/// <summary>
		/// These three handlers select one mode button and clear the other two, which is the state
		/// SelectedFillMode reads.
		/// </summary>
		private void btnFillandLine_Click(object sender, RoutedEventArgs e) {
			btnFillandLine.Selected = true;
			btnLineOnly.Selected = false;
			btnFillOnly.Selected = false;

		}

		private void btnFillOnly_Click(object sender, RoutedEventArgs e) {
			btnFillandLine.Selected = false;
			btnLineOnly.Selected = false;
			btnFillOnly.Selected = true;
		}

		private void btnLineOnly_Click(object sender, RoutedEventArgs e) {
			btnFillandLine.Selected = false;
			btnLineOnly.Selected = true;
			btnFillOnly.Selected = false;
		}

		private void btnThinBrush_Click(object sender, RoutedEventArgs e) {
			double val = this.sliderLineWidth.Value;
			// The step is a tenth of the slider's range. For example, with Minimum 1 and Maximum
			// 21 the step is 2, so 3 drops to 1, and a further click stays at 1.
			val -= (sliderLineWidth.Maximum-sliderLineWidth.Minimum)/10;
			if (val < sliderLineWidth.Minimum)
				val = sliderLineWidth.Minimum;
			sliderLineWidth.Value = (float)val;
		}

		private void btnFatBrush_Click(object sender, RoutedEventArgs e) {
			double val = this.sliderLineWidth.Value;
			val += (sliderLineWidth.Maximum - sliderLineWidth.Minimum) / 10;
			if (val > sliderLineWidth.Maximum)
				val = sliderLineWidth.Maximum;
			sliderLineWidth.Value = (float)val;
		}
	}
}
