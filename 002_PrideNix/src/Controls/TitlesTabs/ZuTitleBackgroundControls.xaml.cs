using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using ZuiOSLib;
using ZuGraphics;

namespace PrideNix.Controls.TitlesTabs
{
	public partial class ZuTitleBackgroundControls : UserControl
	{
		ZuTitleBackgroundImageSelection backgroundImageTab;
		ZuTitleBackgroundColourSelection backgroundColourTab;

		public ZuTitleBackgroundControls()
		{
			// Required to initialize variables
			InitializeComponent();


			// This must be set before the tab images and contents are assigned.
			mainTabs.NumTabs = 2;//This ensures the UI is configured appropriately for the amount of tabs
			backgroundImageTab = new ZuTitleBackgroundImageSelection();
			backgroundColourTab = new ZuTitleBackgroundColourSelection();
			
			//Provide the content views for the tabs
			var tabContents = new List<Control> ();
			tabContents.Add(backgroundColourTab);
			tabContents.Add(backgroundImageTab);

			//Provide the images (icons) to be displayed on the tabs
			var tabIconImages = new List<ZuImage>();
			tabIconImages.Add(LocalizeTools.TitleColourPaletteIcon);
			tabIconImages.Add(LocalizeTools.TitleBackgroundIcon);
			mainTabs.TabImages = tabIconImages;

			mainTabs.TabContentViews = tabContents;
			mainTabs.CurTabIndex = 0;
		}

		public AutoGenerateInformation BackgroundInfoP
		{
			// Returns null when no shared editor helper exists.
			get { if (ZuTitleEditorHelper.SharedHelper != null)  return ZuTitleEditorHelper.SharedHelper.BackgroundInfo; return null; }
		}
	}
}
