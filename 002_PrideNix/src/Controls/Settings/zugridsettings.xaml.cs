/*
 * Edits the project's grid overlay setup, which lives in the shared
 * PrideNixProject.theProject.TheInterfaceSettings.GridSettings object. On load it makes sure a
 * setup exists, fills the video track list and copies every setup field into the controls through
 * LoadDetails. Each control handler writes its value straight back into that shared object, calls
 * Mrk to flag the change and redraw the preview image, then asks the project to refresh the film
 * view. The loading flag makes every handler return early while controls are being filled from
 * code, so those assignments are not written back into the setup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using ZuiOSLib;

namespace PrideNix.Controls.Settings
{
    /// <summary>
    /// Interaction logic for ZuGridSettings.xaml
    /// </summary>
    public partial class ZuGridSettings : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Set in the constructor and while controls are filled from the setup; each handler
        /// returns at once while it is true.
        /// </summary>
        bool loading;

        public ZuGridSettings()
        {
            this.loading = true;
            InitializeComponent();
            // Overwrites the two items declared in XAML with localized text, so the combo needs at
            // least two items; index 0 means above and index 1 means below, as LoadDetails and
            // cbAboveTrack_SelectionChanged expect.
            this.cbAboveTrack.Items[0] = ZuiOSLib.LC.gs("Above");
            this.cbAboveTrack.Items[1] = ZuiOSLib.LC.gs("Below");
            this.Loaded += new RoutedEventHandler(ZuGridSettings_Loaded);
        }

        void ZuGridSettings_Loaded(object sender, RoutedEventArgs e)
        {
            // In the designer, every project access is skipped and the controls stay as declared
            // in XAML.
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }            
            // With no setup yet, the Five_segment preset is stored but its grid is hidden, so
            // opening this page does not turn the overlay on.
            if (PrideNixProject.theProject.TheInterfaceSettings.GridSettings == null)
            {
                PrideNixProject.theProject.TheInterfaceSettings.GridSettings = PrideNixProject.GetPresetGridSetup(PrideNixProject.GridPresets.Five_segment);
                PrideNixProject.theProject.TheInterfaceSettings.GridSettings.DisplayGrid = false;
            }
            InterfaceSettings.GridSetup gs = PrideNixProject.theProject.TheInterfaceSettings.GridSettings;
			

            loading = true;
            // Rebuilt on every load from the current track count with 1-based labels, so 3 tracks
            // give "1", "2", "3" and item i stands for track index i.
            this.cbVideoTrack.Items.Clear();
            for (int i = 0; i < PrideNixProject.theProject.VideoTrackCount; i++)
            {
                this.cbVideoTrack.Items.Add((i + 1).ToString());
            }

            // The preview is drawn only after loading is cleared, and Mrk also marks the setup as
            // changed.
            LoadDetails();
            loading = false;
            Mrk();

        }

        /// <summary>
        /// Read from the project each time rather than cached, so handlers see the new object after
        /// a preset replaces the setup.
        /// </summary>
        private InterfaceSettings.GridSetup GridSettings
        {
            get
            {
                return PrideNixProject.theProject.TheInterfaceSettings.GridSettings;
            }
        }


        /// <summary>
        /// Sets loading itself so it can be called from btnApplyPreset as well as from the Loaded
        /// handler. It clears the flag when it ends, even if the caller had set it.
        /// </summary>
        private void LoadDetails()
        {
            
            loading = true;
            InterfaceSettings.GridSetup gridSetup = GridSettings;
            chkDisplayGrid.IsChecked = gridSetup.DisplayGrid;
            if (gridSetup.Above)
            {
                cbAboveTrack.SelectedIndex = 0;
            }
            else
            {
                cbAboveTrack.SelectedIndex = 1;
            }

            ndCols.Value = gridSetup.numCol;
            ndNumRows.Value = gridSetup.numRows;

            sliderTopWidth.Value = gridSetup.TopWidth;
            sliderGridHeight.Value = gridSetup.GridHeight;
            sliderBaseWidth.Value = gridSetup.BaseWidth;

            // The "0%" format multiplies by 100, so the stored widths and height are fractions:
            // 0.75 is shown as "75%".
            tbTopWidth.Text = gridSetup.TopWidth.ToString("0%");
            tbBaseWidth.Text = gridSetup.BaseWidth.ToString("0%");
            tbGridHeight.Text = gridSetup.GridHeight.ToString("0%");
            chkExportGrid.IsChecked = gridSetup.DrawOnExport;

            // Enum.GetNames orders names by value. The selected index is later cast back to
            // GridPresets, which gives the right preset while the enum values run 0, 1, 2 in
            // order.
            string[] presetnames = System.Enum.GetNames(typeof(PrideNixProject.GridPresets));
            cbPresets.Items.Clear();
            for (int i = 0; i < presetnames.Length; i++)
            {
                cbPresets.Items.Add(ZuiOSLib.LC.gs(presetnames[i].ToString()));
            }
            // Reset to the first preset on every load, including right after a preset is applied.
            cbPresets.SelectedIndex = 0;

            // A stored track index past the end of the list falls back to the first track. For
            // example, index 2 with only 2 tracks selects track "1". Only the combo changes here,
            // not the setup, because loading is still true.
            if (cbVideoTrack.Items.Count > gridSetup.VideoTrackIndex)
            {
                cbVideoTrack.SelectedIndex = (int)gridSetup.VideoTrackIndex;
            }
            else
            {
                cbVideoTrack.SelectedIndex = 0;
            }

            loading = false;
        }


        /// <summary>
        /// Flags the setup as changed, then either shows a rendering of the grid at the Image's own
        /// Width and Height or clears the image.
        /// </summary>
        void Mrk()
        {
            GridSettings.MarkAsChanged();
            if (GridSettings.DisplayGrid)
            {
                // Top-left alignment with no stretch shows the drawing at its native size, so it
                // lines up with the clip rectangle below.
                gridImage.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                gridImage.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
				gridImage.Stretch = System.Windows.Media.Stretch.None;
                ZuGraphics.CachedGraphics cg = PrideNixProject.theProject.GetCurrentGridImage(new ZuGraphics.SizeF((float)gridImage.Width, (float)gridImage.Height));

                if (cg != null)
                {
                    DrawingImage drawingImage = new DrawingImage(new DrawingGroup()
                    {
                        // Get your output drawings into a Drawing object 
                        Children = { cg },

                        // The bounds of the elements to be rendered 
                        ClipGeometry = new RectangleGeometry(new Rect(0.0, 0.0, gridImage.Width, gridImage.Height)),

                    });
                    gridImage.Source = drawingImage;
                    return;
                }
            }
            // Reached when the grid is hidden or the project returned no image.
            gridImage.Source = null;
        }

        private void chkExportGrid_Click(object sender, RoutedEventArgs e)
        {
            if (loading)
            {
                return;
            }
            // IsChecked is nullable, and comparing with true turns null into false.
            GridSettings.DrawOnExport = chkExportGrid.IsChecked == true;
            Mrk();
            PrideNixProject.theProject.RefreshPartialFilmView(RefreshFilmViewMode.GridChanged);
        }

        private void btnApplyPreset_Click(object sender, RoutedEventArgs e)
        {
            if (loading)
            {
                return;
            }
            // Replaces the whole setup object rather than editing it. Mrk then draws the new
            // setup, and LoadDetails pushes its values into the controls under its own loading
            // guard, so the slider and box handlers do not write back.
            ZuiOSLib.InterfaceSettings.GridSetup gridSetup = PrideNixProject.GetPresetGridSetup((PrideNixProject.GridPresets)cbPresets.SelectedIndex);

            PrideNixProject.theProject.TheInterfaceSettings.GridSettings = gridSetup;
            Mrk();
            LoadDetails();
            PrideNixProject.theProject.RefreshPartialFilmView(RefreshFilmViewMode.GridChanged);
        }

        private void ndNumRows_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (loading)
            {
                return;
            }
            // An emptied box gives null and leaves the row count unchanged.
            if (ndNumRows.Value.HasValue)
            {
                PrideNixProject.theProject.TheInterfaceSettings.GridSettings.numRows = ndNumRows.Value.Value;
                Mrk();

                PrideNixProject.theProject.RefreshPartialFilmView(RefreshFilmViewMode.GridChanged);
            }
        }

        private void chkDisplayGrid_Click(object sender, RoutedEventArgs e)
        {
            if (loading)
            {
                return;
            }
            PrideNixProject.theProject.TheInterfaceSettings.GridSettings.DisplayGrid = chkDisplayGrid.IsChecked == true;
            Mrk();
            PrideNixProject.theProject.RefreshPartialFilmView(RefreshFilmViewMode.GridChanged);
        }

        private void ndCols_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (loading)
            {
                return;
            }
            // As with rows, an empty column box changes nothing.
            if (ndCols.Value.HasValue)
            {
                GridSettings.numCol = ndCols.Value.GetValueOrDefault(GridSettings.numCol);
                Mrk();

                PrideNixProject.theProject.RefreshPartialFilmView(RefreshFilmViewMode.GridChanged);
            }
        }

        private void sliderBaseWidth_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (loading)
            {
                return;
            }
            // Slider values are doubles narrowed to float. The percentage label is refreshed here
            // because LoadDetails only sets it when loading.
            GridSettings.BaseWidth = (float)sliderBaseWidth.Value;
            Mrk();

            PrideNixProject.theProject.RefreshPartialFilmView(RefreshFilmViewMode.GridChanged);
            tbBaseWidth.Text = sliderBaseWidth.Value.ToString("0%");
        }

        private void sliderTopWidth_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (loading)
            {
                return;
            }
            GridSettings.TopWidth = (float)sliderTopWidth.Value;
            Mrk();

            PrideNixProject.theProject.RefreshPartialFilmView(RefreshFilmViewMode.GridChanged);
            tbTopWidth.Text = sliderTopWidth.Value.ToString("0%");
        }

        private void sliderGridHeight_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (loading)
            {
                return;
            }
            GridSettings.GridHeight = (float)sliderGridHeight.Value;
            Mrk();


            PrideNixProject.theProject.RefreshPartialFilmView(RefreshFilmViewMode.GridChanged);
            tbGridHeight.Text = sliderGridHeight.Value.ToString("0%");
        }

        private void cbVideoTrack_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (loading)
            {
                return;
            }
            // Index 0 is the track labelled "1".
            GridSettings.VideoTrackIndex = this.cbVideoTrack.SelectedIndex;
            Mrk();
            PrideNixProject.theProject.RefreshPartialFilmView(RefreshFilmViewMode.GridChanged);
        }

        private void cbAboveTrack_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (loading)
            {
                return;
            }
            // Index 0 is the "Above" item set in the constructor, and any other selection stores
            // Below.
            GridSettings.Above = this.cbAboveTrack.SelectedIndex == 0;
            Mrk();
            PrideNixProject.theProject.RefreshPartialFilmView(RefreshFilmViewMode.GridChanged);            
        }

        private void chkDisplayGrid_Click_1(object sender, RoutedEventArgs e)
        {

        }
    }
}
