/*
 * Hosts a two-tab control whose content views and icons are paired by index: tab 0 is the chroma
 * tab and tab 1 the drawing tools. Switching tabs sets the whole-clip action button to effects
 * mode for tab 0 and to paint mode otherwise. The apply button asks the project to apply its last
 * whole-clip action to the current clip.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PrideNix.Controls.CapturedImageTabs;
using ZuiOSLib;
using ZuGraphics;


namespace PrideNix.Controls
{
	/// <summary>
	/// Interaction logic for ZuCapturedImageTab.xaml
	/// </summary>
    public partial class ZuCapturedImageTab : UserControl
	{
		public ZuCapturedImageTab ()
		{
			this.InitializeComponent();

            // Views and images are added in the same order, so index i in one list matches index i
            // in the other.
            tabCtrl.TabContentViews = new System.Collections.Generic.List<UserControl>();
            tabCtrl.TabContentViews.Add(new ZuChromaTab());
            tabCtrl.TabContentViews.Add(new ZuChromaDrawingTools());

            tabCtrl.CurTabIndex = 0;

            tabCtrl.TabImages = new System.Collections.Generic.List<ZuImage>();
            tabCtrl.TabImages.Add(LocalizeTools.SmallChromaTab);
            tabCtrl.TabImages.Add(LocalizeTools.RubberTab);
            ZuHelpOverlay.SetupToolTips(((Grid)this.Content));
            // Starts in Effects mode to match tab 0, which is selected above.
            wholeClipActionBtn.SetWholeClipActionDisplayMode(PrideNixProject.WholeClipActionDisplayMode.Effects);
            tabCtrl.TabChanged += TabCtrl_TabChanged;
            this.Loaded += ZuCapturedImageTab_Loaded;
        }

        void ZuCapturedImageTab_Loaded(object sender, RoutedEventArgs e)
        {
        }

        void TabCtrl_TabChanged(object sender, EventArgs e)
        {
            if (wholeClipActionBtn != null)
            {
                // Any tab index other than 0 selects Paint mode.
                if (tabCtrl.CurTabIndex == 0)
                {
                    wholeClipActionBtn.SetWholeClipActionDisplayMode(PrideNixProject.WholeClipActionDisplayMode.Effects);
                }
                else
                {
                    wholeClipActionBtn.SetWholeClipActionDisplayMode(PrideNixProject.WholeClipActionDisplayMode.Paint);
                }
            }
        }

        private void btnApplyToWholeClip_Click(object sender, RoutedEventArgs e)
        {
            PrideNixProject.theProject.ApplyLastWholeClipActionToCurrentClip();
        }
        
	}
}
