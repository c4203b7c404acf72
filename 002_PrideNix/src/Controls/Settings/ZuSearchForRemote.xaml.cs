/*
 * Switches between a search button and a "searching" panel and tells the owner through two events.
 * The constructor and Init set the starting state from the owner's search status. Each click
 * changes the visibility first and then raises its event, so handlers see the view already
 * updated. Init can be called again later to bring the view back in line with the owner's state.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace PrideNix.Controls.Settings
{
    /// <summary>
    /// Interaction logic for ZuSearchForRemote.xaml
    /// </summary>
    public partial class ZuSearchForRemote : UserControl
    {
        public ZuSearchForRemote(bool alreadySearching, string searchinglbl = null)
        {
            InitializeComponent();
            Init(alreadySearching, searchinglbl);
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
        }

        public void Init(bool alreadySearching, string searchinglbl = null)
        {
            // A null label keeps the button's current caption, so a caption set by an earlier call
            // stays in place.
            if (searchinglbl != null)
            {
                btnSearchForRemoteCameras.Content = searchinglbl;
            }

            if (alreadySearching)
            {
                btnSearchForRemoteCameras.Visibility = Visibility.Hidden;
                searchingGrid.Visibility = Visibility.Visible;
            }
            else
            {
                btnSearchForRemoteCameras.Visibility = Visibility.Visible;
                searchingGrid.Visibility = Visibility.Hidden;
            }
        }

        public event EventHandler RequestStartSearching;
        public event EventHandler RequestCancelSearching;
        private void btnSearchForRemoteCameras_Click(object sender, RoutedEventArgs e)
        {
            btnSearchForRemoteCameras.Visibility = Visibility.Hidden;
            searchingGrid.Visibility = Visibility.Visible;

            // With no subscribers, the click only changes visibility; the event arguments are
            // null.
            if (RequestStartSearching != null)
            {
                RequestStartSearching(this, null);
            }        
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            searchingGrid.Visibility = Visibility.Hidden;
            btnSearchForRemoteCameras.Visibility = Visibility.Visible;

            if (RequestCancelSearching != null)
            {
                RequestCancelSearching(this, null);
            }
        }
    }
}
