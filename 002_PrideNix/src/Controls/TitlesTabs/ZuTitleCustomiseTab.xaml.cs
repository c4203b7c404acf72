/*
 * Binds the title editor's text-styling tab to the text box selected in
 * ZuTitleEditorHelper.SharedHelper. Setup copies that box's text, alignment, size and colours into
 * the controls. It also keeps a reference to the box, which the font dialog reads later. Each
 * control's handler sends its new value back through the shared helper. The font-size slider and
 * text box update each other, and pressing on the slider saves an undo state before its value
 * changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ColorFont;
using LorriBex;
using ZuGraphics;
using ZuiOSLib;

namespace PrideNix.Controls.TitlesTabs
{
    /// <summary>
    /// Interaction logic for ZuTitleCustomiseTab.xaml
    /// </summary>
    public partial class ZuTitleCustomiseTab : UserControl
    {
        #region Constructor
        /// <summary>
        /// Sets defaults before any text box is loaded: a blue-to-white gradient and a font size of
        /// 48 on a 2 to 100 slider. Setup later overwrites these from the selected box.
        /// </summary>
        public ZuTitleCustomiseTab()
        {
            InitializeComponent();
            this.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            this.Margin = new Thickness(0);
            gradientColourPicker.TopColor = ZuColor.Blue;
            gradientColourPicker.BottomColor = ZuColor.White;
            this.gradientColourPicker.ColourSelected += new EventHandler(gradientColourPicker_ColourSelected);
            // Each solid colour pick is applied at once as the text colour of the helper's
            // selection.
            this.colorPicker.SelectedColourChanged += (sender, e) =>
            {
                ZuTitleEditorHelper.SharedHelper.SetTextColour(e.SelectedColour);
            };

            this.sliderFontSize.MouseDown += new System.Windows.Input.MouseButtonEventHandler(sliderFontSize_MouseDown);

            this.sliderFontSize.Minimum = 2;
            this.sliderFontSize.Maximum = 100;
            this.sliderFontSize.Value = 48;
        }

        /// <summary>
        /// Records the current state as an undo point at the press, before the slider's value
        /// starts to change.
        /// </summary>
        void sliderFontSize_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ZuTitleEditorHelper.SharedHelper.SaveStateForUndo();
        }

        private string demoText = ZuTitleEditorHelper.ExampleTitleText;

        TitleTextBox tbRef;

        /// <summary>
        /// Does nothing until the tab has a parent, the shared helper exists and a text box is
        /// selected. In those cases tbRef keeps whatever it held before.
        /// </summary>
        public void Setup()
        {
            if (this.Parent == null)
                return;//not shown yet..

            if (ZuTitleEditorHelper.SharedHelper == null)
                return;

            var tb = ZuTitleEditorHelper.SharedHelper.SelectedTextbox;

            if (tb == null)
                return;
            this.demoText = tb.Text;
            tbRef = tb;
            // Only the button matching the box's alignment ends up selected, and the other two are
            // cleared.
            this.btnLeftAlign.Selected = tb.Alignment == ZuGraphics.HorizontalAlignment.Left;
            this.btnRightAlign.Selected = tb.Alignment == ZuGraphics.HorizontalAlignment.Right;
            this.btnCentreAlign.Selected = tb.Alignment == ZuGraphics.HorizontalAlignment.Center;

            this.sliderFontSize.Value = tb.FontSize;



            // Only the picker for the box's fill mode is refreshed. The other picker keeps
            // whatever it last showed.
            if (tb.FillMode == TextPaintInfo.FillMode.SolidColour)
            {
                colorPicker.SelectColour(tb.ForeColor);
            }
            else
            {
                gradientColourPicker.TopColor = tb.FirstFillColour;
                gradientColourPicker.BottomColor = tb.SecondFillColour;
            }
        }
        #endregion

        /// <summary>
        /// Text that doesn't parse leaves newval at the slider's current value, which is still
        /// sent to SetFontSize. Parsed values outside 2..100 also reach the
        /// helper, but they do not move the slider.
        /// </summary>
        private void tbFontSize_TextChanged(object sender, TextChangedEventArgs e)
        {
            double newval;
            double parsed;

            newval = sliderFontSize.Value;

            if (sliderFontSize != null &&
                double.TryParse(tbFontSize.Text, out parsed))
            {
                newval = parsed;
                // A value in range, such as 30, moves the slider and is also passed to SetFontSize
                // below.
                if (newval >= sliderFontSize.Minimum && newval <= sliderFontSize.Maximum)
                {
                    sliderFontSize.Value = newval;
                }
            }

            if (ZuTitleEditorHelper.SharedHelper != null)
                ZuTitleEditorHelper.SharedHelper.SetFontSize(newval);
        }

        #region Event handler for the font dialog
        /// <summary>
        /// Display the font selection dialog
        /// </summary>
        private void btnChoosefont_Click(object sender, RoutedEventArgs e)
        {
            // The dialog opens on the selected box's family and size, with normal style, stretch
            // and weight and a black brush. tbRef must already have been set by Setup.
            ColorFontDialog FD = new ColorFontDialog();
            FD.Owner = System.Windows.Application.Current.MainWindow;

            FD.Font = new FontInfo(tbRef.Font.GetFontFamily(), tbRef.Font.Size,
                System.Windows.FontStyles.Normal, 
                System.Windows.FontStretches.Normal, System.Windows.FontWeights.Normal,
                System.Windows.Media.Brushes.Black);

            if (FD.ShowDialog() == true)
            {
                var f = FD.Font;
                if (f != null)
                {
                    // Only the chosen family name and size are passed on, so any style, weight or
                    // colour picked in the dialog is not applied.
                    ZuTitleEditorHelper.SharedHelper.SetFont(ZuFont.WithFontFamilyName(f.Family.ToString(), f.Size));       
                }
            }
        }
        #endregion

        /// <summary>
        /// Every gradient pick sends the top and bottom colours together as one pair.
        /// </summary>
        void gradientColourPicker_ColourSelected(object sender, EventArgs e)
        {
            ZuTitleEditorHelper.SharedHelper.SetTextGradientColours(gradientColourPicker.TopColor, gradientColourPicker.BottomColor);
        }

        #region Event handler for alignment buttons
        private void btnLeftAlign_Click(object sender, RoutedEventArgs e)
        {
            ZuTitleEditorHelper.SharedHelper.SetAlignment(ZuGraphics.HorizontalAlignment.Left);
            this.btnCentreAlign.Selected = false;
            this.btnRightAlign.Selected = false;
            this.btnLeftAlign.Selected = true;
        }

        private void btnCentreAlign_Click(object sender, RoutedEventArgs e)
        {
            ZuTitleEditorHelper.SharedHelper.SetAlignment(ZuGraphics.HorizontalAlignment.Center);
            this.btnCentreAlign.Selected = true;
            this.btnRightAlign.Selected = false;
            this.btnLeftAlign.Selected = false;
        }

        private void btnRightAlign_Click(object sender, RoutedEventArgs e)
        {
            if (ZuTitleEditorHelper.SharedHelper != null)
                ZuTitleEditorHelper.SharedHelper.SetAlignment(ZuGraphics.HorizontalAlignment.Right);

            this.btnCentreAlign.Selected = false;
            this.btnRightAlign.Selected = true;
            this.btnLeftAlign.Selected = false;
        }
        #endregion

        /// <summary>
        /// The helper receives the value as a float, while the text box shows it rounded by the "0"
        /// format: a value of 47.6 is sent as 47.6 but displayed as 48.
        /// </summary>
        private void sliderFontSize_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (ZuTitleEditorHelper.SharedHelper != null)
                ZuTitleEditorHelper.SharedHelper.SetFontSize((float)sliderFontSize.Value);

            tbFontSize.Text = sliderFontSize.Value.ToString("0");
        }

    }
}
