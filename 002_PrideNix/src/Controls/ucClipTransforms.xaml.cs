/*
 * Edits the active clip's position, scale, rotation, flips and edge crops through sliders, writing
 * each change straight to the project via SetActiveClipTransforms or SetActiveClipCrops. Values
 * flow the other way when the control loads, when the project's current frame changes, and after a
 * key frame is removed: the project's data is read back and pushed into the sliders. The loaded
 * flag is shared by both directions, so values set by the code are not echoed back as user edits.
 * Key frame buttons store the current slider values or move between key frames in the project.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ZuGraphics;
using ZuiOSLib;

namespace PrideNix.Controls
{
	/// <summary>
	/// Interaction logic for ucClipTransforms.xaml
	/// </summary>
	public partial class ucClipTransforms : UserControl
	{
		/// <summary>
		/// While false, Update and UpdateCrops return without writing, so ValueChanged events
		/// raised during InitializeComponent or by the code's own slider assignments never reach
		/// the project.
		/// </summary>
		bool loaded = false;
		public ucClipTransforms()
		{
			InitializeComponent();
			ZuMatrixData mat = PrideNixProject.theProject.GetActiveClipTransforms();
			DisplayMatrixData(mat);
			DisplayCropData();
			loaded = true;

			this.Loaded += UcClipTransforms_Loaded;

			PrideNixProject.theProject.CurrentFrameChanged += () =>
			{
				// Frame changes are ignored while the control is hidden or detached from the
				// visual tree.
				if (this.Visibility != System.Windows.Visibility.Visible || this.Parent == null) return;
				refreshMatrixData();
				DisplayCropData();
			};
		}

		private void UcClipTransforms_Loaded(object sender, RoutedEventArgs e)
		{
			refreshMatrixData();
			DisplayCropData();
		}

		void Update()
		{
			if (!loaded) return;
			ZuMatrixData cMat = CreateMatrixData();
			PrideNixProject.theProject.SetActiveClipTransforms(cMat);
		}

		public void DisplayMatrixData(ZuMatrixData mat)
		{
			if (mat == null)
				return;
			loaded = false;
			var curfrm = PrideNixProject.theProject.ActivePlaybackFrame;
			SizeF fvsize = PrideNixProject.theProject.GetFilmViewWindowSize.Invoke();
			double xscl = fvsize.Width / 1280d;
			double yscl = fvsize.Height / 720d;

			// Slider ranges are fixed to a 1280 x 720 frame: X runs from -1280 to 1280 with ticks
			// every 128, Y from -720 to 720 with ticks every 72.
			ZuGraphics.SizeF projSize = (ZuGraphics.SizeF)new SizeF(1280, 720);

			sliderX.Maximum = projSize.Width;
			sliderX.Minimum = -projSize.Width;
			sliderX.TickFrequency = projSize.Width / 10;

			sliderY.Maximum = projSize.Height;
			sliderY.Minimum = -projSize.Height;
			sliderY.TickFrequency = projSize.Height / 10;

			sliderX.Value = mat.X;
			sliderY.Value = mat.Y;
			// The scale slider shows only the magnitude, because the sign of each scale encodes a
			// flip; rotation is stored in radians and shown in degrees, so π/2 appears as 90.
			sliderScale.Value = Math.Abs(mat.XScale);
			sliderRotate.Value = mat.Rotate / Math.PI * 180;
			chkFlipHorizontal.IsChecked = mat.XScale < 0;
			chkFlipVertical.IsChecked = mat.YScale < 0;

			// Ends with loaded set to true whatever it was on entry.
			loaded = true;
		}

		public ZuMatrixData CreateMatrixData()
		{
			ZuMatrixData cMat = new ZuMatrixData();
			// One scale slider drives both axes and the flip boxes only negate them: scale 1.5
			// with horizontal flip gives XScale -1.5 and YScale 1.5, and a 90 degree slider gives
			// Rotate π/2.
			double xscl = sliderScale.Value, yscl = sliderScale.Value;
			if (chkFlipHorizontal.IsChecked == true)
				xscl *= -1;
			if (chkFlipVertical.IsChecked == true)
				yscl *= -1;

			cMat.XScale = xscl;
			cMat.YScale = yscl;
			cMat.Rotate = sliderRotate.Value * Math.PI / 180;
			cMat.X = sliderX.Value;
			cMat.Y = sliderY.Value;
			return cMat;
		}

		private void sliderX_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			Update();
		}

		private void sliderY_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			Update();
		}

		private void sliderScale_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			Update();
		}

		private void sliderRotate_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			Update();
		}

		private void chkFlipHorizontal_Click(object sender, RoutedEventArgs e)
		{
			Update();
		}

		private void chkFlipVertical_Click(object sender, RoutedEventArgs e)
		{
			Update();
		}

		private void btnResetX_Click(object sender, RoutedEventArgs e)
		{
			// Single resets just move the slider; the ValueChanged handler then writes the change,
			// and no write happens if the slider is already at 0.
			sliderX.Value = 0;
		}

		private void btnResetY_Click(object sender, RoutedEventArgs e)
		{
			sliderY.Value = 0;
		}

		private void btnResetScale_Click(object sender, RoutedEventArgs e)
		{
			sliderScale.Value = 1;
		}

		private void btnResetRotate_Click(object sender, RoutedEventArgs e)
		{
			sliderRotate.Value = 0;
		}

		private void btnResetAll_Click(object sender, RoutedEventArgs e)
		{
			ResetAll();
		}

		private void ResetAll()
		{
			// Updates are suppressed while every control is reset, so the project receives one
			// write with all default values instead of one per slider.
			loaded = false;
			sliderX.Value = 0;
			sliderY.Value = 0;
			sliderScale.Value = 1;
			sliderRotate.Value = 0;
			chkFlipHorizontal.IsChecked = false;
			chkFlipVertical.IsChecked = false;
			loaded = true;
			Update();
		}

		private void btnAddKeyFrame_Click(object sender, RoutedEventArgs e)
		{
			// Stores the transform currently shown in the sliders, not one read from the project.
			PrideNixProject.theProject.SetKeyFrame(CreateMatrixData());
		}

		private void btnDeleteKeyFrame_Click(object sender, RoutedEventArgs e)
		{
			PrideNixProject.theProject.RemoveKeyFrame();
			// The sliders are re-read because the clip's transforms at this frame may differ once
			// the key frame is gone.
			refreshMatrixData();
		}

		private void refreshMatrixData()
		{
			ZuMatrixData mat = PrideNixProject.theProject.GetActiveClipTransforms();
			loaded = false;
			DisplayMatrixData(mat);
			loaded = true;
		}

		private void btnNextKeyFrame_Click(object sender, RoutedEventArgs e)
		{
			PrideNixProject.theProject.GoToNextKeyFrame();
		}

		private void btnPreviousKeyFrame_Click(object sender, RoutedEventArgs e)
		{
			PrideNixProject.theProject.GoToPreviousKeyFrame();
		}

		// Crop routines -----------------------------

		void UpdateCrops()
		{
			if (!loaded) return;

			// Crop sliders give the percentage trimmed from each edge, and the project receives a
			// normalized rectangle of left, top, width and height: left 10 and right 20 give X 0.1
			// and width 0.7.
			ZuGraphics.RectangleF crops = new ZuGraphics.RectangleF(
				sliderCrop_Left.Value / 100,
				sliderCrop_Top.Value / 100,
				(100 - sliderCrop_Right.Value - sliderCrop_Left.Value) / 100,
				(100 - sliderCrop_Bottom.Value - sliderCrop_Top.Value) / 100
			);
			PrideNixProject.theProject.SetActiveClipCrops(crops);
		}

		void DisplayCropData()
		{
			ZuGraphics.RectangleF crops = PrideNixProject.theProject.GetActiveClipCrops();
			loaded = false;
			sliderCrop_Top.Value = crops.Top * 100;
			sliderCrop_Left.Value = crops.Left * 100;
			// The inverse mapping reads Right and Bottom as far edges in the 0 to 1 range, so a
			// far edge at 0.8 shows as a 20 percent trim.
			sliderCrop_Right.Value = (1 - crops.Right) * 100;
			sliderCrop_Bottom.Value = (1 - crops.Bottom) * 100;
			loaded = true;
		}

		private void sliderCrop_Top_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			UpdateCrops();
		}

		private void sliderCrop_Bottom_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			UpdateCrops();
		}

		private void sliderCrop_Left_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			UpdateCrops();
		}

		private void sliderCrop_Right_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			UpdateCrops();
		}

		private void btnResetCropTop_Click(object sender, RoutedEventArgs e)
		{
			sliderCrop_Top.Value = 0;
		}

		private void btnResetCropBottom_Click(object sender, RoutedEventArgs e)
		{
			sliderCrop_Bottom.Value = 0;
		}

		private void btnResetCropLeft_Click(object sender, RoutedEventArgs e)
		{
			sliderCrop_Left.Value = 0;
		}

		private void btnResetCropRight_Click(object sender, RoutedEventArgs e)
		{
			sliderCrop_Right.Value = 0;
		}

		private void btnResetAllCrops_Click(object sender, RoutedEventArgs e)
		{
			// Each slider that actually changes raises its own ValueChanged, so this can write the
			// crops up to four times.
			sliderCrop_Top.Value = 0;
			sliderCrop_Bottom.Value = 0;
			sliderCrop_Left.Value = 0;
			sliderCrop_Right.Value = 0;
		}
	}
}
