/*
 * Settings panel for a chroma key, where the colour comes from a colour picker or from clicking a
 * pixel in a preview image. The preview is taken from the current playback frame, or from a live
 * capture when there is no frame and the live image is drawn. The preserve and remove toggles are
 * kept mutually exclusive.
 */
namespace PrideNix.Controls.CapturedImageTabs
{
    #region Using Directives

    using ZuiOSLib;

    #endregion


    public partial class ZuChromaKeySettings : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Holds the value passed to the Preserve setter until the next Loaded event copies it to
        /// the toggle buttons.
        /// </summary>
        bool prserve;

        #region Constructors

        public ZuChromaKeySettings()
		{
			this.InitializeComponent();
            this.Loaded += new System.Windows.RoutedEventHandler(ZuChromaKeySettings_Loaded);
		}

        void ZuChromaKeySettings_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            colorPicker.ColourBtnPosition = ZuColorPicker.MoreColoursBtnPosition.Bottom;
            colorPicker.ShowMoreColoursButton = true;
            // The backup image is requested at the control's rendered width; a live capture is
            // used only when there is no active frame.
            if (PrideNixProject.theProject.ActivePlaybackFrame != null)
                viewPixelSelector.SetImage(PrideNixProject.theProject.ActivePlaybackFrame.GetBackupImageAtSize((int)this.RenderSize.Width));
            else if (PrideNixProject.theProject.DrawLiveImage)
            {
                ZuGraphics.ChromaKey[] chromaKey;
                viewPixelSelector.SetImage(ZuLiveImage.Instance.CaptureImage(out chromaKey));
            }
            // A clicked pixel colour is copied into the colour picker, so SelectedColour returns
            // it.
            viewPixelSelector.PixelColorSelected += delegate(object ss, ZuImagePixelSelector.EventColorArgs ee)
            {
                colorPicker.SelectedColour = ee.Color;
            };
            if (prserve)
            {
                btnPreserve.IsChecked = true;
                btnRemove.IsChecked   = false;
            }
            else
            {
                btnPreserve.IsChecked = false;
                btnRemove.IsChecked   = true;
            }
       }

        #endregion


        public ZuGraphics.ZuColor SelectedColour
        {
			get { return colorPicker.SelectedColour; }
			set { colorPicker.SelectedColour = value; }
		}


        /// <summary>
        /// The getter reads the button state directly, while the setter only takes effect at the
        /// next load.
        /// </summary>
        public bool Preserve
        {
			get { return btnPreserve.IsChecked.Value; }
			set { prserve = value; }
		}

        /// <summary>
        /// Checking one toggle unchecks the other, so only one of preserve and remove is checked.
        /// </summary>
        private void btnRemove_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            btnPreserve.IsChecked = !btnRemove.IsChecked;
        }

        private void btnPreserve_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            btnRemove.IsChecked = !btnPreserve.IsChecked;
        }
	}
}
