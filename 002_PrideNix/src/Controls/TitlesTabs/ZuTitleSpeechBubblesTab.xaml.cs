/*
 * Code-behind for a speech bubble tab that forwards flip clicks and shadow slider changes to the
 * shared title editor helper. Setup copies the selected text box's bubble shadow size into the
 * slider.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZuiOSLib;
using ZuiX3D;

namespace PrideNix.Controls.TitlesTabs
{
    /// <summary>
    /// Interaction logic for ZuTitleSpeechBubblesTab.xaml
    /// </summary>
    public partial class ZuTitleSpeechBubblesTab : UserControl
    {
        public ZuTitleSpeechBubblesTab()
        {
            InitializeComponent();

            this.Loaded += ZuTitleSpeechBubblesTab_Loaded;
        }
        void ZuTitleSpeechBubblesTab_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void imgTest_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        public void SelectSpeechBubble(int indx)
        {
        }
        
        /// <summary>
        /// With no selected text box or no bubble, the slider keeps its value. Setting Value can
        /// raise ValueChanged, which writes the same size back through the helper.
        /// </summary>
        public void Setup()
        {
            var selTxtbox = ZuTitleEditorHelper.SharedHelper.SelectedTextbox;
            if (selTxtbox != null && selTxtbox.SpeechBubble != null)
            {
                sliderShadow.Value = selTxtbox.SpeechBubble.ShadowSize;
            }
        }

        private void btnFlipHorizontally_Click(object sender, RoutedEventArgs e)
        {
            ZuTitleEditorHelper.SharedHelper.FlipSpeechBubbleHorizontally();
        }

        private void btnFlipVertically_Click(object sender, RoutedEventArgs e)
        {
            ZuTitleEditorHelper.SharedHelper.FlipSpeechBubbleVertically();
        }

        private void btnFlipVertically_Copy_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// The slider's double value is narrowed to float for the helper.
        /// </summary>
        private void sliderShadow_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            ZuTitleEditorHelper.SharedHelper.SetSpeechBubbleShadowSize((float)e.NewValue);
        }
    }
}
