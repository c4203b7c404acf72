/*
 * Runs the main editing window. It wires a menu controller, the title bar, the timeline and the
 * film view to the static PrideNixProject.theProject and to ZuCamController.CamControl, and shows
 * each dialog inside a ZuAlertView. Startup work is split between the constructor (menus, taskbar
 * progress, USB watchers, memory timer) and Window_Loaded (licence checks, update check, welcome
 * screen). A project is opened in these steps: OpenProject, an optional copy from a network share
 * into a local temp folder, an async load, FinishedLoadingAysncProject, then InitForProject. The
 * project then raises SetProjectDelegates, and PrideNixProject_SetProjectDelegates installs the
 * callbacks that route playback, refreshes and dialog requests back onto the dispatcher.
 * CloseProject must succeed before another project is opened or created; it returns false when the
 * user keeps a project whose network save was not confirmed.
 */
using Common;
using DirectX.Capture;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Runtime.InteropServices;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using System.Windows.Threading;
using PrideNix.Controls;
using PrideNix.Controls.Registration;
using PrideNix.Controls.Settings;
using PrideNix.Controls.Uploading;
using PrideNix.Dialogs;
using ZuGraphics;
using ZuGraphicsWPF;
using ZuiOSLib;
using ZuiOSLib.Enums;
using ZuiOSLib.Project.Structure;
using ZuiOSLib.Project.Structure.Enums;
using ZuiOSLib.Project.Structure.Objects;
using ZuiOSLib.ProjectSyncing;
using ZuVC;
using static ZuiOSLib.ZuLastOpenProjects;
using static ZuiOSLib.ZuUpdateChecker;
using PrideNix.Controls.Exporting;
using PrideNix.Controls.Importing;

#pragma warning disable 1587

