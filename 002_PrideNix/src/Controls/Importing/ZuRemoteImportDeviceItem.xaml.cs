/*
 * Shows one remote device from a Dolphins.Salaam client as a selectable entry, labelled with the
 * client's Name and with an animated icon that starts playing on construction. A mouse press
 * anywhere on the item raises Selected and then marks the item selected, which draws a thick
 * yellow border. Setting IsSelected to false restores the plain look; the item never clears its
 * own selection, so another selected item is cleared only by whoever handles Selected.
 */
namespace PrideNix.Controls.Importing
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    /// <summary>
    /// Interaction logic for ZuRemoteImportDeviceItem.xaml
    /// </summary>
    public partial class ZuRemoteImportDeviceItem : UserControl
    {
        private Dolphins.Salaam.SalaamClient thisRemoteDevice;

        private bool selected;

        public Dolphins.Salaam.SalaamClient RemoteDevice
        {
            get
            {
                return this.thisRemoteDevice;
            }
        }

        public ZuRemoteImportDeviceItem(Dolphins.Salaam.SalaamClient camItem)
        {
            InitializeComponent();

            this.lblCamera.Content = camItem.Name;

            WpfAnimatedGif.ImageBehavior.SetAutoStart(this.iconRemoteCam, true);

            this.thisRemoteDevice = camItem;
        }

        public ZuRemoteImportDeviceItem()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Selected draws a 3-unit yellow border at height 41 with a bottom margin of 2. Unselected
        /// has no border, height 35 and margins 3,3,3,5. Both add up to 43 units vertically, so the
        /// layout does not shift when the item is selected.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return selected;
            }
            set
            {
                selected = value;

                if (selected)
                {
                    this.selectionBorder.BorderBrush = Brushes.Yellow;
                    this.selectionBorder.BorderThickness = new Thickness(3);
                    this.selectionBorder.Margin = new Thickness(0, 0, 0, 2);
                    this.selectionBorder.Height = 41;
                }
                else
                {
                    this.selectionBorder.BorderBrush = Brushes.Black;
                    this.selectionBorder.BorderThickness = new Thickness(0); ;
                    this.selectionBorder.Margin = new Thickness(3, 3, 3, 5);
                    this.selectionBorder.Height = 35;
                }
            }
        }

        /// <summary>
        /// PreviewMouseDown tunnels from the item down to its children, so pressing any child
        /// element still selects the item.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            this.PreviewMouseDown += new MouseButtonEventHandler(ZuCameraItem_PreviewMouseDown);

            base.OnInitialized(e);
        }

        /// <summary>
        /// Selected is raised before IsSelected is set, with null event args, so a handler can
        /// clear other items before this one shows its border.
        /// </summary>
        void ZuCameraItem_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.Selected != null)
            {
                this.Selected(this, null);
            }

            this.IsSelected = true;
        }

        public event EventHandler Selected;
    }
}
