/*
 * Edits the outline and drop shadow of the text box selected in ZuTitleEditorHelper.SharedHelper.
 * When the control loads, LoadView hooks the colour pickers and sets the outline range. Setup then
 * copies the selected box's outline and shadow settings into the controls. While Setup writes, the
 * suspendUpdates flag stops most handlers from sending those same values back to the helper.
 * Checkboxes, sliders, pickers and the Shadow and Glow presets each push their changes through the
 * helper.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Xceed.Wpf.Toolkit;
using ZuGraphics;
using ZuiOSLib;

namespace PrideNix.Controls.TitlesTabs
{
    /// <summary>
    /// Interaction logic for ZuTitleFXTab.xaml
    /// </summary>
    public partial class ZuTitleFXTab : UserControl
    {
        /// <summary>
        /// Set by LoadView. Until then Setup leaves the controls untouched.
        /// </summary>
        bool isViewLoaded = false;
        /// <summary>
        /// True only while Setup fills the controls. Most handlers check it and skip their helper
        /// call.
        /// </summary>
        bool suspendUpdates = false;

        #region Constructor
        public ZuTitleFXTab()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(ZuTitleFXTab_Loaded);
        }

        void ZuTitleFXTab_Loaded(object sender, RoutedEventArgs e)
        {
            LoadView();
        }
        #endregion

        private void cpOutline_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color> e)
        {
        }

        private void cpShadow_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color> e)
        {
        }

        private void cpGlow_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color> e)
        {
        }

        /// <summary>
        /// Sends the outline width alone. The outline colour is sent by UpdateOutline and the
        /// outline checkbox handlers.
        /// </summary>
        private void sliderOutline_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (suspendUpdates == false)
            {
                ZuTitleEditorHelper.SharedHelper.SetOutlineSize((float)sliderOutline.Value);
            }
        }

        /// <summary>
        /// The outline width runs from 0 to 10, which covers the 2.0 and 0 that the outline
        /// checkbox writes.
        /// </summary>
        private void LoadView()
        {
            isViewLoaded = true;
            cpOutline.SelectedColorChanged += new RoutedPropertyChangedEventHandler<Nullable<Color>>(btnOutlineColour_HandleColorChanged);

            cpShadow.SelectedColorChanged += new RoutedPropertyChangedEventHandler<Nullable<Color>>(btnShadowColour_HandleColorChanged);
            sliderOutline.Minimum = 0;
            sliderOutline.Maximum = 10;
        }

        public void Setup()
        {
            if (ZuTitleEditorHelper.SharedHelper == null)
                return;

            var tb = ZuTitleEditorHelper.SharedHelper.SelectedTextbox;
            if (isViewLoaded)
            {
                // Raised before the controls are written and lowered after, so their change events
                // do not echo these values to the helper.
                suspendUpdates = true;
                cpOutline.SelectedColor = tb.OutlineColour.BaseColor;

                cpShadow.SelectedColor = tb.ShadowColour.BaseColor;

                // The outline checkbox is checked when the box has an outline.
                chkOutLineOff.IsChecked = tb.Outline;
                chkShadow.IsChecked = tb.DropShadow;

                sliderOutline.Value = tb.OutlineSize;
                sliderShadowSize.Value = tb.ShadowRadius;
                sliderShadowX.Value = tb.ShadowOffset.Width;
                sliderShadowY.Value = tb.ShadowOffset.Height;
                suspendUpdates = false;
            }
        }

        #region Event handlers for colour buttons

        /// <summary>
        /// This handler does not check suspendUpdates, so the shadow colour that Setup assigns is
        /// passed to SetShadowColor. A picker with no colour sends nothing.
        /// </summary>
        private void btnShadowColour_HandleColorChanged(object sender, EventArgs e)
        {
            if(cpShadow.SelectedColor.HasValue)
                ZuTitleEditorHelper.SharedHelper.SetShadowColor(new ZuColor(cpShadow.SelectedColor.Value));
        }

        private void btnOutlineColour_HandleColorChanged(object sender, EventArgs e)
        {
            UpdateOutline();
        }

        /// <summary>
        /// Sends width and colour together, taking the width from the outline slider. Nothing is
        /// sent while updates are suspended or when the picker has no colour.
        /// </summary>
        private void UpdateOutline()
        {
            if (!suspendUpdates)
            {
                if (cpOutline.SelectedColor.HasValue)
                {
                    ZuTitleEditorHelper.SharedHelper.SetOutlineParams((float)sliderOutline.Value, new ZuColor(cpOutline.SelectedColor.Value));
                }
            }
        }

        #endregion

        #region Event handlers for the settings sliders

        void sliderShadowX_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            UpdateShadowSize();
        }

        /// <summary>
        /// Sends the X and Y sliders as the shadow offset: X 5 and Y 5 give SizeF(5, 5).
        /// </summary>
        private void UpdateShadowSize()
        {
            if (!suspendUpdates)
            {
                ZuTitleEditorHelper.SharedHelper.SetShadowOffset(new SizeF(sliderShadowX.Value, sliderShadowY.Value));
            }
        }

        private void sliderShadowSize_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!suspendUpdates)
            {
                ZuTitleEditorHelper.SharedHelper.SetShadowBlur((float)sliderShadowSize.Value);
            }
        }
        #endregion

        #region Presets

        private void lblShadow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ShadowPreset();
        }
        /// <summary>
        /// Produces a drop shadow 5 right and 5 down with blur 6. The explicit calls make sure the
        /// helper gets these values even if the sliders already held them, because a slider raises
        /// ValueChanged only when its value changes.
        /// </summary>
        private void ShadowPreset()
        {
            chkShadow.IsChecked = true;
            sliderShadowX.Value = 5;
            sliderShadowY.Value = 5;
            sliderShadowSize.Value = 6;
            UpdateShadowSize();
            ZuTitleEditorHelper.SharedHelper.SetShadowBlur((float)sliderShadowSize.Value);
        }

        /// <summary>
        /// A glow is a shadow with zero offset and blur 10, so it spreads evenly around the text.
        /// btnGlow_Click repeats these same steps.
        /// </summary>
        private void lblGlow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            chkShadow.IsChecked = true;
            sliderShadowX.Value = 0;
            sliderShadowY.Value = 0;
            sliderShadowSize.Value = 10;
            UpdateShadowSize();
            ZuTitleEditorHelper.SharedHelper.SetShadowBlur((float)sliderShadowSize.Value);
        }

        /// <summary>
        /// Only moves the outline slider to 2. No helper call is made here.
        /// </summary>
        private void lblOutline_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            sliderOutline.Value = 2;
        }

        private void btnShadow_Click(object sender, RoutedEventArgs e)
        {
            ShadowPreset();
        }

        private void btnGlow_Click(object sender, RoutedEventArgs e)
        {
            chkShadow.IsChecked = true;
            sliderShadowX.Value = 0;
            sliderShadowY.Value = 0;
            sliderShadowSize.Value = 10;
            UpdateShadowSize();
            ZuTitleEditorHelper.SharedHelper.SetShadowBlur((float)sliderShadowSize.Value);
        }
        #endregion

        /// <summary>
        /// Checked and Unchecked both send the checkbox's current state, so the same SetShadow call
        /// covers both on and off.
        /// </summary>
        private void chkShadow_Checked(object sender, RoutedEventArgs e)
        {
            if (!suspendUpdates)
            {
                if (chkShadow.IsChecked.HasValue)
                {
                    ZuTitleEditorHelper.SharedHelper.SetShadow(chkShadow.IsChecked.Value);
                }
            }
        }

        /// <summary>
        /// Turning the outline on restores a width of 2, and turning it off sets 0. Both send width
        /// and colour together, but only when the picker has a colour.
        /// </summary>
        private void chkOutLineOff_Checked(object sender, RoutedEventArgs e)
        {
            if (!suspendUpdates)
            {
                this.sliderOutline.Value = 2.0;
                if (this.cpOutline.SelectedColor.HasValue)
                {
                    ZuTitleEditorHelper.SharedHelper.SetOutlineParams((float)sliderOutline.Value, new ZuColor(cpOutline.SelectedColor.Value));
                }
            }
        }

        private void chkOutLineOff_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!suspendUpdates)
            {
                this.sliderOutline.Value = 0;
                if (this.cpOutline.SelectedColor.HasValue)
                {
                    ZuTitleEditorHelper.SharedHelper.SetOutlineParams((float)sliderOutline.Value, new ZuColor(cpOutline.SelectedColor.Value));
                }
            }
        }

        private void chkShadow_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!suspendUpdates)
            {
                if (chkShadow.IsChecked.HasValue)
                {
                    ZuTitleEditorHelper.SharedHelper.SetShadow(chkShadow.IsChecked.Value);
                }
            }
        }

        private void cpOutline_SelectedColorChanged_1(object sender, RoutedPropertyChangedEventArgs<Nullable<Color>> e)
        {

        }
        private void cpShadow_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Nullable<Color>> e)
        {
        }
    }
}
