/*
 * Edits shortcut keys on a working copy shown in a grid, and commits them only when the hosting
 * ZuAlertView raises OKBtnClicked. Clicking a row opens dlgCaptureShortCutKey; the captured key
 * replaces that row unless an identical key is already in the list. Reset refills the copy from a
 * freshly initialised list. The Loaded handler casts the host window to ZuAlertView, so the
 * control must be placed in one.
 */
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using PrideNix.Dialogs;
using PrideNix.Properties;
using ZuiOSLib;

namespace PrideNix.Controls
{
	/// <summary>
	/// Interaction logic for ZuConfigureShortcutKeys.xaml
	/// </summary>
	public partial class ZuConfigureShortcutKeys : UserControl
	{
		/// <summary>
		/// Working copy bound to the grid; project settings keep their list until OK is clicked.
		/// </summary>
		System.Collections.ObjectModel.ObservableCollection<ZuShortCutKey> tmpShortCutKeyList;
		public ZuConfigureShortcutKeys()
		{
			InitializeComponent();
			Setup();
			this.Loaded += ZuConfigureShortcutKeys_Loaded;
		}

		void ZuConfigureShortcutKeys_Loaded(object sender, RoutedEventArgs e)
		{
			((ZuAlertView)Window.GetWindow(this)).OKBtnClicked += Av_OKBtnClicked;
		}

		/// <summary>
		/// Builds a new list from the working copy, assigns it to the project settings and saves
		/// application settings; without OK the project's keys stay as they were.
		/// </summary>
		void Av_OKBtnClicked(object sender, CancelEventArgs e)
		{
			ZuShortCutKeysList SkList = new ZuShortCutKeysList(tmpShortCutKeyList);
			PrideNixProject.theProject.TheInterfaceSettings.ShortCutKeys = SkList;
			PrideNix.Properties.Settings.Default.Save();
		}

		private void Setup()
		{
			ZuShortCutKey[] sk = PrideNixProject.theProject.TheInterfaceSettings.ShortCutKeys.ToArray();
			tmpShortCutKeyList = new System.Collections.ObjectModel.ObservableCollection<ZuShortCutKey>();
			tmpShortCutKeyList.Clear();
			foreach (ZuShortCutKey z in sk)
			{
				tmpShortCutKeyList.Add(z);
			}
			LoadKeys();
			dgvShortCutKeys.MouseUp += DgvShortCutKeys_MouseUp;
		}

		private void DgvShortCutKeys_MouseUp(object sender, MouseButtonEventArgs e)
		{
			if (!(dgvShortCutKeys.SelectedItem is ZuShortCutKey))
			{
				return;
			}

			ZuShortCutKey sc =(ZuShortCutKey) dgvShortCutKeys.SelectedItem;
			if (sc != null)
			{
				dlgCaptureShortCutKey d = new dlgCaptureShortCutKey(sc);
				d.Owner = Window.GetWindow(this);
				if (d.ShowDialog() == true)
				{

					// its possible to enter two identical up-down actions (used for ZuLegController). We do not support this.
					// our solution is to disallow the second down-up action if identical
					ZuShortCutKey SelectedKey = d.Key;

					bool AlreadyDefined = false;

					// FindKey ignores i, so the first pass decides. A match on any row, including
					// the one being edited, blocks the change and shows the message.
					for (int i = 0; i < tmpShortCutKeyList.Count; ++i)
					{
						ZuShortCutKey existingMatch = tmpShortCutKeyList.FindKey(SelectedKey.characterCode, SelectedKey.KeyCode, SelectedKey.shift, SelectedKey.CtrlOrCommand, SelectedKey.ShortCutKeyMode);

						if (existingMatch != null)
						{
							AlreadyDefined = true;
							break;
						}
					}

				   
					if (AlreadyDefined == false)
					{
						// Indexed assignment raises a collection change, so the grid shows the new
						// key.
						tmpShortCutKeyList[dgvShortCutKeys.SelectedIndex] = d.Key;
					}
					else
					{
						MessageBox.Show(Window.GetWindow(this), ZuiOSLib.LocalizeTools.GetString("ShortCutKeyExistsText"), ZuiOSLib.LocalizeTools.GetString("KeyAlreadyExists"), MessageBoxButton.OK, MessageBoxImage.Information);
					}
				}
			}
		}

		private void LoadKeys()
		{
			dgvShortCutKeys.CanUserAddRows = false;
			dgvShortCutKeys.ItemsSource = tmpShortCutKeyList;
			dgvShortCutKeys.Items.Refresh();
		}

		string DescriptionFromAction(string action)
		{
			return ZuiOSLib.LocalizeTools.GetString("sk" + action);
		}

		/// <summary>
		/// Defaults replace the working copy only; nothing is saved until OK.
		/// </summary>
		private void btnReset_Click(object sender, RoutedEventArgs e)
		{
			ZuShortCutKeysList tmp = new ZuShortCutKeysList();
			tmp.Init();
			tmpShortCutKeyList.Clear();
			foreach (ZuShortCutKey z in tmp)
			{
				tmpShortCutKeyList.Add(z);
			}
		}
	}
}
