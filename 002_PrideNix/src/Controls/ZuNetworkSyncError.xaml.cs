/*
 * Shows a project sync failure and asks the user what to do next. The constructor fills a details
 * box from a localized format string, using the syncer's source path, destination path and the
 * error message. It shows the raw message on its own and preselects the first action. Callers read
 * SelectedAction afterwards.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using ZuiOSLib;

namespace PrideNix.Controls
{
    /// <summary>
    /// Interaction logic for ZuNetworkSyncError.xaml
    /// </summary>
    public partial class ZuNetworkSyncError : UserControl
    {
        /// <summary>
        /// SelectedAction casts the combo box's SelectedIndex straight to this enum, so these
        /// values must match the order of the combo items.
        /// </summary>
        public enum SaveErrorActions
        {
            TryAgain = 0,
            TryAgainIn5Minutes = 1,
            SaveToNewLocation = 2
        }

        private ZuProjectSyncer theSyncer;

        /// <summary>
        /// Resource key passed to LocalizeTools.GetString; the returned text is used as a format
        /// string with {0} source path, {1} destination path and {2} error message.
        /// </summary>
        private string info = "_Your_project_is_currently_saved_in_this_local_tempoary_location:_";

        public ZuNetworkSyncError(Exception er, ZuProjectSyncer syncer)
        {
            InitializeComponent();

            theSyncer = syncer;

            // Index 0 maps to TryAgain, the default choice.
            cbActionToTake.SelectedIndex = 0;

            tbMoreInfo.Text = string.Format(ZuiOSLib.LocalizeTools.GetString(info), syncer.SourcePath, syncer.DestinationPath,er.Message);
            tbError.Text = er.Message;
        }

        public SaveErrorActions SelectedAction { get { return (SaveErrorActions)cbActionToTake.SelectedIndex; } }
    }
}
