/*
 * Handles the title background choice: no background, a fisheye gradient, or a custom image picked
 * from lstPresetImages. The buttons' Checked handlers update the shared title editor helper and
 * the list. Setup and SetBackgroundOption mostly just check a button and let its handler do the
 * work.
 */
using System.Windows;
using System.Windows.Controls;

using ZuUtils;
using LorriBex;
using ZuGraphics;

using ZuiOSLib;

namespace PrideNix.Controls.TitlesTabs
{
	public partial class ZuTitleBackgroundImageSelection : UserControl
	{
		/// <summary>
		/// SharedHelper must be set here, since it is read without a check.
		/// </summary>
		public void Setup(bool forcefisheye)
		{
			if (ZuTitleEditorHelper.SharedHelper.Background == null)
			{
				btnNoBackground.IsChecked = true;
				ZuTitleEditorHelper.SharedHelper.BackgroundInfo = null;

				// When there is no background and forcefisheye is set, the static FisheyeOnly flag
				// is raised and the custom button is checked, which runs btnCustomBG_Checked.
				if (forcefisheye)
				{
					ZuTitleEditorHelper.FisheyeOnly = true;
					btnCustomBG.IsChecked = true;
				}
			}
			else
			{
				ZuTitleEditorHelper.FisheyeOnly = false;
				ZuTitleEditorHelper.SharedHelper.BackgroundInfo = ZuTitleEditorHelper.SharedHelper.Title.BackgroundGenerateInfo.Clone();
			}
		}

		public void SetBackgroundOption(string option)
		{
			// Any other string, null included, selects no background.
			switch (option)
			{ 
				case "Custom":
					btnCustomBG.IsChecked = true;
					break;

				case "Fisheye":
					btnFisheyeBackground.IsChecked = true;
					break;


				default:
					btnNoBackground.IsChecked = true;
					break;
			}
		}

		private void btnNoBackground_Checked(object sender, RoutedEventArgs e)
		{
			// The lstPresetImages check skips the handler if it fires before that field is
			// assigned.
			if (ZuTitleEditorHelper.SharedHelper != null && lstPresetImages!=null)
			{
				ZuTitleEditorHelper.SharedHelper.SetTitleBackground(null);
				ZuTitleEditorHelper.SharedHelper.BackgroundInfo = null;
				lstPresetImages.Visibility = Visibility.Hidden;
			}
		}

		private void btnFisheyeBackground_Checked(object sender, RoutedEventArgs e)
		{
			if (ZuTitleEditorHelper.SharedHelper != null)
			{
				AutoGenerateInformation newInfo = ZuTitleEditorHelper.SharedHelper.SetRadialGradientBackground();
				lstPresetImages.SetAutogenerate(newInfo);
			}
		}

		private void btnCustomBG_Checked(object sender, RoutedEventArgs e)
		{
			lstPresetImages.Visibility = Visibility.Visible;

			if (ZuTitleEditorHelper.SharedHelper != null)
			{

				AutoGenerateInformation custom = null;
				if (ZuTitleEditorHelper.SharedHelper.Title != null)
				{

					ZuTitle title = ZuTitleEditorHelper.SharedHelper.Title;

					if (title.BackgroundGenerateInfo != null && title.BackgroundGenerateInfo.Autogenerate)
					{
						custom = title.BackgroundGenerateInfo.Clone();
						custom.Autogenerate = false;
					}
				}



				lstPresetImages.RefreshList(true);


				if (custom != null)
				{
					for (int i = 0; i < lstPresetImages.NumItems; i++)
					{
						if (lstPresetImages.GetItem(i).GetAutoGenerateInfo() == null)
						{
							lstPresetImages.SelectItem(i);
							break;
						}
					}
				}
			}
		}
	}
}
