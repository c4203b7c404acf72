/*
 * Lets the user pick the entrance or exit effect of a title and how many frames it lasts. Setup
 * records which end it edits, selects the given effect, sizes the speed slider from the title's
 * duration and hooks the effect list. Later changes in the list or the slider are sent to
 * ZuTitleEditorHelper.SharedHelper for that same end.
 */
using System.Windows;
using System.Windows.Controls;
using LorriBex;
using ZuGraphics;
using ZuiOSLib;

namespace PrideNix.Controls.TitlesTabs
{
    /// <summary>
    /// Interaction logic for ZuTitleEntranceExitControls.xaml
    /// </summary>
    public partial class ZuTitleEntranceExitControls : UserControl
    {
        ZuTitleEditorHelper.TitleEffectLocation effectLocation;

        #region Constructor
        public ZuTitleEntranceExitControls()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(ZuTitleEntranceExitControls_Loaded);
        }

        void ZuTitleEntranceExitControls_Loaded(object sender, RoutedEventArgs e)
        {
            this.titleTransitionsList.RefreshList();
        }

        /// <summary>
        /// effect and framecount are the current values for the end named by location, and both
        /// later handlers reuse that location.
        /// </summary>
        public void Setup(ZuTitle.TitleEffects effect, int framecount, ZuTitleEditorHelper.TitleEffectLocation location)
        {
            this.effectLocation = location;

            if (this.titleTransitionsList != null)
            {
                this.titleTransitionsList.SelectEffect(effect);
            }
            if (this.slideTitleTransitionSpeed != null)
            {
                int duration = 0;
                // The slider's maximum is the title's duration minus the frame count of the other
                // end's effect. For IN, a 100-frame title with a 20-frame fade-out allows up to 80
                // frames, and the slider never goes below 5.
                if (location == ZuTitleEditorHelper.TitleEffectLocation.IN)
                    duration = ZuTitleEditorHelper.SharedHelper.TheTitle.FadeOutFrameCount;
                else
                    duration = ZuTitleEditorHelper.SharedHelper.TheTitle.FadeInFrameCount;

                this.slideTitleTransitionSpeed.Maximum = (ZuTitleEditorHelper.SharedHelper.TheTitle.Duration - duration);
                this.slideTitleTransitionSpeed.Minimum = 5;
                this.slideTitleTransitionSpeed.Value = framecount;
            }

            this.titleTransitionsList.SelectionChanged += (sender, e) =>
                {
                    ZuTitleEditorHelper.SharedHelper.SetTitleEffect(this.effectLocation, this.titleTransitionsList.SelectedEffect);
                };
        }
        #endregion

        private void sliderAnimationSpeed_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (ZuTitleEditorHelper.SharedHelper != null)
                ZuTitleEditorHelper.SharedHelper.SetTitleEffectSpeed(this.effectLocation, (float)this.slideTitleTransitionSpeed.Value);
        }
    }
}