namespace PrideNix
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
		// Add these to overcome 64 bit issue in win32
		[DllImport("kernel32.dll", SetLastError = true)]
		private static extern int SetProcessWorkingSetSize(IntPtr process, int minimumWorkingSetSize, int maximumWorkingSetSize);

		/// <summary>
		/// 32-bit entry point. The SetClassLong wrapper below picks it when IntPtr.Size is 4.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "SetClassLong")]
		public static extern uint SetClassLongPtr32(IntPtr hWnd, int nIndex, uint dwNewLong);



		/// <summary>
		/// 64-bit entry point. The SetClassLong wrapper picks it when IntPtr.Size is greater than
		/// 4.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "SetClassLongPtr")]
		public static extern IntPtr SetClassLongPtr64(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

		/// <summary>
		/// Returns the handle of the system brush for a colour index. The constructor passes it,
		/// with COLOR_WINDOW, as the window class background.
		/// </summary>
		[DllImport("user32.dll")]
		static extern IntPtr GetSysColorBrush(int nIndex);

		/// <summary>
		/// Recent-projects submenu. It sits in the first top-level menu just above that menu's last
		/// item, and it is taken out and put back each time InitForProject rebuilds the menu.
		/// </summary>
		RecentFileList RecentFileList;

		/// <summary>
		/// Win32 class-long index of the window class background brush, used with SetClassLong.
		/// </summary>
		const int GCL_HBRBACKGROUND = -10;
		/// <summary>
		/// Win32 system colour index passed to GetSysColorBrush.
		/// </summary>
		const int COLOR_WINDOW = 5;

		const float MaxPossibleTLSlideValue = 100;

		/// <summary>
		/// Each of AddRemoveUSBHandler and AddInsertUSBHandler stores the watcher it creates here,
		/// and their catch blocks stop whatever watcher this field holds at that moment.
		/// </summary>
		private static ManagementEventWatcher w = null;
		/// <summary>
		/// Ticks every 5 seconds on the UI thread into DisplayMem. Window_Closing stops it, and
		/// starts it again if the close is cancelled.
		/// </summary>
		private DispatcherTimer badbadMemoryTimer;

		/// <summary>
		/// Created on first use by SetupBeep when a frame is captured with BeepOnFrameTake on, then
		/// reused for every later beep.
		/// </summary>
		private System.Media.SoundPlayer beepPlayer = null;

		// Modal Dialogs
		Dialogs.ZuMemoryWarning zm = null;

		/// <summary>
		/// Built once and reused; later calls to ShowSettingsWindow re-Init it with the requested
		/// page and mode.
		/// </summary>
		ZuGeneralSettings settingsDialog = null;
		/// <summary>
		/// Host window for settingsDialog. Its Closed handler sets it back to null, so the next
		/// ShowSettingsWindow builds a new host around the same control.
		/// </summary>
		ZuAlertView avSettingsDialog = null;

		/// <summary>
		/// Created lazily by tempExport or AdvancedExport and shared by both. Creating it only once
		/// means ExportComplete gets a single handler.
		/// </summary>
		ZuiOSLib.ZuWinProjectExporter projExprter = null;

		/// <summary>
		/// Each On… action is assigned in the constructor before Setup is called; AddMenuItems then
		/// turns its MenuItems into WPF menu items.
		/// </summary>
		private ZuiOSLib.ZuMainMenuController mainMenuController;

		Dictionary<string, string> arguments = new Dictionary<string, string>();

		/// <summary>
		/// Non-null while the clip-transforms dialog is open; OpenChangeClipTransfroms opens no
		/// second one until its Closed handler clears this.
		/// </summary>
		ucClipTransforms ucChangeClipTrans = null;
		/// <summary>
		/// Non-null while the trim dialog exists; its Closed handler clears it.
		/// </summary>
		ZuVideoImportCtrl ucTrimClip = null;
		/// <summary>
		/// Holds the control of the most recently opened track-transparency dialog.
		/// </summary>
		ZuSetTransparancy ucChangeTrackTrans = null;
		/// <summary>
		/// Non-null while the title editor window is open; TWin_Closed clears it, and
		/// OpenTitleDialogWindow opens none while it is set.
		/// </summary>
		ZuTitleEditorWindow tWin = null;

		/// <summary>
		/// Counts live-image updates in Instance_ImageUpdated and is reset to 0 after each refresh
		/// there.
		/// </summary>
		int lcnt = 0;
		/// <summary>
		/// A System.Timers.Timer, so Elapsed runs on a thread-pool thread;
		/// StartScreenRefreshingTimer therefore queues the project tick through
		/// Dispatcher.InvokeAsync.
		/// </summary>
		System.Timers.Timer displayTimer;
		/// <summary>
		/// Clock behind the project's GetMillisecondTimeStamp callback. StartScreenRefreshingTimer
		/// creates and starts it when it is still null.
		/// </summary>
		Stopwatch swTimerChecker = null;
		/// <summary>
		/// Set while an update window exists. CheckForUpdates restores that window instead of
		/// starting a new check, and UpChk_UpdateCheckComplete returns at once while it is set.
		/// </summary>
		ZuUpdaterWindow updateWin = null;

		/// <summary>
		/// File given at startup. ShowWelcomeScreen opens it instead of the home screen, clearing
		/// it first so that this happens only once.
		/// </summary>
		public string tmpProjectToAutoOpenPath = null;

		/// <summary>
		/// False while a TimerLoopTick queued by the refresh timer has not yet run. It is read on
		/// the timer thread and written on the UI thread, hence volatile.
		/// </summary>
		volatile bool ready = true;
		ZuAlertView avHomeScreen = null;
		ZuHomeScreen homeScreen = null;
		/// <summary>
		/// Set by CloseProject while a project with a syncer is being written to the network.
		/// TitleBar_SyncDisplayClosed then finishes the close.
		/// </summary>
		volatile bool closingProject = false;
		ZuHelpOverlay helpOverlay;
		winFullScreen fullScreenDisplay = null;
		/// <summary>
		/// Time of the last USB insertion that USBDevice_Connected acted on; insertions less than 2
		/// seconds after it are ignored.
		/// </summary>
		DateTime usbEvent = DateTime.MinValue;

		public MainWindow(string projectPathToOpen)
		{
			// Stored before anything else so that the first ShowWelcomeScreen call, from
			// Window_Loaded, can open this project directly.
			this.tmpProjectToAutoOpenPath = projectPathToOpen;

			// Registered copies identify with the licence code and licensee; networked copies use
			// the network code and network licensee instead.
			if (ZuiOSLib.ZuRegistration.Registered == true)
			{
				if (ZuiOSLib.ZuRegistration.NetworkedVersion == false)
				{
					Xamarin.Insights.Identify(ZuiOSLib.ZuRegistration.RegCode, "name", ZuiOSLib.ZuRegistration.LicencedTo);
				}
				else
				{
					Xamarin.Insights.Identify(ZuiOSLib.ZuRegistration.NetworkCode, "name", ZuiOSLib.ZuRegistration.NetworkLicencedTo);
				}
			}
			// The splash screen stays up through the rest of the constructor and is closed in
			// Window_Loaded.
			ZuSplashScreen.ShowSplashScreen(this.Dispatcher);
			ZuHelpOverlay.InitHelp();
			try
			{
				// If the first InitializeComponent throws, the message is shown and logged, but
				// construction carries on.
				InitializeComponent();
			}
			catch (Exception ex)
			{

				MessageBox.Show(ex.Message);

				ZuiOSLib.ErrorLog.LogError(ex, "MainWindow init Comp");
			}

			// Loaded before the menu is built below; AddMenuItems reads shortcut-key text from
			// InterfaceSettings.TheInterfaceSettings and skips it when that is null.
			ZuiOSLib.InterfaceSettings.Load();

			// The editing area stays hidden until a project is ready; InitForProject and the
			// ProjectLoaded handler in OpenProject make it visible.
			this.wholeScreenGrid.Visibility = Visibility.Hidden;

			ZuiOSLib.TitleTextBox.LoadPresetStyles();
			ZuiOSLib.TitleTextBox.LoadSpeechBubbles();

			// Subscribed before any project exists, so every project created or loaded later gets
			// this window's callbacks through PrideNixProject_SetProjectDelegates.
			ZuiOSLib.PrideNixProject.SetProjectDelegates += PrideNixProject_SetProjectDelegates;

			this.Background = new SolidColorBrush(ZuColor.DefaultGUIBackgroundColor.BaseColor);

			// Each new camera image leads, through Instance_ImageUpdated, to a LiveView-mode
			// refresh of the film view.
			ZuiOSLib.ZuLiveImage.Instance.ImageUpdated += Instance_ImageUpdated;

			InitializeComponent();
			// EnsureHandle creates the native window before it is shown, so the class background
			// brush can be replaced before the first paint.
			var helper = new WindowInteropHelper(this);

			// Set main window background for to fix flickering when window first shows and before content is displayed
			SetClassLong(helper.EnsureHandle(), GCL_HBRBACKGROUND, GetSysColorBrush(COLOR_WINDOW));

			titleBar.HomeClicked += titleBar_HomeClicked;
			titleBar.ExportClicked += TitleBar_ExportClicked;
			titleBar.SettingsClicked += TitleBar_SettingsClicked;
			titleBar.FullScreenClicked += TitleBar_FullScreenClicked;
			titleBar.SyncDisplayClosed += TitleBar_SyncDisplayClosed;

			// The actions are assigned first and Setup is called after them; AddMenuItems then
			// converts the resulting MenuItems.
			mainMenuController = new ZuiOSLib.ZuMainMenuController();
			/* Project Features */
			mainMenuController.OnFileNew = () =>
			{
				ShowNewProjectDialog(this.homeScreen);
			};
			mainMenuController.OnFileOpen = () =>
			{
				ShowOpenProjectDialog(this.homeScreen);
			};
			mainMenuController.OnFileClose = () =>
			{
				CloseProject();
				ShowWelcomeScreen();
			};
			mainMenuController.OnFileExport = () =>
			{
				tempExport();
			};
			mainMenuController.OnFileSaveAs = () => {
				ShowSaveAsDialog();
			};
            mainMenuController.OnFileAdvancedExport = () => {
                AdvancedExport();
            };
            mainMenuController.OnFileExit = () =>
			{
				this.Close();
			};

			/* Import Assets */
			mainMenuController.OnImportAudio = () =>
			{
				ZuiOSLib.PrideNixProject.theProject.OpenImportAudioDialog(false);
			};
			mainMenuController.OnImportImages = () =>
			{
				ImportMedia(ZuImportMedia.ImportImageVideoLocations.MyPictures);
			};
			mainMenuController.OnImportVideo = () =>
			{
				ImportMedia(ZuImportMedia.ImportImageVideoLocations.MyVideos);
			};
			mainMenuController.OnImportVideoFromDevice = () =>
			{
				// Device import runs in its own dialog. ImportComplete is handled through
				// Dispatcher.Invoke, which closes that dialog and opens the media browser with the
				// imported file preselected.
				ZuImportFromRemoteDevice ctrl = new ZuImportFromRemoteDevice();
				ZuAlertView av = new ZuAlertView("Import from Device", ctrl, ZuAlertView.AlertButtons.None);
				ctrl.ImportComplete += (sender, autoSelectFilename) => {
					this.Dispatcher.Invoke(() =>
					{
						av.Close();
						ImportMedia(ZuImportMedia.ImportImageVideoLocations.PrideNixImportedVideos, autoSelectFilename);
					});
				};
				av.Show();
			};
			mainMenuController.OnImportRecordVideoFromWebcam = () =>
			{
				OpenRecordLiveVideoDialog();
			};
			/* Settings */
			mainMenuController.OnSettingsGeneralSettings = () =>
			{
				ShowSettingsWindow(SettingsPages.GeneralSettings);
			};
			mainMenuController.OnSettingsCaptureSettings = () =>
			{
				ShowSettingsWindow(SettingsPages.CameraSettings);
			};
			mainMenuController.OnSettingsCameraProperties = () =>
			{
				// Show camera Properties dialog if camera available
                if (ZuCamController.CamControl != null)
					ZuCamController.CamControl.ShowLocalCameraPropertiesDialog();
			};
			mainMenuController.OnSettingsGridSetup = () =>
			{
				ShowSettingsWindow(SettingsPages.GridSettings);
			};
			mainMenuController.OnSettingsConfigureShortCutKeys = () =>
			{
				// show just the shortcut keys on it's own
				ZuConfigureShortcutKeys ctrl = new ZuConfigureShortcutKeys();
				ZuAlertView avKeyCodeListSetup = new ZuAlertView(LC.gs("_Configure_Shortcut_Keys"), ctrl, ZuAlertView.AlertButtons.OKandCancel);
				avKeyCodeListSetup.Show();
			};

			/* Help */
			mainMenuController.OnHelpManual = () =>
			{
				ShowHelpOverLay();
			};
			mainMenuController.OnHelpUpgradeCode = () =>
			{
				ShowRegistrationScreen();
			};
			mainMenuController.OnHelpCheckForUpdates = () =>
			{
				CheckForUpdates(true);
			};
			mainMenuController.OnHelpTutorialVideo = () =>
			{
				// The tutorial file is opened through the shell, so whatever program is associated
				// with it plays it.
				Process T = new Process();
				T.StartInfo.FileName = ZuHelpOverlay.PathToTutorialMP4;
				T.StartInfo.UseShellExecute = true;
				T.Start();
			};
			mainMenuController.OnHelpAbout = () =>
			{
				ZuAboutBox ctrl = new ZuAboutBox();
				ZuAlertView av = new ZuAlertView("_About_PrideNix", ctrl, ZuAlertView.AlertButtons.OK);
				av.Show();
			};
			mainMenuController.OnHelpEmailErrorLog = () =>
			{
				winErrorDisplay errordisp = new winErrorDisplay(null, ZuiOSLib.LocalizeTools.GetString("Email error log to support"));
				errordisp.ShowDialog();
			};

			mainMenuController.Setup();
			// The recent-file list is added after this and placed at Count-1 of the first
			// top-level menu. For example, if that menu has 6 items it lands at index 5, just
			// above the last item.
			AddMenuItems(mainMenuController.MenuItems, this.mainMenu);

			/* Last open projects are unique to the device and not project collective */
			RecentFileList = new RecentFileList();

			((MenuItem)(mainMenu.Items[0])).Items.Insert(((MenuItem)(mainMenu.Items[0])).Items.Count-1, RecentFileList);
			RecentFileList.MenuClick += (s, e) =>
			{
				OpenProject(e.Filepath);
			};

			/* For task bar updates when project exporting */
			if (this.TaskbarItemInfo == null)
			{
				this.TaskbarItemInfo = new System.Windows.Shell.TaskbarItemInfo();
			}
			// Background-task events are raised off the UI thread, so each handler uses
			// Dispatcher.Invoke before touching TaskbarItemInfo.
			ZuiOSLib.ZuBackgroundTaskReporter.TheTaskReporter.MostRecentBackgroundTaskStarted += (task, args) =>
			{
				this.Dispatcher.Invoke(() =>
				{
					TaskbarItemInfo.ProgressState = System.Windows.Shell.TaskbarItemProgressState.Normal;
				});
			};
			ZuiOSLib.ZuBackgroundTaskReporter.TheTaskReporter.MostRecentBackgroundTaskProgressChanged += (task, args) =>
			{
				this.Dispatcher.Invoke(() =>
				{
					TaskbarItemInfo.ProgressState = System.Windows.Shell.TaskbarItemProgressState.Normal;
					// ProgressValue is a 0–1 fraction, so a reported percentage of 45 becomes
					// 0.45.
					TaskbarItemInfo.ProgressValue = args.ProgressPercentage / 100d;
				});
			};
			ZuiOSLib.ZuBackgroundTaskReporter.TheTaskReporter.MostRecentBackgroundTaskComplete += (task, args) =>
			{
				this.Dispatcher.Invoke(() =>
				{
					TaskbarItemInfo.ProgressState = System.Windows.Shell.TaskbarItemProgressState.None;
				});
			};
			// Insertion and removal of USB devices are watched so the camera list can follow
			// plugged and unplugged cameras.
			AddInsertUSBHandler();
			AddRemoveUSBHandler();

			// Starts the periodic memory check described at DisplayMem.
			badbadMemoryTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(5) };
			badbadMemoryTimer.Tick += BadbadMemoryTimer_Tick;
			badbadMemoryTimer.Start();
		}


		#region Toll-Free Resolution Hack
		// When a USB camera is disconnected the DirectX.Capture library has a memory leak
		// putting in this dirty fix to avoid it
		// Any new USB camera devices now requires the app to be restarted to be picked up anyway

		void AddRemoveUSBHandler()
		{
			// Define Scope (namespace) and Polling Interval (within)
			ManagementScope scope = new ManagementScope(@"root\CIMV2");
			scope.Options.EnablePrivileges = true;

			// Sets up a WMI watcher for Win32_USBControllerdevice deletions in root\CIMV2, with
			// USBDevice_Disconnected as the handler. Any failure is written to the console and the
			// watcher is stopped.
			try
			{
				// Define the Event Query (Insertion \ Removal and timing)
				WqlEventQuery query = new WqlEventQuery();
				query.EventClassName = "__InstanceDeletionEvent";
				// WMI polls for these events at this interval, so a removal can be reported up to
				// about 3 seconds late.
				query.WithinInterval = new TimeSpan(0, 0, 3);

				// Define the condition that triggers the Event (Filtering)
				query.Condition = @"TargetInstance ISA 'Win32_USBControllerdevice'";

				// Stored in the static field w; AddInsertUSBHandler later stores its own watcher
				// there as well.
				w = new ManagementEventWatcher(scope, query);

				// Define Event Handler for Removal
				w.EventArrived += new EventArrivedEventHandler(USBDevice_Disconnected);

				// Start Listing for events
				w.Start();
			}
			catch (Exception e)
			{
				System.Console.WriteLine(e.Message);

				// In the case we started listening for a USB but encouter an exception
				// stop the execution, because it is probably a result of insufficiant
				// permissions
				if (w != null)
				{
					w.Stop();
				}
			}
		}


		/// <summary>
		/// Runs on the WMI event thread. When a camera controller exists it clears the live image
		/// and re-reads the camera list.
		/// </summary>
		void USBDevice_Disconnected(object sender, EventArrivedEventArgs e)
		{
			if (ZuCamController.CamControl != null)
			{
				ZuiOSLib.ZuLiveImage.Instance.ClearImage();
				ZuCamController.CamControl.RefreshLocalCamList();
			}
		}

		/// <summary>
		/// Same set-up as AddRemoveUSBHandler, but for creation events, with USBDevice_Connected as
		/// the handler.
		/// </summary>
		void AddInsertUSBHandler()
		{
			// Define Scope (namespace) and Polling Interval (within)
			ManagementScope scope = new ManagementScope(@"root\CIMV2");
			scope.Options.EnablePrivileges = true;

			try
			{
				// Define the Event Query (Insertion \ Removal and timing)
				WqlEventQuery query = new WqlEventQuery();
				query.EventClassName = "__InstanceCreationEvent";
				query.WithinInterval = new TimeSpan(0, 0, 3);
				
				// Define the condition that triggers the Event (Filtering)
				query.Condition = @"TargetInstance ISA 'Win32_USBControllerdevice'";

				w = new ManagementEventWatcher(scope, query);

				// Define Event Handler for Insertion
				w.EventArrived += new EventArrivedEventHandler(USBDevice_Connected);

				// Start Listing for events
				w.Start();
			}
			catch (Exception e)
			{
				System.Console.WriteLine(e.Message);

				// In the case we started listening for a USB but encouter an exception
				// stop the execution, because it is probably a result of insufficiant
				// permissions
				if (w != null)
				{
					w.Stop();
				}
			}
		}

		/// <summary>
		/// Checks if a new USB Device was connected.
		/// </summary>
		void USBDevice_Connected(object sender, EventArrivedEventArgs e)
		{
			// The check runs on the UI thread because it reads project settings and restarts the
			// camera's live view.
			this.Dispatcher.Invoke(() =>
			{
				// Debounce: one plug-in can raise several WMI events. An event at time t acts, and
				// one at t+1s is ignored because less than 2 seconds have passed.
				if (ZuCamController.CamControl != null && (DateTime.Now - usbEvent > TimeSpan.FromSeconds(2)))
				{
					usbEvent = DateTime.Now;

					// Filters is read before and after RefreshLocalCamList, and the two lists of
					// video inputs are compared by MonikerString.
					Filters visibleFilters = ZuCamController.CamControl.Filters;
					// refresh for updates
					ZuCamController.CamControl.RefreshLocalCamList();

					Filters afterUpdateFilters = ZuCamController.CamControl.Filters;
					List<Filter> foundDevices = new List<Filter>();

					// A device found after the refresh but absent before it counts as newly
					// connected. The nested loop costs before × after comparisons, which is small
					// for camera lists.
					foreach (Filter aUDevice in afterUpdateFilters.VideoInputDevices)
					{
						bool foundInBefore = false;

						foreach (Filter vISDevice in visibleFilters.VideoInputDevices)
						{
							if (aUDevice.MonikerString == vISDevice.MonikerString)
							{
								foundInBefore = true;
							}
						}

						if (foundInBefore == false) { foundDevices.Add(aUDevice); }
					}

					if (foundDevices.Count > 0)
					{
						// Only the first new device is considered, and it becomes the active
						// camera only if it is the camera this project last used.
						Filter newFilter = foundDevices[0];
						if (ZuiOSLib.PrideNixProject.theProject != null && ZuiOSLib.PrideNixProject.theProject.TheInterfaceSettings.LastUsedCameraMonikerString == newFilter.MonikerString)
						{
							// set new camera
							ZuCamController.CamControl.SetupForBestCamera();

							// Needs to be working as SetupForBestCamera performs a check
							// to ensure we can start live view
							ZuCamController.CamControl.StartLiveView();
						}
					}
				}

			});

		}

		#endregion

		private void BadbadMemoryTimer_Tick(object sender, EventArgs e)
		{
			DisplayMem((DispatcherTimer)sender);
		}

		/// <summary>
		/// Reads the process's private memory in megabytes. Above 600 MB it clears project caches,
		/// asks for one large-object-heap compaction, collects and trims the working set. Above 995
		/// MB it also shows a modal memory warning.
		/// </summary>
		void DisplayMem(DispatcherTimer t)
		{
			this.Dispatcher.Invoke(() =>
			{
				Process ExternalProcess = Process.GetCurrentProcess();
				ExternalProcess.Refresh();
				// Bytes are divided by 1024 twice, the second time as float. For example,
				// 734,003,200 bytes gives 700, which is above 600 but not above 995.
				Double MemorySize = ExternalProcess.PrivateMemorySize64 / 1024L / 1024f;

				if (MemorySize > 600)
				{
					if (PrideNixProject.Exists)
						PrideNixProject.theProject.ClearMemoryCaches();

					// CompactOnce applies only to the next full blocking collection, which the
					// following GC.Collect provides; the runtime then sets the mode back to
					// default.
					System.Runtime.GCSettings.LargeObjectHeapCompactionMode = System.Runtime.GCLargeObjectHeapCompactionMode.CompactOnce;
					GC.Collect();

					// This step collects the memory to do it accross all NTs, except for Windows
					// 98 and Millenium, where setting the Working Set will throw an exception.
					if (Environment.OSVersion.Platform == PlatformID.Win32NT)
						SetProcessWorkingSetSize(Process.GetCurrentProcess().Handle, -1, -1);
				}


				if (MemorySize > 995)
				{


					// The timer is stopped while ShowDialog blocks, so no further warnings stack
					// up, and it is started again once the dialog is dismissed.
					t.Stop();

					ZuMemoryWarning memoryWarning = new ZuMemoryWarning();
					memoryWarning.ShowDialog();
					// Only start timer again on next user interaction - don't want to continue to bother user
					t.Start();
				}
			});
		}

		private void TitleBar_FullScreenClicked(object sender, EventArgs e)
		{
			GoFullScreen();
		}

		/// <summary>
		/// Reuses settingsDialog, re-initialised for the page. The host is shown only while a
		/// project exists, so with no project open this call only prepares the control. A null
		/// title falls back to the localized settings title.
		/// </summary>
		void ShowSettingsWindow(SettingsPages page, string title = null, bool simple = false)
		{
			if (settingsDialog == null)
			{
				settingsDialog = new ZuGeneralSettings(page, simple);
			}
			else
			{
				settingsDialog.Init(page, simple);
			}

			if (title == null)
				title = LocalizeTools.GetString("_PrideNix_Settings");

			// Only if project is open
			if (ZuiOSLib.PrideNixProject.Exists)
			{
				if (avSettingsDialog == null)
				{
					// The host is created only when none is open; if one is still open, it is
					// shown again with the page just set.
					avSettingsDialog = new ZuAlertView(title, settingsDialog, ZuAlertView.AlertButtons.OKandCancel, ZuAlertView.DialogPosition.CenterScreen, true, false);
				}

				avSettingsDialog.Closed += (o, e) =>
				{
					avSettingsDialog = null;
				};

				avSettingsDialog.Show();
			}
		}

		void ShowChooseCameraWindow()
		{
			// Camera page in simple mode with its own title. InitForProject calls this when
			// SetupForBestCamera reports that no camera could be set up.
			ShowSettingsWindow(SettingsPages.CameraSettings, LocalizeTools.GetString("_Choose_your_camera"), true);
		}

		private void TitleBar_SettingsClicked(object sender, EventArgs e)
		{
			ShowSettingsWindow(SettingsPages.GeneralSettings);
		}

		private void TitleBar_ExportClicked(object sender, EventArgs e)
		{
			tempExport();
		}

		/// <summary>
		/// Pre-fills a project-details control with the current name and, as location, the parent
		/// of the project's folder. OK either just saves (same name and place) or closes the
		/// project, copies it under the new name and opens the copy.
		/// </summary>
		private void ShowSaveAsDialog() {

			ZuNewProject saveAsProjectDetails = new ZuNewProject();

			saveAsProjectDetails.ProjectName = ZuiOSLib.PrideNixProject.theProject.ProjectDisplayName;
			// Two GetDirectoryName calls go up past the project's own folder. For example,
			// …\Films\Cat\Cat.proj gives …\Films.
			saveAsProjectDetails.SaveLocation = Path.GetDirectoryName(Path.GetDirectoryName(ZuiOSLib.PrideNixProject.theProject.FullUserProjectPathandFilename));

			ZuAlertView saveAsAV = new ZuAlertView(LC.gs("_Save_Project_As"), saveAsProjectDetails, ZuAlertView.AlertButtons.OKandCancel);

			saveAsAV.OKBtnClicked += (sender, e) => {

				string projectName = saveAsProjectDetails.ProjectName;
				// The location is lower-cased before CompareSaveLocation and before it is passed
				// to the copier.
				string saveLocation = saveAsProjectDetails.SaveLocation.ToLower();

				// A save-as to the same name and location just saves in place and tells the user.
				if(ZuiOSLib.PrideNixProject.theProject.CompareSaveLocation(saveLocation, projectName)) {
					ZuiOSLib.PrideNixProject.theProject.SaveProject();

					MessageBox.Show(
						LC.gs("Your project is already saved with that name and in that location."),      
						LC.gs("Project already saved"),
						MessageBoxButton.OK, MessageBoxImage.Information);
				} else {
					
					// store the full path of the new project so that we can open it once the copying is complete
					string fullPathToNewProjectFile = null;

					// Read before CloseProject, because the copy is made from this path after the
					// project has been closed.
					string fullPathToCurrentProject = ZuiOSLib.PrideNixProject.theProject.FullProjectPathandFilename;

					// close the current project. It needs to close the sync exporter (if there is one) so we don't get 
					// issues saving to the network. We also need this to save any changes from the current project instance.
					// We then use any method of copying the project to create a new copy with a different project file name.
					CloseProject();

					// Returns a copier for the closed project; the out parameter gives the path of
					// the renamed project file, which is opened once copying ends.
					ZuiOSLib.ZuFileCopier projectCopier = ZuiOSLib.PrideNixProject.SetupToCopyAndRenameProject(fullPathToCurrentProject, saveLocation, projectName, out fullPathToNewProjectFile);

					ZuSyncStatusCtrl syncCtrl = new ZuSyncStatusCtrl(projectCopier, false);

					ZuAlertView avCopyProject = new ZuAlertView(
						LC.gs("Copying Project"),   
						syncCtrl, 
						ZuAlertView.AlertButtons.Cancel);

					avCopyProject.CancelBtnClicked += (s, e1) => {
					};

					avCopyProject.Show();

					// SyncFinished is handled through Dispatcher.Invoke, which closes the progress
					// dialog and opens the new copy.
					projectCopier.SyncFinished += (sss, e2) => {
						this.Dispatcher.Invoke(() => {

							avCopyProject.Close();

							// open the new copy of the project
							OpenProject(fullPathToNewProjectFile);
						});
					};
					projectCopier.SyncAsync(WorkingDirection.WriteToNetwork);


				}

			};

			saveAsAV.Show();

		}

		


		/// <summary>
		/// Reuses projExprter and gives the export UI the result of CreateCopy(true) rather than
		/// theProject itself. Completion is reported through ProjExprter_ExportComplete.
		/// </summary>
		private void tempExport()
		{
			if (projExprter == null)
			{
				projExprter = new ZuiOSLib.ZuWinProjectExporter();
				projExprter.ExportComplete += ProjExprter_ExportComplete;
			}

			ZuExportFilm projExportUI = new ZuExportFilm(projExprter, ZuiOSLib.PrideNixProject.theProject.CreateCopy(true));
			ZuAlertView projExportAV = new ZuAlertView(LC.gs("_Export_Film"), projExportUI, ZuAlertView.AlertButtons.Cancel);
			projExportAV.Show();
		}

        /// <summary>
        /// Makes sure the shared exporter and its completion handler exist, then shows the advanced
        /// export control.
        /// </summary>
        private void AdvancedExport()
        {
            if (projExprter == null)
            {
                projExprter = new ZuiOSLib.ZuWinProjectExporter();
                projExprter.ExportComplete += ProjExprter_ExportComplete;
            }

            ucAdvancedExport projExportUI = new ucAdvancedExport();
            ZuAlertView projExportAV = new ZuAlertView("Export Film", projExportUI, ZuAlertView.AlertButtons.Cancel);
            projExportAV.Show();
        }

        /// <summary>
        /// Export completion is handled through Dispatcher.Invoke and shows the exported file name
        /// and project in a result dialog.
        /// </summary>
        private void ProjExprter_ExportComplete(object sender, ZuiOSLib.ExportEventArgs e)
		{
			this.Dispatcher.Invoke(() =>
			{
				ZuExportFinished exportComplete = new ZuExportFinished(e.ExportFileName, e.ExportProject);
				ZuAlertView exportFinishedAV = new ZuAlertView(LC.gs("_Film_Exported_Successfully"), exportComplete, ZuAlertView.AlertButtons.OK);
				exportFinishedAV.Show();
			});

		}

		private void ImportImages()
		{
			ImportMedia(ZuImportMedia.ImportImageVideoLocations.MyPictures);
		}

		/// <summary>
		/// Does nothing without an open project. The browser dialog is modeless; when it closes,
		/// any chosen files are added as clips with the chosen name and conversion flag, and a null
		/// Filenames adds nothing.
		/// </summary>
		private void ImportMedia(ZuImportMedia.ImportImageVideoLocations baseLoc, string autoSelectFile = null)
		{
			if (PrideNixProject.Exists == false)
				return;

			ZuImportMedia ucImportMedia = new ZuImportMedia(baseLoc, true, autoSelectFile);

			ZuAlertView avImportMedia = new ZuAlertView("", ucImportMedia, ZuAlertView.AlertButtons.None, ZuAlertView.DialogPosition.CenterScreen, false, true);
			avImportMedia.Show();

			avImportMedia.Closed += (sender, e) =>
			{
				if (ucImportMedia.Filenames != null)
					ZuiOSLib.PrideNixProject.theProject.UserAddMedaAsClip(ucImportMedia.Filenames, ucImportMedia.CustomClipName, ucImportMedia.ConvertImmediately);
			};
		}

		#region Main Menu
		/// <summary>
		/// Recursively turns the controller's menu tree into WPF items. Separators become
		/// Separator; other items get header, click action, icon, shortcut text and, when given,
		/// check and enable delegates. Items with SubItems recurse into themselves.
		/// </summary>
		void AddMenuItems(System.Collections.Generic.List<ZuiOSLib.ZuMenuItem> items, ItemsControl ic)
		{
			foreach (ZuiOSLib.ZuMenuItem zMi in items)
			{
				if (zMi.IsSeparator == false)
				{
					MenuItem mi = new MenuItem();
					mi.Header = zMi.DisplayText;
					mi.Click += (sender, e) =>
					{
						// A null OnClickAction makes the item do nothing when clicked.
						if (zMi.OnClickAction != null)
							zMi.OnClickAction();
					};
					if (zMi.Icon != null)
					{
						mi.Icon = new Image();
						((Image)mi.Icon).Source = zMi.Icon.Img;
					}

					ic.Items.Add(mi);

					String shortcutKeyDisplayString = null;

					// Shortcut text is looked up only for items that have an action and only once
					// settings and their key list exist; otherwise InputGestureText is set to
					// null.
					if (zMi.ShortcutKey != ZuiOSLib.ShortCutKeyActions.None && InterfaceSettings.TheInterfaceSettings != null && InterfaceSettings.TheInterfaceSettings.ShortCutKeys != null)
					{
						shortcutKeyDisplayString =
							InterfaceSettings.TheInterfaceSettings.ShortCutKeys.KeyForAction(zMi.ShortcutKey);
					}

					mi.InputGestureText = shortcutKeyDisplayString;

					if (zMi.IsChecked != null)
					{
						mi.IsCheckable = true;
						// The IsChecked and IsEnabled delegates are evaluated again each time the
						// item's visibility changes, such as when its submenu opens, so they
						// reflect the project state at that moment.
						mi.IsVisibleChanged += (sender, e) =>
						{
							mi.IsChecked = zMi.IsChecked();
						};
					}
					if (zMi.IsEnabled != null)
					{
						mi.IsVisibleChanged += (sender, e) =>
						{
							mi.IsEnabled = zMi.IsEnabled();
						};
					}

					if (zMi.SubItems != null)
					{
						AddMenuItems(zMi.SubItems, mi);
					}
				}
				else
				{
					ic.Items.Add(new Separator());
				}
			}
		}

		#endregion

		/// <summary>
		/// The welcome screen appears only when the close went through; a refused network close
		/// leaves the project on screen.
		/// </summary>
		private void titleBar_HomeClicked(object sender, EventArgs e)
		{
			if (CloseProject())
				ShowWelcomeScreen();
		}

		/// <summary>
		/// Prepares the window for theProject, which must already be set. It shows the editing
		/// area, starts the camera controller, asks for a camera if none could be set up, and
		/// refreshes timeline and film view. It then rebuilds the menu and updates derived clip
		/// sizes to the film view size.
		/// </summary>
		void InitForProject()
		{
			this.wholeScreenGrid.Visibility = Visibility.Visible;

			try
			{
				// Camera start-up errors are logged and do not stop the rest of the
				// initialisation.
				ZuCamController.Init(this.Dispatcher);

				if (!ZuCamController.CamControl.SetupForBestCamera())
				{
					ShowChooseCameraWindow();
				}

			}
			catch (Exception e)
			{
				ZuiOSLib.ErrorLog.LogError(e, "Start camera controller");
			}

			this.theTimeline.InvalidateVisual();

			ZuiOSLib.PrideNixProject.theProject.UpdateAnimationLength();
			// FullRefresh draws the video layers and titles as well as the live image and grid.
			RefreshDisplay(ZuiOSLib.RefreshFilmViewMode.FullRefresh);

			((MenuItem)(mainMenu.Items[0])).Items.Remove(RecentFileList);
			// The recent-file list is detached from the old menu first because a WPF element can
			// have only one logical parent. It is then re-inserted at Count-1 of the rebuilt first
			// menu.
			this.mainMenu.Items.Clear();
			AddMenuItems(this.mainMenuController.MenuItems, this.mainMenu);
			((MenuItem)(mainMenu.Items[0])).Items.Insert(((MenuItem)(mainMenu.Items[0])).Items.Count-1, RecentFileList);

			ZuiOSLib.PrideNixProject.theProject.UpdateDerivedVideoClipSizes((ZuGraphics.Size)ZuiOSLib.PrideNixProject.theProject.GetFilmViewWindowSize());

		}

		#region Windows Version of SetClassLong

		/// <summary>
		/// Picks the native call by pointer size. With 8-byte pointers the 64-bit entry point is
		/// called; otherwise the 32-bit one gets the value truncated to 32 bits and its result is
		/// widened back to IntPtr.
		/// </summary>
		public static IntPtr SetClassLong(IntPtr hWnd, int nIndex, IntPtr dwNewLong)
		{
			if (IntPtr.Size > 4)
			{
				return SetClassLongPtr64(hWnd, nIndex, dwNewLong);
			}
			else
				return new IntPtr(SetClassLongPtr32(hWnd, nIndex, unchecked((uint)dwNewLong.ToInt32())));
		}
		#endregion

		/// <summary>
		/// Runs for each project created or loaded. It sets the aspect ratio and installs the
		/// callbacks and handlers through which the project asks this window to refresh, play, show
		/// dialogs, beep or change the cursor.
		/// </summary>
		private void PrideNixProject_SetProjectDelegates(object sender, EventArgs e)
		{
			// The controller's ratio is the reciprocal of ProjectFrameRatio; for example, a ratio
			// of 1.6 gives 0.625. ProjectAspectRatioChanged below repeats this whenever the
			// project changes it.
			this.aspectRatioController.AspectRatio = 1.0 / ZuiOSLib.PrideNixProject.theProject.TheInterfaceSettings.ProjectFrameRatio;

			ZuiOSLib.PrideNixProject.theProject.OpenOpenProjectDialog = () => this.ShowOpenProjectDialog(this.homeScreen);

			ZuiOSLib.PrideNixProject.theProject.OpenNewProjectDialog = () => this.ShowNewProjectDialog(this.homeScreen);

			ZuiOSLib.PrideNixProject.theProject.RequestGUICloseProject = () => CloseProject();

			ZuiOSLib.PrideNixProject.theProject.RequestGUIHelp = () => ShowHelpOverLay();

			ZuiOSLib.PrideNixProject.theProject.SelectorPressOnFilmView = SelectorPressOnFilmView;

			ZuiOSLib.PrideNixProject.theProject.ProjectAspectRatioChanged += () => this.aspectRatioController.AspectRatio = 1.0 / ZuiOSLib.PrideNixProject.theProject.TheInterfaceSettings.ProjectFrameRatio;

			// InvokeAsync queues the action and returns at once, so the project does not wait for
			// the UI thread.
			ZuiOSLib.PrideNixProject.theProject.InvokeOnMainThread += theAction => this.Dispatcher.InvokeAsync(theAction);

			ZuiOSLib.PrideNixProject.theProject.RefreshPartialFilmView += mode => RefreshDisplay(mode);

			// PlayBackStarted: on the UI thread it marks the play button, pauses the camera and
			// starts the refresh timer that drives TimerLoopTick.
			ZuiOSLib.PrideNixProject.theProject.PlayBackStarted += () =>
			{
				this.Dispatcher.InvokeAsync((Action)(() =>
				{
					btnPlay.Selected = true;
					if (ZuCamController.CamControl != null)
						ZuCamController.CamControl.Pause();

					StartScreenRefreshingTimer();
				})); 
			};

			// Runs on the thread that changed the frame; UpdateTimeDisplay marshals itself. The
			// refresh timer runs while a live image is drawn or playback is on, and is stopped
			// otherwise.
			ZuiOSLib.PrideNixProject.theProject.CurrentFrameChanged += () =>
			{
				UpdateTimeDisplay();

				if (ZuiOSLib.PrideNixProject.theProject.DrawLiveImage || ZuiOSLib.PrideNixProject.theProject.IsPlaying)
				{
					StartScreenRefreshingTimer();

					if (ZuiOSLib.PrideNixProject.theProject.DrawLiveImage && ZuCamController.CamControl != null)
						ZuCamController.CamControl.StartLiveView();
				}
				else
				{
					StopScreenRefreshingTimer();
				}
			};

			ZuiOSLib.PrideNixProject.theProject.PlayBackStopped += () =>
			{
				this.Dispatcher.InvokeAsync((Action)(() =>
				{
					// The project can be closed before this queued action runs, hence the null
					// check.
					if (ZuiOSLib.PrideNixProject.theProject != null)
					{
						btnPlay.Selected = false;
						
                        // live view may not auto start but variable set to true if video is playing
                        // so need to check if live view is legal
                        if (ZuiOSLib.PrideNixProject.theProject.TheInterfaceSettings.LiveVideoEnabled == false) {
                            // With live video disabled the refresh timer stops; otherwise live
                            // view restarts only when the project wants the live image drawn.
                            StopScreenRefreshingTimer();

                        } else {
                            if (ZuiOSLib.PrideNixProject.theProject.DrawLiveImage) {
                                ZuCamController.CamControl.StartLiveView();
                            }

                        }

						ZuiOSLib.PrideNixProject.theProject.RefreshFilmView();
					}
				})); 
			};

			// Returns elapsed milliseconds of the shared stopwatch, creating it if needed.
			ZuiOSLib.PrideNixProject.theProject.GetMillisecondTimeStamp = () =>
			{
				if (swTimerChecker == null)
				{
					swTimerChecker = new Stopwatch();
				}
				return swTimerChecker.ElapsedMilliseconds;
			};

			// AnimationLengthChanged resizes the zoom slider and timeline on the UI thread, and
			// skips the work when the project has already been closed.
			ZuiOSLib.PrideNixProject.theProject.AnimationLengthChanged += () =>
			{
				this.Dispatcher.Invoke(() =>
				{
					if (ZuiOSLib.PrideNixProject.theProject == null)
						return;

					int filmViewWidth = (int)this.ActualWidth;

					Double sliderMaxValue = ZuiOSLib.PrideNixProject.theProject.GetTimelineSliderMaxValue(filmViewWidth);

					// The slider works in hundredths: a max value of 3.5 becomes 350, and
					// LinearGUITimelineScale 0.42 below becomes 42. sliderTimeline_ValueChanged
					// divides by 100 again.
					sliderMaxValue *= 100;

					this.sliderTimeline.Minimum = 0;

					this.sliderTimeline.Maximum = sliderMaxValue;

					this.sliderTimeline.Value = ZuiOSLib.PrideNixProject.theProject.LinearGUITimelineScale * 100;

					SizeF calculatedSize = ZuiOSLib.PrideNixProject.theProject.CalcTimelineSize((SizeF)this.theTimeline.RenderSize);

					this.theTimeline.UpdateSize(calculatedSize);
				}); 
			};

			ZuiOSLib.PrideNixProject.theProject.TimelineScrollChanged = () =>
			{

				double currentLinearScale = 100 * ZuiOSLib.PrideNixProject.theProject.LinearGUITimelineScale;

				// Only the integer parts are compared, which avoids re-setting the slider for tiny
				// scroll changes and feeding back through sliderTimeline_ValueChanged. For
				// example, a scale of 0.423 gives 42 and a slider at 42.7 also gives 42, so
				// nothing is set.
				if ((int)this.sliderTimeline.Value != (int)currentLinearScale)
				{
					this.sliderTimeline.Value = (int)currentLinearScale;
				}
			};


			ZuiOSLib.PrideNixProject.theProject.StopLiveView += () =>
			{
				StopScreenRefreshingTimer();
				if (ZuCamController.CamControl != null)
					ZuCamController.CamControl.Pause();
			};

			// Frame-capture requests go straight to the camera controller with the number of hold
			// frames, when a controller exists.
			ZuiOSLib.PrideNixProject.theProject.RequestFrameCaptured += (nframehold) =>
			{
				if (ZuCamController.CamControl != null)
                    ZuCamController.CamControl.CaptureNewImage(nframehold);
			};


			// Enables clip buttons from the selection. Speed and reverse need selected clips;
			// split and join ask the project; delete stays on with no selection only while there
			// is an active playback frame.
			ZuiOSLib.PrideNixProject.theProject.RefreshTimelineFunctionBtns += () =>
			{
                this.Dispatcher.InvokeAsync(new Action(() =>{

					if (ZuiOSLib.PrideNixProject.theProject.AreAnyTimelineObjectsSelected())
					{
						bool canDoClipOps = ZuiOSLib.PrideNixProject.theProject.AreAnyClipsSelected();
						btnChangeClipSpeed.IsEnabled = canDoClipOps;
						btnReverseClip.IsEnabled = canDoClipOps;
						btnSplitTimelineObject.IsEnabled = ZuiOSLib.PrideNixProject.theProject.EnableSplitTimelineObjectButton();
						btnDeleteTimelineObject.IsEnabled = true;
						btnJoinClip.IsEnabled = ZuiOSLib.PrideNixProject.theProject.CanSelectedClipsBeJoined();
					}
					else
					{
						btnChangeClipSpeed.IsEnabled = false;
						btnReverseClip.IsEnabled = false;
						btnSplitTimelineObject.IsEnabled = false;
						btnJoinClip.IsEnabled = false;
						// if a live video is the active object you still need to be able to delete it
						btnDeleteTimelineObject.IsEnabled = ZuiOSLib.PrideNixProject.theProject.ActivePlaybackFrame != null; 
					}
				}));
			};

			// Null cursors and Cursors.None are ignored, so the current cursor stays.
			ZuiOSLib.PrideNixProject.theProject.ChangeCursor = cursor =>
			{
				if (cursor != null && cursor.Cursor != null && cursor.Cursor != System.Windows.Input.Cursors.None)
				{
					this.Cursor = cursor.Cursor;
				}
			};

			// Each new recent-project entry is added to RecentFileList on the UI thread.
			ZuiOSLib.ZuLastOpenProjects.ProjectDetailsAdded += (ss, de) => 
			{
				this.Dispatcher.InvokeAsync(new Action(() => 
				{
					this.RecentFileList.InsertFile(de.Message);
				}));
			};


			ZuiOSLib.PrideNixProject.theProject.StartLiveView = () => 
			{
				this.Dispatcher.InvokeAsync(new Action(() => 
				{
					ZuCamController.CamControl.StartLiveView();
				}));
			};

			ZuiOSLib.PrideNixProject.theProject.OpenTitleWindowDialog += (ZuiOSLib.ZuTitle titleToEdit, int frmIndx, ZuiOSLib.ZuTitle.TitleInitMode mode) => 
			{
				OpenTitleDialogWindow(titleToEdit, frmIndx, mode);
			};

			ZuiOSLib.PrideNixProject.theProject.OpenChangeClipSpeedDialog += (double c) => 
			{
				OpenChangeClipSpeedDialog(c);
			};

			ZuiOSLib.PrideNixProject.theProject.OpenChangeClipTransformsDialog += () => 
			{
				OpenChangeClipTransfroms();
			};

			ZuiOSLib.PrideNixProject.theProject.OpenChangeClipTransparencyDialog += () => 
			{
				OpenChangeClipTransparency();
			};

			ZuiOSLib.PrideNixProject.theProject.OpenChangeVideoTrackTransDialog += (trackID) => 
			{
				OpenChangeVideoTrackTrans(trackID);
			};

			ZuiOSLib.PrideNixProject.theProject.OpenTimelapseDialog += () => 
			{
				OpenTimelapseDialog();
			};

			ZuiOSLib.PrideNixProject.theProject.OpenTrimClip += () => 
			{
				OpenTrimClip();
			};

			ZuiOSLib.PrideNixProject.theProject.OpenHoldFrameDialog += (location) => 
			{
				OpenHoldFrameDialog(location);
			};

			// FrameCaptured: beeps on each captured frame when the setting is on; the player is
			// built on the first beep.
			ZuiOSLib.PrideNixProject.theProject.FrameCaptured += (fr) => {
				if (ZuiOSLib.PrideNixProject.theProject.TheInterfaceSettings.BeepOnFrameTake)
				{
					if (this.beepPlayer == null)
					{
						// Declare a player to play
						SetupBeep();
					}
					this.beepPlayer.Play();
				}
			};
		}

		private void SetupBeep()
		{
			// Loads the sound from the application's resources at /resources/beep.wav.
			Uri resourceUri = new Uri("/resources/beep.wav", UriKind.Relative);
			StreamResourceInfo streamResourceInfo = Application.GetResourceStream(resourceUri);

			beepPlayer = new System.Media.SoundPlayer(streamResourceInfo.Stream);
		}

		private void OpenHoldFrameDialog(PointF location)
		{
			PrideNix.Controls.ZuHoldFrame holdFrmCtrl = new Controls.ZuHoldFrame();
			ZuAlertView avHoldFrame = new ZuAlertView(LC.gs("_Hold_Frame"), holdFrmCtrl, ZuAlertView.AlertButtons.OKandCancel);

			avHoldFrame.OKBtnClicked += (o, e) =>
			{
                // Holds frames at the location the dialog was opened for, using the number entered
                // in ndHoldFrames.
                ZuiOSLib.PrideNixProject.theProject.UserHoldFrame(location, holdFrmCtrl.ndHoldFrames.Value.Value);
			};

			avHoldFrame.Show();
		}

		private void OpenTimelapseDialog()
		{
            ZuTimelapse ucTimelapse = new ZuTimelapse();
			ZuAlertView avTimelapse = new ZuAlertView(LC.gs("Timelapse"), ucTimelapse, ZuAlertView.AlertButtons.OK);
			avTimelapse.Show();
		}

		private void OpenChangeClipSpeedDialog(double clipSpeedAdjust)
		{
            ZuChangeClipSpeed ucCommon = new ZuChangeClipSpeed(clipSpeedAdjust);
			ZuAlertView avChgClpSpd = new ZuAlertView(LC.gs("_Change_Clip_Speed"), ucCommon, ZuAlertView.AlertButtons.OK);
			avChgClpSpd.Show();
		}

		private void OpenChangeClipTransfroms()
		{
			// Opens only one transforms dialog at a time, at the top right; its Closed handler
			// allows the next.
			if (ucChangeClipTrans == null)
			{
                ucChangeClipTrans = new ucClipTransforms();
				ZuAlertView av = new ZuAlertView(LC.gs("Change Clip Transforms"), ucChangeClipTrans, ZuAlertView.AlertButtons.OK, ZuAlertView.DialogPosition.TopRight);
				av.Closed += (sender, e) =>
				{
					ucChangeClipTrans = null;
					av = null;
				};

				av.Show();
			}
		}


		/// <summary>
		/// Builds the trim control from the active clip's source file and its current trims. It
		/// returns without a dialog when there is no source file, and on OK applies the control's
		/// Lower and Upper bounds to the clip.
		/// </summary>
		private void OpenTrimClip()
		{
			System.Guid refClip = Guid.Empty;

			if (this.ucTrimClip == null)
			{
				// The clip ID is taken when the control is built, so OK trims that clip even if
				// the selection changes while the dialog is open.
				refClip = ZuiOSLib.PrideNixProject.theProject.GetActiveVideoClipID();
				this.ucTrimClip = new ZuVideoImportCtrl();

				String sVideoFile = ZuiOSLib.PrideNixProject.theProject.GetActiveClipVideoSourceFile();
				if (sVideoFile == null)
				{
					this.ucTrimClip = null;
					return;
				}

                Nullable<double> origTrimStart = null;
                Nullable<double> origTrimEnd = null;
				// Null trims mean the clip has no start or end trim set; they are passed on to
				// Setup as they are.
				ZuiOSLib.PrideNixProject.theProject.GetActiveClipTrims(out origTrimStart, out origTrimEnd);

				this.ucTrimClip.Setup(sVideoFile, origTrimStart, origTrimEnd);

				this.ucTrimClip.Width = 500;
				this.ucTrimClip.Height = 400;
			}

			ZuAlertView av = new ZuAlertView(LC.gs("Trim Clip"), this.ucTrimClip, ZuAlertView.AlertButtons.OKandCancel, ZuAlertView.DialogPosition.TopRight);
			av.Closed += (sender, e) =>
			{
				ucTrimClip = null;
				av = null;
			};

			av.OKBtnClicked += (sender, e) =>
			{
				ZuiOSLib.PrideNixProject.theProject.UpdateClipVideoTrims(refClip, this.ucTrimClip.Lower, this.ucTrimClip.Upper);
			};

			av.Show();
		}

		private void OpenChangeClipTransparency()
		{
            ZuChangeClipTransparency ucChgClpTrans = new ZuChangeClipTransparency();
			ZuAlertView avTrans = new ZuAlertView(LC.gs("Change Clip Transparency"), ucChgClpTrans, ZuAlertView.AlertButtons.OK);
			avTrans.Show();
		}

		private void OpenChangeVideoTrackTrans(System.Guid trackID)
		{
			this.ucChangeTrackTrans = new ZuSetTransparancy(trackID);
			ZuAlertView avChgTrackTrans = new ZuAlertView("Change Track Transparency", this.ucChangeTrackTrans, ZuAlertView.AlertButtons.OK);
			avChgTrackTrans.Show();
		}

		private void OpenRecordLiveVideoDialog()
		{
			ZuRecordLiveVideo ucRecordLiveVid = new ZuRecordLiveVideo();
			ZuAlertView avLiveVideo = new ZuAlertView(LC.gs("_Record_Live_Video"), ucRecordLiveVid, ZuAlertView.AlertButtons.OK, ZuAlertView.DialogPosition.TopLeft);
			ucRecordLiveVid.VideoImported += (s, filename) => {
				this.ImportMedia(ZuImportMedia.ImportImageVideoLocations.PrideNixImportedVideos, filename);
			};

			avLiveVideo.Show();
		}

		void OpenTitleDialogWindow(ZuiOSLib.ZuTitle titleToEdit, int frmIndx, ZuiOSLib.ZuTitle.TitleInitMode mode)
		{
			// Camera and refresh timer are stopped before the editor opens; only one editor window
			// exists at a time.
			ZuCamController.CamControl.Pause();
			StopScreenRefreshingTimer();
			if (tWin == null)
			{
                tWin = new ZuTitleEditorWindow();
				tWin.Show();
				tWin.Closed += TWin_Closed;
                tWin.InitTitle(titleToEdit, frmIndx, mode);
			}
		}

		private void TWin_Closed(object sender, EventArgs e)
		{
			// Unsubscribed so the closed window holds no handler, then cleared so the next request
			// opens a new editor.
			tWin.Closed -= TWin_Closed;
			tWin = null;
		}

		/// <summary>
		/// This is when the testImage is updated from CamDevice
		/// </summary>
		private void Instance_ImageUpdated(object sender, EventArgs e)
		{
			// The counter check always passes after incrementing from 0, so every camera image
			// triggers one LiveView refresh.
			this.lcnt = lcnt + 1;
			if (this.lcnt > -1)
			{
				RefreshDisplay(RefreshFilmViewMode.LiveView);
				this.lcnt = 0;
			}
		}

		/// <summary>
		/// Runs on the UI thread and does nothing without a project. Zoom updates only the
		/// selection image. LiveView also updates the live image, grid and OS image. FullRefresh
		/// additionally draws the video layers and the title images.
		/// </summary>
		private void RefreshDisplay(RefreshFilmViewMode mode)
		{
			if (PrideNixProject.theProject == null)
				return;

			this.Dispatcher.Invoke(() =>
			{
				this.filmView.UpdateSelectionImage();

				if (mode == RefreshFilmViewMode.Zoom)
					return;


				// LiveView skips the video layers and titles, which only change with the frame,
				// not with each camera image.
				bool liveViewModeOnly = mode == RefreshFilmViewMode.LiveView;

				if (ZuiOSLib.PrideNixProject.theProject.DrawLiveImage)
				{
					this.filmView.SetLiveImage();
				}
				else
				{

					this.filmView.HideLiveImage();
				}


				if (liveViewModeOnly == false)
				{
					AnimationFrameCollection animFrames = ZuiOSLib.PrideNixProject.theProject.CurrentPlaybackFrames;

					// Video layers are hidden when there are no playback frames, so an empty
					// timeline shows nothing under the live image.
					if (mode != RefreshFilmViewMode.Zoom && animFrames != null && animFrames.Length > 0)
					{
						this.filmView.SetVideoTrackImages(animFrames);
					}
					else
					{
						this.filmView.HideVideoLayers();
					}
				}

				this.filmView.UpdateGridImage();

				// When DisplayOSImage is on, the last frame of the capture track is drawn as the
				// OS image.
				if (ZuiOSLib.PrideNixProject.theProject.DisplayOSImage == true)
				{
					AnimationFrame fOSImg = ZuiOSLib.PrideNixProject.theProject.LastFrameOfCaptureTrack;

					this.filmView.SetOSImage(fOSImg);
				}
				else
				{
					this.filmView.HideOSImage();
				}

				if (liveViewModeOnly == false)
				{
					// Titles are rendered at the film view's current size.
					RectangleF filterFrame = new RectangleF(0, 0, this.filmView.RenderSize.Width, this.filmView.RenderSize.Height);

					bool isInLowResMode = ZuiOSLib.PrideNixProject.theProject.ShouldDisplayLowResImages;
					{
						ZuiOSLib.ZuTitleCollection titleCollection = ZuiOSLib.PrideNixProject.theProject.GetCurrentTitles();
						this.filmView.SetTitleImages(titleCollection, filterFrame.Size);
					}
				}
			});
		}

		private void UpdateTimeDisplay()
		{
			// Invoke lets this be called from CurrentFrameChanged on any thread.
			this.Dispatcher.Invoke(() =>
			{
					this.lblCurrentTime.Content = ZuiOSLib.PrideNixProject.theProject.CurrentAnimationTime();
					this.lblCurrentFrame.Content = ZuiOSLib.PrideNixProject.theProject.CurrentFrameIndex;
			});
		}

		/// <summary>
		/// Ctrl+wheel moves the timeline slider by a tenth of its maximum: down raises the value,
		/// up lowers it, clamped to 0 and Maximum. For example, with Maximum 350 the step is 35, so
		/// 330 scrolled down becomes 350.
		/// </summary>
		protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
		{
			if (Keyboard.Modifiers == ModifierKeys.Control)
			{
				if (e.Delta < 0)
				{
					double tenpercent = (this.sliderTimeline.Maximum / 10);

					// go down in zoom
					if (this.sliderTimeline.Value <= (this.sliderTimeline.Maximum - tenpercent))
					{

						this.sliderTimeline.Value = this.sliderTimeline.Value + tenpercent;
					}
					else
					{
						this.sliderTimeline.Value = this.sliderTimeline.Maximum;
					}
				}
				else if (e.Delta > 0)
				{
					double tenpercent = (this.sliderTimeline.Maximum / 10f);

					if (this.sliderTimeline.Value >= tenpercent)
					{
						this.sliderTimeline.Value = this.sliderTimeline.Value - tenpercent;
					}
					else
					{
						this.sliderTimeline.Value = 0;
					}
				}
			}

			base.OnPreviewMouseWheel(e);
		}

		protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
		{
			// A click anywhere closes open button pop-ups and ends title editing before the click
			// reaches its target.
			LorriBex.ZuButton.ClosePopUps();
			this.titleBar.StopEditingTitle();

			base.OnPreviewMouseDown(e);
		}

		/// <summary>
		/// Stops the memory timer and tries to close the project. If the close is refused, the
		/// window stays open and the timer restarts. Otherwise it may offer to install a downloaded
		/// update on exit (standalone copies with no install already waiting) and saves interface
		/// settings.
		/// </summary>
		private void Window_Closing(object sender, CancelEventArgs e)
		{
			if (this.badbadMemoryTimer != null)
			{
				this.badbadMemoryTimer.Stop();
			}

			if (CloseProject())
			{
				if (!ZuRegistration.NetworkedVersion && !ZuUpdateChecker.ProcessRunningWaitingToApplyUpdate)
				{
					String currentDownloaded = ZuUpdateChecker.CheckForDownloadedUpdates() ;
					if (currentDownloaded != null)
					{
						// With auto-install set, the downloaded update installs without asking;
						// otherwise the user is asked first.
						if (ZuUpdateChecker.AutoInstallOnShutdown)
						{
                            ZuUpdateChecker.kickOffInstall(currentDownloaded, false);
						}
						else
						{
							if (MessageBox.Show(ZuiOSLib.LC.gs("_Would_you_like_the_latest_PrideNix_update_to_install_automatically_after_PrideNix_closes?"),
																ZuiOSLib.LC.gs("_Install_update_on_shutdown?"),
																MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
							{
								ZuUpdateChecker.kickOffInstall(currentDownloaded, false);
							}
						}
					}
				}

				// Saved only when the project closed, after any update choice.
				ZuiOSLib.InterfaceSettings.TheInterfaceSettings.Save();
			}
			else
			{
				e.Cancel = true;
				if (this.badbadMemoryTimer != null)
					this.badbadMemoryTimer.Start();
			}
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
		}



		/// <summary>
		/// The slider value is divided by 100 back into a scale; 42 gives 0.42. The timeline size
		/// and current scroll are passed with it, and the timeline is redrawn.
		/// </summary>
		private void sliderTimeline_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			// set linearTimelineScale
			ZuiOSLib.PrideNixProject.theProject.SetScaleFromTimeLineSliderValue((float)(this.sliderTimeline.Value / 100), new SizeF(this.theTimeline.ActualWidth, this.theTimeline.ActualHeight), this.theTimeline.GetTimelineScroll());
			this.theTimeline.InvalidateVisual();
		}

		private void Window_KeyUp(object sender, KeyEventArgs e)
		{
		}


		private void btnSplitTimelineObject_Click(object sender, RoutedEventArgs e)
		{
			ZuiOSLib.PrideNixProject.theProject.UserSplitTimelineObject();
		}

		private void btnDeleteTimelineObject_Click(object sender, RoutedEventArgs e)
		{
			ZuiOSLib.PrideNixProject.theProject.UserDeleteSelectedTimelineObject();
		}
			
		private void btnJoinClip_Click(object sender, RoutedEventArgs e)
		{
			// The camera is closed before the clips are joined.
			ZuCamController.CamControl.CloseCamera();
			ZuiOSLib.PrideNixProject.theProject.UserJoinSelectedClips();

		}

		private void btnReverseClip_Click(object sender, RoutedEventArgs e)
		{
			ZuiOSLib.PrideNixProject.theProject.UserReverseSelectedClips();
		}

		private void btnChangeClipSpeed_Click(object sender, RoutedEventArgs e)
		{
			ZuiOSLib.PrideNixProject.theProject.UserOpenChangeClipSpeedDialog();
		}

		private void theTimeline_MouseLeave(object sender, MouseEventArgs e)
		{
			this.Cursor = Cursors.Arrow;
		}

		private void btnJumpToStart_Click(object sender, RoutedEventArgs e)
		{
			if (PrideNixProject.Exists == false)
				return;

			ZuiOSLib.PrideNixProject.theProject.UserStopAtFirstFrame();
		}

		private void btnStepBackwards_Click(object sender, RoutedEventArgs e)
		{
			if (PrideNixProject.Exists == false)
				return;

			ZuiOSLib.PrideNixProject.theProject.UserStepBackwards();
		}

		private void btnStepForward_Click(object sender, RoutedEventArgs e)
		{
			if (PrideNixProject.Exists == false)
				return;

			ZuiOSLib.PrideNixProject.theProject.UserStepForward();
		}

		private void btnJumpToEnd_Click(object sender, RoutedEventArgs e)
		{
			if (PrideNixProject.Exists == false)
				return;

			ZuiOSLib.PrideNixProject.theProject.UserStopAtLastFrame();
		}

		private void btnPlay_Click(object sender, RoutedEventArgs e)
		{
			if (PrideNixProject.Exists == false)
				return;

			ZuiOSLib.PrideNixProject.theProject.UserTogglePlay(ZuiOSLib.PrideNixProject.PlayButton.Play);
		}

		private void btnFade_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if (e.LeftButton == MouseButtonState.Pressed)
			{
				// The drag carries a new FadeDrag object as copy data for a drop target to handle.
				DragDrop.DoDragDrop(this.btnFade, new ZuiOSLib.FadeDrag(), DragDropEffects.Copy);
			}
		}

		private void btnFade_GiveFeedback(object sender, GiveFeedbackEventArgs e)
		{
			// Default drag cursors are replaced by an image of the fade button for the whole drag.
			e.UseDefaultCursors = false;
			Mouse.SetCursor(ZuiOSLib.ZuCursor.CreateCursor(this.btnFade, "btnFade"));
			e.Handled = true;
		}

		/// <summary>
		/// Builds the 20 ms timer once. Each tick queues TimerLoopTick unless the previous one is
		/// still pending; a busy tick adds 2 ms, and a free tick above 30 ms removes 10. Every
		/// start resets the interval to 20.
		/// </summary>
		private void StartScreenRefreshingTimer()
		{
			if (this.displayTimer == null)
			{
				this.displayTimer = new System.Timers.Timer();
				displayTimer.Interval = 20;
				displayTimer.Elapsed += (o, e) => {

					// Ticks do nothing without a project or while its playback mode is Free.
					if (ZuiOSLib.PrideNixProject.Exists && ZuiOSLib.PrideNixProject.theProject.CurrentPlayBackMode != ZuiOSLib.PrideNixProject.PlayBackMode.Free)
					{
						// For example, four busy ticks raise the interval to 28; the next free
						// tick leaves it there because it is not above 30. A free tick at 36 drops
						// it to 26.
						if (ready == false) {
							displayTimer.Interval += 2;
							return;
						} 
						else  
						{
							 if (displayTimer.Interval > 30)
							{
								displayTimer.Interval -= 10;
							}
						}
						// Set before queuing and cleared once the tick has run, so at most one
						// TimerLoopTick waits on the dispatcher at a time.
						ready = false;
						this.Dispatcher.InvokeAsync(new Action(() => 
						{
							if (ZuiOSLib.PrideNixProject.theProject != null)
							{
								ZuiOSLib.PrideNixProject.theProject.TimerLoopTick();
							}
							ready = true;
						}));
					}
				};
						
				if (this.swTimerChecker == null)
				{
					this.swTimerChecker = new Stopwatch();
					this.swTimerChecker.Start();
				}
			}

			displayTimer.Enabled = true;
			displayTimer.Interval = 20;
		}

		private void StopScreenRefreshingTimer()
		{
			this.Dispatcher.Invoke(() => 
			{
				if (displayTimer!=null)
					displayTimer.Enabled = false;
				// ready is reset so that the next StartScreenRefreshingTimer is not held back by a
				// tick that was still pending when stopped.
				ready = true;
				if (ZuCamController.CamControl != null)
					ZuCamController.CamControl.Pause();
			}); 
		}

		/// <summary>
		/// Same enabling rules as the RefreshTimelineFunctionBtns handler, but it waits on the UI
		/// thread with Invoke instead of queuing.
		/// </summary>
		void theProject_RefreshTimelineFunctionBtns()
		{
            this.Dispatcher.Invoke(new Action(() =>{

				if (ZuiOSLib.PrideNixProject.theProject.AreAnyTimelineObjectsSelected())
				{
					bool canDoClipOps = ZuiOSLib.PrideNixProject.theProject.AreAnyClipsSelected();
					btnChangeClipSpeed.IsEnabled = canDoClipOps;
					btnReverseClip.IsEnabled = canDoClipOps;
					btnSplitTimelineObject.IsEnabled = ZuiOSLib.PrideNixProject.theProject.EnableSplitTimelineObjectButton();
					btnDeleteTimelineObject.IsEnabled = true;
					btnJoinClip.IsEnabled = ZuiOSLib.PrideNixProject.theProject.CanSelectedClipsBeJoined();
				}
				else
				{
					btnChangeClipSpeed.IsEnabled = false;
					btnReverseClip.IsEnabled = false;
					btnSplitTimelineObject.IsEnabled = false;
					btnJoinClip.IsEnabled = false;
					// if a live video is the active object you still need to be able to delete it
					btnDeleteTimelineObject.IsEnabled = ZuiOSLib.PrideNixProject.theProject.ActivePlaybackFrame != null; 
				}
			}));
		}

		/// <summary>
		/// Checks licences, closes the splash screen, checks for updates on standalone copies, then
		/// shows the registration screen, a licence-expiry notice or the welcome screen. Last it
		/// sets up tooltips and, outside en-GB, a localized fade button image.
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			String networkLicenceFeedback = null;
			
			// The registration state is read once here, so every later check in this method uses
			// the state from load time.
			bool initialRegisteredState = ZuRegistration.Registered;

			// add checks for too many collaborative video users
			if (ZuRegistration.NetworkedVersion)
			{
				if (initialRegisteredState == false)
				{
					MessageBox.Show(networkLicenceFeedback, ZuiOSLib.LC.gs("_Registration_Failed"), MessageBoxButton.OK, MessageBoxImage.Stop);
				}
				else
				{
					if (ZuRegistration.LimitedSessionNetworkLicence)
					{
						// For session-limited network licences this session is recorded only if a
						// free slot exists; otherwise the user is told the allowed count and the
						// window closes.
						bool add = ZuRegistration.CheckForFreeActiveSessions();

						if (add == true)
						{
							ZuRegistration.StartRecordingActiveSession();
						}
						else
						{
							int nSessions = ZuRegistration.NumberOfConcurrentSessionsAllowed;

							MessageBox.Show(string.Format(ZuiOSLib.LC.gs("_Sorry_there_are_too_many_concurrent_session_of_PrideNix_on_this_network.\r\nYou_are_only_licenced_for_{0}_concurrent_sessions."), nSessions),
							                               ZuiOSLib.LC.gs("_Too_many_concurrent_sessions"),
							                               MessageBoxButton.OK, MessageBoxImage.Stop);

							this.Close();
							return;
						}
					}
				}
			}

			// Keep splash screen open for a few seconds (min time of 200 ms)
			Thread.Sleep(200);

			// Close splash screen
			ZuSplashScreen.CloseSplashScreen(this.Dispatcher);

			if (ZuRegistration.NetworkedVersion == false)
			{
				// check for updates
				CheckForUpdates(false);
			}


			// Check Registered
			if(!initialRegisteredState || 
				(!ZuRegistration.NetworkedVersion && ZuRegistration.ExpiryDate!=null && (ZuRegistration.ExpiryDate.Value - DateTime.Now).TotalDays < 8))
			{
				// Shown when the copy is unregistered, or for standalone copies whose expiry is
				// under 8 days away. For example, 7.5 days left shows this screen and 8.2 days
				// does not.
				ShowRegistrationScreen();
			}
			else
			{
				// check if registration expiry date 28 or less days away
				if (ZuRegistration.NetworkedVersion)
				{
					if (ZuRegistration.NetworkExpireDate.HasValue)
					{
						// For network licences expiring in under 29 days (for example 28.9) the
						// expiry notice replaces the welcome screen.
						if ((ZuRegistration.NetworkExpireDate.Value - DateTime.Now).TotalDays < 29)
						{
							ShowNetworkLicenceExpiringScreen();
						}
						else
						{
							ShowWelcomeScreen();
						}
					}
					else
					{
						ShowWelcomeScreen();
					}
				}
				else
				{
					ShowWelcomeScreen();
				}
			}

			ZuHelpOverlay.SetupToolTips((Grid)this.Content);

			// Outside en-GB the fade button shows a localized image at 52×40.
			if (System.Globalization.CultureInfo.CurrentCulture.Name != "en-GB")
			{
				btnFade.Child = new Image
				{
					Source = LocalizeTools.GetImage<BitmapImage>("fade.png"),
					Height = 40,
					Width = 52
				};
			}
		}

		private void CheckForUpdates(bool userPrompted)
		{
			// An existing update window is restored rather than starting a second check.
			if (updateWin != null)
			{
				updateWin.WindowState = System.Windows.WindowState.Normal;
			}
			else
			{
				// Results arrive through UpChk_UpdateCheckComplete or UpChk_UpdateCheckFailed;
				// failures are reported only when the check was started by the user.
				ZuUpdateChecker upChk = new ZuUpdateChecker(userPrompted);
				upChk.UpdateCheckComplete += UpChk_UpdateCheckComplete;
				upChk.UpdateCheckError += UpChk_UpdateCheckError;
				upChk.UpdateCheckFailed += UpChk_UpdateCheckFailed;
				upChk.CheckForUpdatesAsync("2.0", "OSX");
			}
		}

		private void UpChk_UpdateCheckFailed(object sender, UpdateCheckCompleteEventArgs e)
		{
			if (e.UserPrompted)
			{
				MessageBox.Show(LC.gs("_Update_check_failed.") + Environment.NewLine + e.Error, "Update Check Failed");
			}
		}

		private void UpChk_UpdateCheckError(object sender, RunWorkerCompletedEventArgs e)
		{
		}

		/// <summary>
		/// Returns if an update window already exists or nothing newer is offered. Otherwise it
		/// prefers an already downloaded installer when CompareVersions rates it below 1 against
		/// the offered version, and else opens a window for the offered update. Closing the main
		/// window is left to that update window's ShutDownRequired.
		/// </summary>
		private void UpChk_UpdateCheckComplete(object sender, UpdateCheckCompleteEventArgs e)
		{
			if (this.updateWin != null)
				return;


			// "Nothing newer" is reported only to a user who asked; automatic checks stay silent.
			if (!ZuiOSLib.ZuRegistration.IsNewerVersionThanCurrent(e.UpdateInfo.Version))
			{
				if (e.UserPrompted)
				{
					MessageBox.Show(LC.gs("_No_automatic_updates_available.__Please_check_later"), LC.gs("_No_Automatic_Updates_Available"), MessageBoxButton.OK, MessageBoxImage.Information);
				}
				return;
			}

			// Check for Updates available
			String downloadedUpdate = ZuUpdateChecker.CheckForDownloadedUpdates();
			if (downloadedUpdate != null)
			{
				String version = ZuUpdateChecker.GetZu3DMSIVersion(downloadedUpdate);
				// A downloaded installer is used only when CompareVersions of its version against
				// the offered one is less than 1.
				if (ZuRegistration.CompareVersions(version, e.UpdateInfo.Version) < 1)
				{
					updateWin = new ZuUpdaterWindow(downloadedUpdate, version);
				}
			}

			// if nothing is installed or there is a newer update available than open install screen
			if (this.updateWin == null && ZuRegistration.IsNewerVersionThanCurrent(e.UpdateInfo.Version))
			{
				// Only this window, for the offered update, gets the main window as owner.
				updateWin = new ZuUpdaterWindow(e);
				updateWin.Owner = this;
			}			

			if (updateWin != null) {
				// The update window can close the main window, which runs Window_Closing and its
				// project close.
				updateWin.ShutDownRequired += (s, e2) =>
				{
					this.Close();
				};

				updateWin.Show();
				updateWin.Closed += (s3, e3) =>
				{
					updateWin = null;
				};
			}
		}
			

		/// <summary>
		/// With days left, shows an expiring notice and then the welcome screen, or closes the app
		/// if registration was lost meanwhile. With no days left, it shows an expired notice
		/// modally and closes the app.
		/// </summary>
		private void ShowNetworkLicenceExpiringScreen()
		{
			if (ZuRegistration.LicenceDaysLeft() > 0)
			{
				string LiType = LC.gs("Licence Expiring Soon");
				ZuNetworkLicenceExpire ucNetworkLicExpire = new ZuNetworkLicenceExpire();
				ZuAlertView avNetworkLicenceExpire = new ZuAlertView(LiType, ucNetworkLicExpire, ZuAlertView.AlertButtons.OK);
				avNetworkLicenceExpire.Closed += (sender, e) =>
				{
					if (ZuiOSLib.ZuRegistration.Registered)
					{
						this.ShowWelcomeScreen();
					}
					else
					{
						this.Close();
					}
				};
				avNetworkLicenceExpire.Show();
			}
			else
			{
				string LiType = LC.gs("Licence has expired");
				ZuLicenceExpired ucLicenceExpired = new ZuLicenceExpired();
				ZuAlertView avLicenceExpired = new ZuAlertView(LiType, ucLicenceExpired, ZuAlertView.AlertButtons.OK);

				avLicenceExpired.Closed += (sender, e) =>
				{
					this.Close();
				};

				avLicenceExpired.ShowDialog();
			}
		}

		/// <summary>
		/// Modal registration screen, titled by current state. Quit closes the app; continuing the
		/// trial or registering closes the screen and shows the welcome screen only when no project
		/// is open.
		/// </summary>
		void ShowRegistrationScreen()
		{
			ZuRegScreen ucReg = new ZuRegScreen();
			string title = LC.gs("_Unregistered_Version"); ;
			if (ZuRegistration.Registered == true)
			{
				title = LC.gs("_Enter_Upgrade_Code");
			}

			ZuAlertView avRegistration = new ZuAlertView(title, ucReg, ZuAlertView.AlertButtons.None);

			ucReg.CancelAndQuit += (s, ee) =>
			{
				avRegistration.Close();
				Close();
			};

			ucReg.ContinueTrial += (s1, e1) =>
			{
				avRegistration.Close();
				if (!ZuiOSLib.PrideNixProject.Exists)
				{
					ShowWelcomeScreen();
				}
			};

			ucReg.RegistrationSuccessful += (s2, e2) =>
			{
				avRegistration.Close();
				if (!ZuiOSLib.PrideNixProject.Exists)
				{
					ShowWelcomeScreen();
				}
			};

			avRegistration.MoveWithParent = true;
			avRegistration.ShowDialog();
		}

		/// <summary>
		/// Opens a pending startup project instead, if that file exists. Otherwise it builds the
		/// home screen once (reused and re-enabled later), creates its host if there is none, and
		/// shows it centred over the main window.
		/// </summary>
		void ShowWelcomeScreen()
		{
			if (!string.IsNullOrWhiteSpace(this.tmpProjectToAutoOpenPath))
			{
				if (File.Exists(this.tmpProjectToAutoOpenPath))
				{
					string tmpPath = this.tmpProjectToAutoOpenPath;
					// Cleared before opening, so any later call falls through to the home screen.
					this.tmpProjectToAutoOpenPath = null;
					OpenProject(tmpPath);
					return;
				}
			}

			if (homeScreen == null)
			{
				homeScreen = new ZuHomeScreen(RecentFileList.RecentFiles);
				homeScreen.OnNewProject += (o, ee) => ShowNewProjectDialog(homeScreen);
				homeScreen.OnOpenProject += (oo, eee) => ShowOpenProjectDialog(homeScreen);
				homeScreen.OpenRecentProject += (filename) =>
				{
					if (this.avHomeScreen != null)
					{
						this.avHomeScreen.Close();
					}
					this.avHomeScreen = null;
					OpenProject(filename);
				};

				homeScreen.OnExit += (ooo, eeee) => Close();
			}
			else
			{
				homeScreen.IsEnabled = true;
			}

			if (avHomeScreen == null)
			{
				avHomeScreen = new ZuAlertView(LocalizeTools.GetString("_Welcome_to_PrideNix"), homeScreen, ZuAlertView.AlertButtons.None);
			}

			this.avHomeScreen.MoveWithParent = true;
			this.avHomeScreen.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
			this.avHomeScreen.Show();
		}

		/// <summary>
		/// Disables the home screen while the open dialog is up and owns the dialog by the home
		/// screen when that is loaded. A chosen file that does not exist is ignored and the dialog
		/// stays open; Cancel closes it and re-enables the home screen.
		/// </summary>
		void ShowOpenProjectDialog(ZuHomeScreen refHomeScreen)
		{
			if (refHomeScreen != null)
			{
				refHomeScreen.IsEnabled = false;
			}

			Window owner = null;
			if (this.avHomeScreen != null && this.avHomeScreen.IsLoaded)
			{
				owner = this.avHomeScreen;
			}
			else
			{
				owner = this;
			}

			ZuOpenProjectCrtl ucOpenProject = new ZuOpenProjectCrtl();
			ZuAlertView avOpenProject = new ZuAlertView(LocalizeTools.GetString("_Open_Project"), ucOpenProject, ZuAlertView.AlertButtons.None, ZuAlertView.DialogPosition.CenterScreen, owner);

			ucOpenProject.OpenProjectClicked += projectFilename =>
			{
				if (File.Exists(projectFilename))
				{
					if(this.avHomeScreen != null)
					{
						this.avHomeScreen.Close();
					}
					this.avHomeScreen = null;

					avOpenProject.Close();
					OpenProject(projectFilename);
				}
			};
			ucOpenProject.CancelClicked += (o3, e3) =>
			{
				avOpenProject.Close();
				if (refHomeScreen != null)
				{
					refHomeScreen.IsEnabled = true;
				}
			};
			avOpenProject.Show();
		}
		/// <summary>
		/// Asks for name and location. OK with a blank name shows a message and keeps the dialog
		/// open. Otherwise, once the current project has closed, it creates the project, closes the
		/// home screen and runs InitForProject.
		/// </summary>
		void ShowNewProjectDialog(ZuHomeScreen refHomeScreen){
			ZuNewProject newProject = new ZuNewProject();
			Window owner = null;
			if (this.avHomeScreen != null && this.avHomeScreen.IsLoaded)
			{
				owner = this.avHomeScreen;
			}
			else
			{
				owner = this;
			}

			ZuAlertView avNewProject = new ZuAlertView(LocalizeTools.GetString("_Create_new_project"), newProject, ZuAlertView.AlertButtons.OKandCancel, ZuAlertView.DialogPosition.CenterScreen, owner)
			{ WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner };

			if (refHomeScreen != null)
			{
				refHomeScreen.IsEnabled = false;
			}

			avNewProject.OKBtnClicked += (o1, eCancel) =>
			{
				string projectname = newProject.ProjectName;

				if (String.IsNullOrWhiteSpace(projectname))
				{
					MessageBox.Show(this, LocalizeTools.GetString("_Invalid_project_name"), LocalizeTools.GetString("_Please_enter_a_name_for_your_project"));

					// Setting Cancel keeps the dialog open so the name can be corrected.
					eCancel.Cancel = true;
					return;
				}

				// The open project is closed first, as closing it does; a refused close keeps it.
				if (!CloseProject())
					return;
				// NewProject sets up theProject, which InitForProject reads right after.
				ZuiOSLib.PrideNixProject.NewProject(projectname, newProject.SaveLocation, ZuiOSLib.InterfaceSettings.TheInterfaceSettings, ZuColor.Black);

				if (this.avHomeScreen != null && avHomeScreen.IsLoaded)
				{
					this.avHomeScreen.Close();
					this.avHomeScreen = null;
				}

				this.Focus();
				InitForProject();
			};

			avNewProject.CancelBtnClicked += (o2, eCancel1) =>
			{
				if (refHomeScreen != null)
				{
					refHomeScreen.IsEnabled = true;
				}
			};
			avNewProject.Show();
		}

		void ShowHelpOverLay()
		{
				ZuHelpOverlay.InitHelp();
				// Help is reinitialised and a new overlay is built each time, placed from the
				// current positions of the film view area and the help button.
				helpOverlay =  new ZuHelpOverlay(this, Helpers.GetAbsolutePlacement(aspectRatioController), Helpers.GetAbsolutePlacement(btnHelp));
				helpOverlay.DisplayHelpOverlay();
		}

		/// <summary>
		/// Any project that is already open is closed first, as CloseProject does. A project on a network path
		/// is copied to a local temporary folder, and the local copy is the one loaded. The load
		/// itself is asynchronous, and its callbacks are marshalled back to the dispatcher.
		/// </summary>
		public void OpenProject(string filename, string updateProjectDisplayName=null)
		{
			// Only a visible home screen is closed here; the load dialogs below take its place.
			if (this.avHomeScreen != null && this.avHomeScreen.IsVisible)
			{
				this.avHomeScreen.Close();
				this.avHomeScreen = null;
			}

			if (ZuiOSLib.PrideNixProject.theProject != null)
			{
				StopScreenRefreshingTimer();
				
				// Refreshing and the camera are stopped before the current project closes, so
				// neither works against it during the close.
				if (ZuCamController.CamControl != null)
					ZuCamController.CamControl.CloseCamera();

				// Closed as closing it does, so a network project is copied back to its share first.
				if (!CloseProject())
					return;
			}

			String networkLocation = null;

			// Check if project is located on network and must be copied down - Sync In First
			// May need to go remote project -> network share project -> local shared project
			// SyncIn file only pulls from Network Sync Location, so although a SyncIn had already
			// been done once on a local/ network folder, this does not help us with subsequent
			// syncs if the project location is remote
			if (ZuProjectSyncer.IsPathNetworkPath(filename))
			{
				// box should select file in restricted containing folder
				String userTempProjectsRoot = ZuiOSLib.PrideNixProject.PathToLocalTempProjects;

				// For example, …\share\Cat\Cat.proj gives source folder …\share\Cat and container
				// Cat, so the local copy is <temp root>\Cat and the file loaded is <temp
				// root>\Cat\Cat.proj.
				String sProjectUserFolderSource = Path.GetDirectoryName(filename);
				String sProjectContainerName = Path.GetFileName(sProjectUserFolderSource);

				String sProjectUserFolderLocalLocation = Path.Combine(userTempProjectsRoot, sProjectContainerName);

				ZuiOSLib.ZuProjectSyncer syncer = ZuiOSLib.ZuProjectSyncer.GetCorrectSyncer(sProjectUserFolderSource, sProjectUserFolderLocalLocation);

				syncer.SyncAsync();

				ZuSyncStatusCtrl ucSyncStatus = new ZuSyncStatusCtrl(syncer, true);

				ZuAlertView avSyncProject = new ZuAlertView("Loading project from network", ucSyncStatus, ZuAlertView.AlertButtons.Cancel);

				// Only a true dialog result loads the local copy; false or null (such as a cancel)
				// returns to the welcome screen.
				bool? bLoadLocalCopy = avSyncProject.ShowDialog();
				if (bLoadLocalCopy == null || bLoadLocalCopy != true)
				{
					ShowWelcomeScreen();
					return;
				}
				else
				{
					// rewrite the file source so that it loads from the local version
					networkLocation = sProjectUserFolderSource;
					string sProjFileName = Path.GetFileName(filename);
					filename = Path.Combine(sProjectUserFolderLocalLocation, sProjFileName);
				}
			}

			// The editing area stays hidden until ProjectLoaded finishes initialising.
			this.wholeScreenGrid.Visibility = Visibility.Hidden;
			ZuiOSLib.PrideNixProject.ZuProjectAsyncOpener projOpener = new ZuiOSLib.PrideNixProject.ZuProjectAsyncOpener();
			ZuLoadingView loadingView = new ZuLoadingView();
			ZuAlertView loading = new ZuAlertView(LocalizeTools.GetString("_Loading_Project"), loadingView, ZuAlertView.AlertButtons.Cancel);
			loading.CancelBtnClicked += (s, ee) =>
			{
				projOpener.CancelLoadingAsyncProject();
				// The loading dialog stays open on cancel; it is closed when the opener raises
				// ProjectLoadingCancelled.
				ee.Cancel = true;
				loadingView.SetMessage(LocalizeTools.GetString("Cancelling..."));
			};
			loading.Show();
			projOpener.ProjectLoadingCancelled += () =>
			{
				this.Dispatcher.Invoke(() =>
				{
					loading.Close();
					ShowWelcomeScreen();
				});
			};
			// On failure the loading dialog turns into an error display with an OK button, and OK
			// returns to the welcome screen.
			projOpener.ProjectLoadingFailed += (errmess) =>
			{
				this.Dispatcher.Invoke(() =>
				{
					loadingView.SetMessage(LocalizeTools.GetString("_Project_loading_failed:"));
					loadingView.SetErrorMessage(errmess);
					loading.ChangeButtons(ZuAlertView.AlertButtons.OK);
					loading.OKBtnClicked += (sss, eee) =>
					{
						ShowWelcomeScreen();
					};
				});
			};
			projOpener.ProjectLoaded += (ZuiOSLib.PrideNixProject obj) =>
			{
				this.Dispatcher.Invoke(() =>
				{
					// This must run before InitForProject, because InitForProject reads
					// PrideNixProject.theProject.
					ZuiOSLib.PrideNixProject.FinishedLoadingAysncProject(obj, ZuiOSLib.InterfaceSettings.TheInterfaceSettings);

					this.wholeScreenGrid.Visibility = Visibility.Visible;
					InitForProject();
					loading.Close();
					this.Focus();
				});
			};

			// networkLocation is null for local files and the share folder for projects copied
			// down above.
			projOpener.OpenProjectAsync(filename, networkLocation, updateProjectDisplayName);
		}

		/// <summary>
		/// Returns true when there is no project or it closed. It hides the editing area, closes
		/// the camera and saves. A project with a syncer is then written to the network in a modal
		/// dialog; if that is not confirmed the user can retry, or keep the project, getting false
		/// and the restored editing area.
		/// </summary>
		public bool CloseProject()
		{
			this.wholeScreenGrid.Visibility = Visibility.Hidden;
			if (ZuCamController.CamControl != null) {
				ZuCamController.CamControl.CloseCamera();
			}

			if (ZuiOSLib.PrideNixProject.theProject != null)
			{
				// Saving happens before any network sync, so the sync writes the latest state.
				ZuiOSLib.PrideNixProject.theProject.SaveProject(false);

				if (ZuiOSLib.PrideNixProject.theProject.TheProjectSyncer != null)
				{
					this.closingProject = true;

					// if project was not saved and is now closing you need to
					// start the syncer if it is not already
					if (ZuiOSLib.PrideNixProject.theProject.TheProjectSyncer.IsSyncing == false)
						ZuiOSLib.PrideNixProject.theProject.TheProjectSyncer.SyncAsync();
					
					ZuSyncStatusCtrl ucResaveAllIfNeedBe = new ZuSyncStatusCtrl(ZuiOSLib.PrideNixProject.theProject.TheProjectSyncer, true);

					ZuAlertView avWriteDownToNetwork = new ZuAlertView(LocalizeTools.GetString("_Saving_project_to_network"), ucResaveAllIfNeedBe, ZuAlertView.AlertButtons.Cancel);
					// Suspended sync attempts are cleared and a sync is started before the modal
					// progress dialog opens.
					ZuiOSLib.PrideNixProject.theProject.TheProjectSyncer.ClearSuspendSyncingAttempts();
					ZuiOSLib.PrideNixProject.theProject.TheProjectSyncer.SyncAsync();
					bool? bWasSavedToNetwork = avWriteDownToNetwork.ShowDialog();
					bool bmayBeCompleted = true;
					// Only a true dialog result counts as saved to the network; false or null
					// leads to the retry question.
					if (bWasSavedToNetwork.GetValueOrDefault() == bmayBeCompleted && bWasSavedToNetwork.HasValue)
					{
						// sync was complete
						ZuiOSLib.PrideNixProject.Close();
						return true;
					}
					else
					{
						// resaving to network issue - query user is they still want to close project or not
						if (MessageBox.Show(
							"_Saving_project_to_network might not have been successful. Would you like to try again?",
							"Network save issue", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
						{
							// Yes repeats the whole close, including another save and sync.
							return CloseProject();
						}
						// The project stays open, so what the close took down comes back.
						this.closingProject = false;
						// Undoes the hiding and camera shutdown done at the start of this method.
						this.wholeScreenGrid.Visibility = Visibility.Visible;
						if (ZuCamController.CamControl != null)
							ZuCamController.CamControl.SetupForBestCamera();
						return false;
					}
				}
				else
				{
					ZuiOSLib.PrideNixProject.Close();
				}
			}
			return true;
		}

		/// <summary>
		/// Finishes a close started by CloseProject when the title bar's sync display closes while
		/// the editing area is hidden and a close is in progress, then shows the welcome screen.
		/// </summary>
		private void TitleBar_SyncDisplayClosed(object sender, EventArgs e)
		{
			if (this.wholeScreenGrid.Visibility == Visibility.Hidden && this.closingProject == true)
			{
				this.closingProject = false;
				ZuiOSLib.PrideNixProject.Close();
				ShowWelcomeScreen();
			}
		}

		private void filmView_MouseLeave(object sender, MouseEventArgs e)
		{
			// When the zoom slider sits inside the film view, leaving the film view hides it
			// unless the pointer is still over the aspect-ratio area.
			this.Cursor = Cursors.Arrow;

			// if it was a mouse leave and not if sliderZoom put into fullscreen mode to enter mouse into edit it
			// hide slider
			if (sliderZoom.Parent == borderZoomHolderInside && !aspectRatioController.IsMouseOver)
				sliderZoom.Visibility = Visibility.Hidden;
		}


		private void filmView_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			if (PrideNixProject.theProject != null)
			{
				// The full refresh is queued so it runs after layout has settled on the new size;
				// derived clip sizes are updated at once.
				this.Dispatcher.InvokeAsync(new Action(() => {

					RefreshDisplay(RefreshFilmViewMode.FullRefresh);
				}));

				PrideNixProject.theProject.UpdateDerivedVideoClipSizes((ZuGraphics.Size)e.NewSize);
			}

			// change zoom placement if required
			if (filmView.ActualWidth > wholeScreenGrid.ColumnDefinitions[0].ActualWidth - 50)
			{
				// The zoom slider moves inside the film view when the film view is wider than the
				// first grid column minus 50. For example, a 760-wide film view in an 800 column
				// moves it inside, hidden until the mouse moves, while 740 moves it back outside,
				// visible.
				if (sliderZoom.Parent == borderZoomHolderOutside)
				{
					borderZoomHolderOutside.Child = null;

					borderZoomHolderInside.Child = sliderZoom;

					sliderZoom.Visibility = Visibility.Hidden;
				}
			}
			else
			{
				if (sliderZoom.Parent == borderZoomHolderInside)
				{
					borderZoomHolderInside.Child = null;

					borderZoomHolderOutside.Child = sliderZoom;

					sliderZoom.Visibility = Visibility.Visible;
				}
			}
		}

		private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
		{
			if (!ZuiOSLib.PrideNixProject.Exists)
				return;

			// Shortcuts are ignored while a title is being edited in the title bar.
			if (this.titleBar.EdittingTitle == false)
			{
				bool shift = (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;
				bool ctrl = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;

				// The key is matched by the first letter of its lower-cased name and by its
				// numeric code, with Shift, Ctrl and the project's current shortcut mode. For
				// example, Key.Space gives 's'.
				ZuiOSLib.ZuShortCutKey sk =
				ZuiOSLib.PrideNixProject.theProject.TheInterfaceSettings.ShortCutKeys.FindKey(
				   e.Key.ToString().ToLower()[0], (int)(e.Key), shift, ctrl, ZuiOSLib.PrideNixProject.theProject.CurrentShortCutKeyMode);

				// A matched key is marked handled so it goes no further.
				if (sk != null)
				{
					ZuiOSLib.PrideNixProject.theProject.CarryOutKeyDownAction(sk);
					e.Handled = true;
				}
			}
		}

		#region Main Menu Top Menu

		private void menuItemNew_Click(object sender, RoutedEventArgs e)
		{
			ShowNewProjectDialog(this.homeScreen); 
		}

		private void menuItemOpen_Click(object sender, RoutedEventArgs e)
		{
			ShowOpenProjectDialog(this.homeScreen); 
		}

		private void menuItemClose_Click(object sender, RoutedEventArgs e)
		{
			if (CloseProject())
			{
				ShowWelcomeScreen();
			}
		}

		private void menuItemSave_Click(object sender, RoutedEventArgs e)
		{
			if (PrideNixProject.theProject != null)
			{
				PrideNixProject.theProject.SaveProject(false);
			}
		}

		private void sliderZoom_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			// The zoom slider can raise ValueChanged before filmView exists, hence the null check.
			if (this.filmView != null)
				this.filmView.UpdateZoom(sliderZoom.Value);
		}
		#endregion

		private void filmView_PreviewMouseMove(object sender, MouseEventArgs e)
		{
			// if not drawing on image and project is loaded (and fullscreen is false) and zoomOnSlider is showing - mark it visible
			if (PrideNixProject.theProject != null && !PrideNixProject.theProject.DrawingOnActiveFrame
				&& sliderZoom.Parent == borderZoomHolderInside
				&& sliderZoom.Visibility == Visibility.Hidden)
			{
				// The inner zoom slider reappears on mouse movement unless the user is drawing on
				// the active frame.
				sliderZoom.Visibility = Visibility.Visible;
			}
		}

		private void btnHelp_Click(object sender, RoutedEventArgs e)
		{
			ShowHelpOverLay();
		}

		/// <summary>
		/// Moves the film view control into a full-screen window. It must be removed from its grid
		/// first because an element can have only one parent. FullScreenDisplay_Closing puts it
		/// back, and FullScreenDisplay_Closed clears the field so the next call makes a new window.
		/// </summary>
		public void GoFullScreen()
		{
			if (this.fullScreenDisplay == null)
			{
				fullScreenDisplay = new winFullScreen();
			}

			fullScreenDisplay.Owner = this;

			this.filmViewGridHolder.Children.Remove(filmView);

			fullScreenDisplay.AddFilmView(filmView);

			fullScreenDisplay.Show();

			fullScreenDisplay.Closing += FullScreenDisplay_Closing;
			fullScreenDisplay.Closed += FullScreenDisplay_Closed;
		}

		private void FullScreenDisplay_Closed(object sender, EventArgs e)
		{
			// Cleared so the next GoFullScreen builds a new window.
			this.fullScreenDisplay = null;
		}

		private void FullScreenDisplay_Closing(object sender, CancelEventArgs e)
		{
			// The film view is taken out of the full-screen window and re-inserted at index 0, the
			// first child of its original holder.
			this.fullScreenDisplay.RemoveFilmView(filmView);
			this.filmViewGridHolder.Children.Insert(0, filmView);
		}
	}
}
