/*
 * Offers three ways to fill a title background (a radial gradient, a linear gradient or a solid
 * colour) and reports the choice to ZuTitleEditorHelper.SharedHelper through
 * BackgroundColorUpdated, along with the fill mode and colours. The two gradient panels keep
 * mutually exclusive Selected flags, and picking a solid colour clears both.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ZuGraphics;
using ZuiOSLib;

namespace PrideNix.Controls.TitlesTabs {
  public partial class ZuTitleBackgroundColourSelection : UserControl {

    public ZuTitleBackgroundColourSelection () {
      InitializeComponent ();

      // Only the radial panel has its gradient mode set here; the linear panel keeps whatever mode
      // it already has.
      radialGradientPanel.GradientMode = ZuGradientDisplayPanel.GradientModes.Radial;
      radialGradientPanel.BottomColor = ZuGraphics.ZuColor.FromARGB (255, 165, 41, 41);
      radialGradientPanel.TopColor = ZuGraphics.ZuColor.Yellow;

      linearGradientPanel.BottomColor = ZuGraphics.ZuColor.White;
      linearGradientPanel.TopColor = ZuGraphics.ZuColor.Blue;
    }

    /// <summary>
    /// The highlight changes even when no shared helper exists, in which case the choice is shown
    /// but not reported.
    /// </summary>
    private void radialGradientPanel_ColourSelected (object sender, EventArgs e) {
      if (ZuTitleEditorHelper.SharedHelper != null) {
        ZuTitleEditorHelper.SharedHelper.BackgroundColorUpdated (ColorFillMode.Gradient_radial, radialGradientPanel.TopColor, radialGradientPanel.BottomColor);
      }
      radialGradientPanel.Selected = true;
      linearGradientPanel.Selected = false;

    }

    private void linearGradientPanel_ColourSelected (object sender, EventArgs e) {
      if (ZuTitleEditorHelper.SharedHelper != null) {
        ZuTitleEditorHelper.SharedHelper.BackgroundColorUpdated (ColorFillMode.Gradient_linear, linearGradientPanel.TopColor, linearGradientPanel.BottomColor);
      }
      radialGradientPanel.Selected = false;
      linearGradientPanel.Selected = true;

    }


    private void solidColorPicker_SelectedColourChanged (object sender, ColourSelectEventArgs e) {
      radialGradientPanel.Selected = false;
      linearGradientPanel.Selected = false;

      // A solid fill has one colour, so the second colour argument is null.
      if (ZuTitleEditorHelper.SharedHelper != null)
        ZuTitleEditorHelper.SharedHelper.BackgroundColorUpdated (ColorFillMode.Color, solidColorPicker.SelectedColour, null);

    }

  }
}
