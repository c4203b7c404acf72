/*
 * Represents one selectable camera entry: a remote client, a local capture device filter, or a "No
 * Camera" placeholder. Each constructor sets the label, records the kind, stores the matching
 * source object and shows one of three icons. A mouse press anywhere on the control raises
 * Selected and then marks the item selected, which swaps its border styling. The control never
 * sets IsSelected back to false itself, so clearing other items is left to the code handling
 * Selected.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using DirectX.Capture;
using Dolphins.Salaam;

namespace PrideNix.Controls.Settings
{
    /// <summary>
    /// Interaction logic for ZuCamerItem.xaml
    /// </summary>
    public partial class ZuCameraItem : UserControl
    {
        public enum CameraType
        {
            None,
            Local,
            Remote
        }

        private CameraType cameraType;
        /// <summary>
        /// Only one of these two source fields is set, by the remote or local constructor; the
        /// other stays null, and both stay null for the placeholder.
        /// </summary>
        private SalaamClient thisRemoteCamInfo;
        private Filter thisLocalCam;
        private bool selected;

        public CameraType ThisCameraType
        {
            get
            {
                return cameraType;
            }
        }

        public SalaamClient RemoteCam
        {
            get
            {
                return this.thisRemoteCamInfo;
            }
        }

        public Filter LocalCam
        {
            get 
            {
                return this.thisLocalCam;
            }
        }
        
        
        /// <summary>
        /// The remote client must be non-null, because its Name is read for the label.
        /// </summary>
        public ZuCameraItem(SalaamClient camItem)
        {
            InitializeComponent();
            this.lblCamera.Content = camItem.Name;
            // Only the remote item animates its icon; the other constructors turn autostart off
            // for the same image.
            WpfAnimatedGif.ImageBehavior.SetAutoStart(iconRemoteCam, true);

            this.cameraType = CameraType.Remote;
            this.thisRemoteCamInfo = camItem;

            this.iconNoCamera.Visibility = Visibility.Hidden;
            this.iconRemoteCam.Visibility = Visibility.Visible;
            this.iconWebcam.Visibility = Visibility.Hidden;
        }
        
        public ZuCameraItem(Filter localVidDevice)
        {
            InitializeComponent();
            this.lblCamera.Content = localVidDevice.Name;
            WpfAnimatedGif.ImageBehavior.SetAutoStart(iconRemoteCam, false);

            this.cameraType = CameraType.Local;
            this.thisLocalCam = localVidDevice;

            this.iconNoCamera.Visibility = Visibility.Hidden;
            this.iconRemoteCam.Visibility = Visibility.Hidden;
            this.iconWebcam.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Placeholder entry, for which RemoteCam and LocalCam both return null.
        /// </summary>
        public ZuCameraItem()
        {
            InitializeComponent();
            this.lblCamera.Content = "No Camera";
            WpfAnimatedGif.ImageBehavior.SetAutoStart(iconRemoteCam, false);

            this.cameraType = CameraType.None;

            this.iconNoCamera.Visibility = Visibility.Visible;
            this.iconRemoteCam.Visibility = Visibility.Hidden;
            this.iconWebcam.Visibility = Visibility.Hidden;
        }

        public bool IsSelected
        {
            get
            {
                return selected;
            }
            set
            {
                this.selected = value;
                // Selected gives height 41 plus a 2 bottom margin; unselected gives 35 plus 3 top
                // and 5 bottom margins. Both total 43, so toggling selection does not shift
                // neighbouring items.
                if (selected)
                {
                    selectionBorder.BorderBrush = Brushes.Yellow;
                    selectionBorder.BorderThickness = new Thickness(3);
                    selectionBorder.Margin = new Thickness(0, 0, 0, 2);
                    selectionBorder.Height = 41;
                }
                else
                {
                    selectionBorder.BorderBrush = Brushes.Black;
                    selectionBorder.BorderThickness = new Thickness(0);
                    selectionBorder.Margin = new Thickness(3, 3, 3, 5);
                    selectionBorder.Height = 35;

                }
            }
        }

        protected override void OnInitialized(EventArgs e)
        {
            // The tunnelling Preview event reaches this control before its child elements handle
            // the press, so clicking the label or an icon still selects the item.
            this.PreviewMouseDown += new MouseButtonEventHandler(ZuCameraItem_PreviewMouseDown);
            base.OnInitialized(e);
        }

        void ZuCameraItem_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Handlers run before IsSelected becomes true, so during the event this item still
            // reports its previous state; the event arguments are null.
            if (Selected != null)
            {
                Selected(this, null);
            }
            this.IsSelected = true;
        }

        public event EventHandler Selected;
    }
}
