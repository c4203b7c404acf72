/*
 * Lets the user pick a title background either from the sample list or from an image file on disk,
 * and forwards either choice to ZuTitleEditorHelper.SharedHelper.BackgroundInfoSelected. When no
 * helper exists, the choice is dropped.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using ZuiOSLib;

namespace PrideNix.Controls.TitlesTabs {
  public partial class ZuTitleBackgroundImageSelection:UserControl {

    public ZuTitleBackgroundImageSelection () {
      InitializeComponent ();
      scrollImageList.BackgroundInfoSelected += new Action<ZuTitle.BackgroundImageInfo> ((ZuTitle.BackgroundImageInfo info) => {
        if (ZuTitleEditorHelper.SharedHelper != null)
          ZuTitleEditorHelper.SharedHelper.BackgroundInfoSelected (info);
      });
    }

    private void btnBrowse_Click (object sender, RoutedEventArgs e) {
      OpenFileDialog o = new OpenFileDialog ();
      // The filter pairs the display label with the same pattern from
      // PrideNixProject.ImageExtensionFilter.
      o.Filter = "_Image_Files (" + PrideNixProject.ImageExtensionFilter + ")|" + PrideNixProject.ImageExtensionFilter;
      // ShowDialog returns a nullable bool, so comparing with true treats both false and null as
      // no choice. A browsed file yields new info that carries only its filename.
      if (o.ShowDialog (Application.Current.MainWindow) == true) {
        ZuTitle.BackgroundImageInfo sei = new ZuTitle.BackgroundImageInfo ();
        sei.SourceImageFilename = o.FileName;
        if (ZuTitleEditorHelper.SharedHelper != null)
          ZuTitleEditorHelper.SharedHelper.BackgroundInfoSelected (sei);
      }
    }
  }
}
