using System;
using System.Collections.Generic;
using ZuGraphics;

namespace ZuiOSLib
{
	/// <summary>An entry of the main menu; the window builds its own menu items from these.</summary>
	public class ZuMenuItem
	{
		public string DisplayText;
		public ZuImage Icon;
		public ShortCutKeyActions ShortcutKey = ShortCutKeyActions.None;
		/// <summary>Null for an item that can't be checked.</summary>
		public Func<bool> IsChecked;
		/// <summary>Null for an item that is always enabled.</summary>
		public Func<bool> IsEnabled;
		public bool IsSeparator;
		public Action OnClickAction;
		public List<ZuMenuItem> SubItems;

		public static ZuMenuItem Separator()
		{
			return new ZuMenuItem { IsSeparator = true };
		}
	}

	/// <summary>
	/// The main menu's structure and texts. The window sets the On... actions, then calls Setup;
	/// each item calls the action it was given.
	/// </summary>
	public class ZuMainMenuController
	{
		public Action OnFileNew, OnFileOpen, OnFileClose, OnFileExport, OnFileSaveAs, OnFileAdvancedExport, OnFileExit;
		public Action OnImportAudio, OnImportImages, OnImportVideo, OnImportVideoFromDevice, OnImportRecordVideoFromWebcam;
		public Action OnSettingsGeneralSettings, OnSettingsCaptureSettings, OnSettingsCameraProperties, OnSettingsGridSetup, OnSettingsConfigureShortCutKeys;
		public Action OnHelpManual, OnHelpUpgradeCode, OnHelpCheckForUpdates, OnHelpTutorialVideo, OnHelpAbout, OnHelpEmailErrorLog;

		public List<ZuMenuItem> MenuItems { get; private set; }

		static readonly Func<bool> projectOpen = () => PrideNixProject.Exists;

		static ZuMenuItem Item(string text, Action action, ShortCutKeyActions key = ShortCutKeyActions.None, Func<bool> enabled = null)
		{
			return new ZuMenuItem { DisplayText = LC.gs(text), OnClickAction = action, ShortcutKey = key, IsEnabled = enabled };
		}

		static ZuMenuItem Menu(string text, params ZuMenuItem[] items)
		{
			return new ZuMenuItem { DisplayText = LC.gs(text), SubItems = new List<ZuMenuItem>(items) };
		}

		/// <summary>
		/// Builds the menus. The last item of the File menu stays Exit: the window puts its recent
		/// projects just before it.
		/// </summary>
		public void Setup()
		{
			MenuItems = new List<ZuMenuItem>
			{
				Menu("_File",
					Item("_New_Project", OnFileNew, ShortCutKeyActions.NewProject),
					Item("_Open_Project", OnFileOpen, ShortCutKeyActions.OpenProject),
					Item("_Save", () => PrideNixProject.theProject.SaveProject(false), ShortCutKeyActions.SaveProject, projectOpen),
					Item("_Save_Project_As", OnFileSaveAs, ShortCutKeyActions.None, projectOpen),
					Item("_Close_Project", OnFileClose, ShortCutKeyActions.CloseProject, projectOpen),
					ZuMenuItem.Separator(),
					Item("_Export_Film", OnFileExport, ShortCutKeyActions.None, projectOpen),
					Item("_Advanced_Export", OnFileAdvancedExport, ShortCutKeyActions.None, projectOpen),
					ZuMenuItem.Separator(),
					Item("Exit", OnFileExit)),
				Menu("_Import",
					Item("_Import_Audio", OnImportAudio, ShortCutKeyActions.None, projectOpen),
					Item("_Import_Images", OnImportImages, ShortCutKeyActions.None, projectOpen),
					Item("_Import_Video", OnImportVideo, ShortCutKeyActions.None, projectOpen),
					Item("_Import_Video_From_Device", OnImportVideoFromDevice, ShortCutKeyActions.None, projectOpen),
					Item("_Record_Video_From_Webcam", OnImportRecordVideoFromWebcam, ShortCutKeyActions.None, projectOpen)),
				Menu("_Settings",
					Item("_General_Settings", OnSettingsGeneralSettings, ShortCutKeyActions.None, projectOpen),
					Item("_Capture_Settings", OnSettingsCaptureSettings, ShortCutKeyActions.None, projectOpen),
					Item("_Camera_Properties", OnSettingsCameraProperties, ShortCutKeyActions.None, projectOpen),
					Item("_Grid_Setup", OnSettingsGridSetup, ShortCutKeyActions.None, projectOpen),
					Item("_Configure_Shortcut_Keys", OnSettingsConfigureShortCutKeys, ShortCutKeyActions.None, projectOpen)),
				Menu("_Help",
					Item("_Manual", OnHelpManual),
					Item("_Tutorial_Video", OnHelpTutorialVideo),
					ZuMenuItem.Separator(),
					Item("_Upgrade_Code", OnHelpUpgradeCode),
					Item("_Check_For_Updates", OnHelpCheckForUpdates),
					Item("Email error log to support", OnHelpEmailErrorLog),
					ZuMenuItem.Separator(),
					Item("_About_PrideNix", OnHelpAbout))
			};
		}
	}
}
