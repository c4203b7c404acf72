/*
 * Finds remote cameras advertising the _pridenixRemoteVideo._tcp service, lists them as selectable
 * items, and downloads the chosen video files from the selected camera into a chosen folder.
 * Selecting a device replaces the single ZuRemoteVideoImport connection and requests its file
 * list, which fills the grid with every file marked. Import takes a snapshot of the marked files
 * and requests them one at a time. Each ReceiveFileComplete advances trIndx and requests the next
 * file, so itemsForTransfer, trIndx and destinationPath are shared across these calls. Closing the
 * window closes the connection and disposes the discovery browser.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;

using PasswordBox = System.Windows.Controls.PasswordBox;
using TabControl = System.Windows.Controls.TabControl;

using Dolphins.Salaam;
using ZuRemoteCamera;
using System.IO;
using ZuiOSLib;

namespace PrideNix.Controls.Importing {
	/// <summary>
	/// Interaction logic for ZuImportFromRemoteDevice.xaml
	/// </summary>
	public partial class ZuImportFromRemoteDevice : UserControl {
		/// <summary>
		/// This is null whenever discovery is stopped, and CurrentlySearchingForRemoteCameras
		/// depends on that.
		/// </summary>
		Dolphins.Salaam.SalaamBrowser browser;

		private Settings.ZuSearchForRemote searchForRemote;
		private ZuRemoteCamera.ZuRemoteVideoImport vidImport;
		List<ZuRemoteCamera.RemoteMediaTransfer> itemsForTransfer;
		string destinationPath;
		/// <summary>
		/// Written by the completion callback and read by the Cancel handler.
		/// </summary>
		volatile bool transferring = false;
		/// <summary>
		/// Index into itemsForTransfer of the file being requested; any value at or beyond Count
		/// ends the sequence.
		/// </summary>
		int trIndx;
		/// <summary>
		/// Entry 0 is the imported-videos folder. Entry 1 has a null FullPath and opens the folder
		/// picker when chosen. Folders the user picks are appended after these two.
		/// </summary>
		List<BrowseLocations> browseLocations;

		class BrowseLocations {
			public string FullPath { get; set; }
			public string DisplayName { get; set; }

			public override string ToString() {
				return this.DisplayName;
			}
		}


		public ZuImportFromRemoteDevice() {
			InitializeComponent();

			SetupSaveLocations();

			this.Loaded += new RoutedEventHandler(ZuImportFromRemoteDevice_Loaded);
			// These indices must match the column order declared in the XAML.
			dgRemoteItems.Columns[2].Header = ZuiOSLib.LC.gs("Modified");
			dgRemoteItems.Columns[3].Header = ZuiOSLib.LC.gs("_Destination_Name"); ;
			dgRemoteItems.Columns[4].Header = ZuiOSLib.LC.gs("Type"); ;

		}

		void ZuImportFromRemoteDevice_Loaded(object sender, RoutedEventArgs e) {
			// The host window can only be reached once the control is loaded, so Closing is hooked
			// here rather than in the constructor.
			Window.GetWindow(this).Closing += ZuImportFromRemoteDevice_Closing;
			sckPanelCameras.Children.Clear();
			StartSearchingForRemoteCameras();
			RefreshCameraList();
		}

		void ZuImportFromRemoteDevice_Closing(object sender, CancelEventArgs e) {
			if (this.vidImport != null) {
				vidImport.CloseConnections();
				vidImport = null;
			}
			if (browser != null) {
				browser.Dispose();
				browser = null;
			}
		}

		void SetupSaveLocations() {
			browseLocations = new List<BrowseLocations>();
			browseLocations.Add(new BrowseLocations() { FullPath = ZuiOSLib.PrideNixProject.FullPathToImportedVideosFolder , DisplayName = LocalizeTools.GetString("_PrideNix_Imported_Videos") });
			browseLocations.Add(new BrowseLocations() { FullPath = null, DisplayName = LocalizeTools.GetString("_Select_another_location") });
			this.cbBrowseLocation.ItemsSource = browseLocations;
			this.cbBrowseLocation.SelectedIndex = 0;
		}

		/// <summary>
		/// Setting the field to null lets StartSearchingForRemoteCameras create a fresh browser
		/// later.
		/// </summary>
		private void StopSearchingForRemoteCameras() {
			if (browser != null) {
				browser.Stop();
				browser.Dispose();
				browser = null;
			}

		}

		private void StartSearchingForRemoteCameras() {
			ClearMissingCameras();
			// The guard keeps repeated search requests from creating a second browser or adding
			// duplicate event subscriptions.
			if (browser == null) {
				browser = new Dolphins.Salaam.SalaamBrowser();

				browser.ClientAppeared += new Dolphins.Salaam.SalaamBrowser.SalaamClientEventHandler(RemoteCamera_ClientAppeared);
				browser.ClientDisappeared += new Dolphins.Salaam.SalaamBrowser.SalaamClientEventHandler(Browser_ClientDisappeared);

				browser.Start("_pridenixRemoteVideo._tcp");
			}
		}

		void Browser_ClientDisappeared(object sender, Dolphins.Salaam.SalaamClientEventArgs e) {
			// RefreshCameraList rebuilds the panel's children, so it is run through the
			// dispatcher.
			this.Dispatcher.Invoke(new Action(() => { RefreshCameraList(); }));
		}

		void RemoteCamera_ClientAppeared(object sender, Dolphins.Salaam.SalaamClientEventArgs e) {
			this.Dispatcher.Invoke(new Action(() => { RefreshCameraList(); }));
		}

		private void ClearMissingCameras() {
			// Remove any camera items that are no longer found by the Salaam browser
			List<UserControl> itemsToRemove = new List<UserControl>();

			foreach (UserControl ctrl in sckPanelCameras.Children) {
				if (ctrl is ZuRemoteImportDeviceItem) {
					ZuRemoteImportDeviceItem camCtrl = (ctrl as ZuRemoteImportDeviceItem);
					bool bFound = false;
					// An item with no device counts as missing, and so does every item while no
					// browser exists; missing items are removed. Children that are not
					// ZuRemoteImportDeviceItem are left alone.
					if (camCtrl.RemoteDevice != null && browser != null) {
						foreach (SalaamClient client in this.browser.SalaamClients) {
							if (camCtrl.RemoteDevice.Address == client.Address)
								bFound = true;
						}
					}
					if (!bFound) {
						itemsToRemove.Add(ctrl);
					}
				}
			}
			foreach (UserControl ctrl in itemsToRemove) {
				sckPanelCameras.Children.Remove(ctrl);
			}
		}

		private void RefreshCameraList() {
			// Auto-selection happens only when the panel held no device items beforehand. For
			// example, the first camera found after loading is selected and connected, while later
			// refreshes leave every rebuilt item unselected.
			bool bFirstOne = true;
			foreach (UserControl ctrl in sckPanelCameras.Children) {
				if (ctrl as UserControl is ZuRemoteImportDeviceItem) {
					bFirstOne = false;
				}
			}

			sckPanelCameras.Children.Clear();
			if (browser != null) {
				foreach (SalaamClient client in this.browser.SalaamClients) {
					ZuRemoteImportDeviceItem ctrl = new ZuRemoteImportDeviceItem(client);

					ctrl.Selected += new EventHandler(CamCtrl_Selected);
					sckPanelCameras.Children.Add(ctrl);

					if (bFirstOne) {
						ctrl.IsSelected = true;
						RemoteDeviceSelected(ctrl);
						bFirstOne = false;
					} else {
						ctrl.IsSelected = false;
					}
				}
			}

			// The search control is created once with its start and cancel wiring, then
			// re-initialised on later refreshes, and is added after the device items.
			if (searchForRemote == null) {
				searchForRemote = new Settings.ZuSearchForRemote(CurrentlySearchingForRemoteCameras, LC.gs("_Search_for_devices"));
				searchForRemote.RequestStartSearching += (s, e) => { StartSearchingForRemoteCameras(); };
				searchForRemote.RequestCancelSearching += (s, e) => { StopSearchingForRemoteCameras(); };
			} else
				searchForRemote.Init(CurrentlySearchingForRemoteCameras, LC.gs("_Search_for_devices"));

			sckPanelCameras.Children.Add(searchForRemote);
		}

		bool CurrentlySearchingForRemoteCameras {
			get {
				return browser != null && browser.Enabled;
			}
		}

		/// <summary>
		/// Deselects every device item, then connects to the one that raised the event.
		/// </summary>
		void CamCtrl_Selected(object sender, EventArgs e) {
			foreach (UserControl ctrl in sckPanelCameras.Children) {
				if (ctrl is ZuRemoteImportDeviceItem) {
					(ctrl as ZuRemoteImportDeviceItem).IsSelected = false;
				}
			}
			RemoteDeviceSelected((ZuRemoteImportDeviceItem)sender);
		}

		private void RemoteDeviceSelected(ZuRemoteImportDeviceItem camCtrl) {
			this.imgLoadingRemote.Visibility = System.Windows.Visibility.Hidden;

			// The old connection is closed and its handlers detached so that its events no longer
			// reach this control.
			if (vidImport != null) {
				vidImport.CloseConnections();
				vidImport.CommsInfoRecevied -= VidImport_CommsInfoRecevied;
				vidImport.ReceiveFileProgressChanged -= VidImport_ReceiveFileProgressChanged;
				vidImport.ReceiveFileComplete -= VidImport_ReceiveFileComplete;
			}

			vidImport = new ZuRemoteVideoImport(camCtrl.RemoteDevice.Name, camCtrl.RemoteDevice.Address, camCtrl.RemoteDevice.Port);
			vidImport.CommsInfoRecevied += VidImport_CommsInfoRecevied;
			vidImport.ReceiveFileProgressChanged += VidImport_ReceiveFileProgressChanged;
			vidImport.ReceiveFileComplete += VidImport_ReceiveFileComplete;

			// The loading image stays visible until VidImport_CommsInfoRecevied hides it when the
			// file list arrives.
			this.imgLoadingRemote.Visibility = System.Windows.Visibility.Visible;

			vidImport.RequestAvailableFiles();
		}

		public event EventHandler<string> ImportComplete;
		/// <summary>
		/// When the last file finishes and no project is open, a message is shown and the window is
		/// closed through the dispatcher. Otherwise ImportComplete is raised on the callback's own
		/// thread, carrying the first file's DestinationFilename without its Ext.
		/// </summary>
		void VidImport_ReceiveFileComplete(object sender, EventArgs e) {
			if (itemsForTransfer != null) {
				trIndx++;

				if (trIndx < itemsForTransfer.Count) {
					doTransfer();
				} else {
					transferring = false;
					if (!PrideNixProject.Exists) {
						this.Dispatcher.Invoke(new Action(() => {
							MessageBox.Show(LocalizeTools.GetString("_File_transfer_complete"), LocalizeTools.GetString("_Transfer_Complete"), MessageBoxButton.OK);
							Window.GetWindow(this).Close();
						}));
					} else {
						if (ImportComplete != null)
							ImportComplete(this, itemsForTransfer[0].DestinationFilename);
					}
				}
			}
		}

		void VidImport_ReceiveFileProgressChanged(object sender, int e) {
			this.Dispatcher.Invoke(
				new Action(() => {
					pbProgress.Value = e;
				}
			));
		}

		void VidImport_CommsInfoRecevied(object sender, EventArgs e) {
			this.Dispatcher.Invoke(
				new Action(() => {
					dgRemoteItems.Visibility = System.Windows.Visibility.Visible;
					imgLoadingRemote.Visibility = System.Windows.Visibility.Hidden;

					dgRemoteItems.ItemsSource = vidImport.AvailableFiles;
					if (dgRemoteItems.Items.Count > 0) {
						// mark every available file for download
						for (int i = 0; i < dgRemoteItems.Items.Count; i++) {
							((ZuRemoteCamera.RemoteMediaTransfer)dgRemoteItems.Items[i]).SelectedForDownload = true;
						}
					}
				}));
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e) {

		}

		private void dgRemoteItems_SelectionChanged(object sender, SelectionChangedEventArgs e) {

		}

		/// <summary>
		/// A row click only marks its file; it never clears the mark.
		/// </summary>
		private void Row_Click(object sender, MouseButtonEventArgs e) {
			DataGridRow row = (DataGridRow)sender;
			if (row == null)
				return;
			((ZuRemoteCamera.RemoteMediaTransfer)row.Item).SelectedForDownload = true;
		}

		/// <summary>
		/// Does nothing if there is no connection or no file is marked. Otherwise the controls are
		/// disabled, and they are re-enabled if creating the destination folder throws.
		/// </summary>
		private void StartTransfer() {
			if (vidImport == null) {
				return;
			}

			itemsForTransfer = new List<RemoteMediaTransfer>();

			foreach (ZuRemoteCamera.RemoteMediaTransfer rmt in vidImport.AvailableFiles) {
				if (rmt.SelectedForDownload) {
					itemsForTransfer.Add(rmt);

				}
			}

			if (itemsForTransfer.Count == 0)
				return;

			btnImport.IsEnabled = false;
			dgRemoteItems.IsEnabled = false;
			sckPanelCameras.IsEnabled = false;
			trIndx = 0;

			// The selected entry's FullPath becomes the target for every file in this run.
			BrowseLocations bl = (BrowseLocations)cbBrowseLocation.SelectedItem;
			destinationPath = bl.FullPath;
			try {
				if (!Directory.Exists(destinationPath)) {
					Directory.CreateDirectory(destinationPath);
				}
			} catch (Exception ex) {
				MessageBox.Show(ex.Message);
				btnImport.IsEnabled = true;
				dgRemoteItems.IsEnabled = true;
				sckPanelCameras.IsEnabled = true;
				return;
			}

			Console.WriteLine("h1");

			doTransfer();
		}

		private void doTransfer() {
			if (trIndx < itemsForTransfer.Count) {
				RemoteMediaTransfer rmt = itemsForTransfer[trIndx];
				// The label is updated through the dispatcher because doTransfer also runs from
				// the completion callback.
				this.Dispatcher.Invoke(new Action(() => {
					lblCurFile.Content = rmt.DestinationFilename + rmt.Ext;
				}));

				// For a file with no name, or one that resolves outside the folder, this returns
				// without calling RequestFile and without setting transferring.
				if (rmt.DestinationFilename == null)
					return;

				// Ext is appended after combining, so D:\Clips, beach and .mp4 give
				// D:\Clips\beach.mp4.
				string fileName = System.IO.Path.Combine(destinationPath, rmt.DestinationFilename) + rmt.Ext;
				if (!IsInsideFolder(destinationPath, fileName))
					return;
				Console.WriteLine("h2");

				vidImport.RequestFile(rmt, fileName);
				transferring = true;
			}
		}

		/// <summary>
		/// Resolves both paths and requires the file to start with the folder plus a trailing
		/// separator, ignoring case. For example, folder C:\Videos accepts C:\Videos\a.mp4 but
		/// rejects C:\Videos\..\a.mp4, which resolves to C:\a.mp4. It also rejects
		/// C:\VideosX\a.mp4, which the separator excludes. An empty folder means the current
		/// directory, and any exception gives false.
		/// </summary>
		private static bool IsInsideFolder(string folder, string path) {
			try {
				string root = System.IO.Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
				if (!root.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
					root += System.IO.Path.DirectorySeparatorChar;
				return System.IO.Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
			} catch (Exception) {
				return false;
			}
		}

		/// <summary>
		/// Adds the picked folder as a new entry and selects it. Because that entry's FullPath is
		/// set, the SelectionChanged this triggers does not reopen the picker.
		/// </summary>
		private void ChooseCustomLocation() {
			using (Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog dlg = new Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog()) {
				// Set the options
				dlg.IsFolderPicker = true;

				// Show the folder picker dialog
				Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialogResult result = dlg.ShowDialog();

				// add the chosen folder if the user has hit OK
				if (result == Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialogResult.Ok) {
					BrowseLocations bl = new BrowseLocations();
					// Takes the last path segment minus anything after its final dot, so a folder
					// named My.Clips shows as My.
					bl.DisplayName = System.IO.Path.GetFileNameWithoutExtension(dlg.FileName);
					bl.FullPath = dlg.FileName;
					this.browseLocations.Add(bl);
					// The plain List raises no change notifications, so the combo box is refreshed
					// to show the new entry.
					this.cbBrowseLocation.Items.Refresh();
					this.cbBrowseLocation.SelectedIndex = this.browseLocations.Count - 1;
				}
			}
		}

		private void cbBrowseLocation_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			if (e.AddedItems.Count > 0 && e.AddedItems[0] is BrowseLocations && ((BrowseLocations)e.AddedItems[0]).FullPath == null) {
				ChooseCustomLocation();
			}
		}
		private void btnImport_Click(object sender, RoutedEventArgs e) {
			this.StartTransfer();
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e) {
			if (transferring) {
				// Pushing trIndx past Count makes the next ReceiveFileComplete take the finishing
				// branch instead of requesting another file.
				trIndx = itemsForTransfer.Count + 1;
				transferring = false;
			} else
				Window.GetWindow(this).Close();
		}
	}
}
