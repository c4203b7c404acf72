/*
 * Pairs two colour pickers, fill and brush, and exposes their choices both as properties and as
 * colour getters on the current project. The getters are attached inside the SetProjectDelegates
 * handler, so each time that event is raised they are added to whatever project theProject then
 * holds. They read the pickers at call time rather than caching a colour. Choosing a colour in
 * either picker paints the other picker's background with it, and the flip button swaps the two
 * selections.
 */
using System;
using ZuiOSLib;
using ZuGraphics;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;

namespace PrideNix.Controls
{
    public partial class ZuSimpleColorPicker : UserControl
    {
        public ZuSimpleColorPicker()
        {
            InitializeComponent();
            this.fillColorPicker.AvailableColorsHeader = LC.gs("_Available_Colours");
            this.brushColourPicker.AvailableColorsHeader = LC.gs("_Available_Colours");

            this.fillColorPicker.StandardColorsHeader = LC.gs("_Standard_Colours");
            this.brushColourPicker.StandardColorsHeader = LC.gs("_Standard_Colours");

            PrideNixProject.SetProjectDelegates += delegate(object sender, EventArgs e)
            {
                PrideNixProject.theProject.GetBrushBackgroundColor += () =>
                {
                    // Off the UI thread the picker cannot be read, so a fixed fallback colour is
                    // returned. The UI thread path returns the same fallback when nothing is selected.
                    if (this.Dispatcher.CheckAccess() && this.fillColorPicker.SelectedColor.HasValue)
                    {
                        return new ZuColor(this.fillColorPicker.SelectedColor.Value);
                    }
                    else
                    {
                        return ZuColor.Yellow;
                    }
                };

                // Mirrors the background getter: it returns the brush picker's colour on the UI
                // thread and red otherwise.
                PrideNixProject.theProject.GetBrushForegroundColor += () =>
                {
                    if (this.Dispatcher.CheckAccess() && this.brushColourPicker.SelectedColor.HasValue)
                    {
                        return new ZuColor(this.brushColourPicker.SelectedColor.Value);
                    }
                    else
                    {
                        return ZuColor.Red;
                    }
                };
            };
        }

        /// <summary>
        /// Fires for the fill picker but paints the brush picker. The null check covers a change
        /// raised before the brush picker field has been assigned.
        /// </summary>
        private void fillPicker_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color?> e)
        {
            if (this.brushColourPicker != null)
            {
                if (e.NewValue.HasValue)
                {
                    this.brushColourPicker.Background = new SolidColorBrush((Color)e.NewValue.Value);
                }
            }
        }

        /// <summary>
        /// The reverse of the fill handler: a brush selection paints the fill picker's background,
        /// with the same null guard.
        /// </summary>
        private void linePicker_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color?> e)
        {
            if (this.fillColorPicker != null)
            {
                if (e.NewValue.HasValue)
                {
                    this.fillColorPicker.Background = new SolidColorBrush((Color)e.NewValue.Value);
                }
            }
        }

        /// <summary>
        /// Reads the fill picker and falls back to red when it has no selection. The setter writes
        /// the colour's BaseColor into that same picker.
        /// </summary>
        public ZuColor ForeColor
        {
            get
            {
                if (this.fillColorPicker.SelectedColor.HasValue)
                {
                    return new ZuColor(this.fillColorPicker.SelectedColor.Value);
                }
                return ZuColor.Red;
            }
            set
            {
                this.fillColorPicker.SelectedColor = value.BaseColor;
            }
        }
        /// <summary>
        /// Reads the brush picker and falls back to yellow when it has no selection.
        /// </summary>
        public ZuColor BackColor
        {
            get
            {
                if (this.brushColourPicker.SelectedColor.HasValue)
                {
                    return new ZuColor(this.brushColourPicker.SelectedColor.Value);
                }
                return ZuColor.Yellow;
            }
            set
            {
                this.brushColourPicker.SelectedColor = value.BaseColor;
            }
        }

        /// <summary>
        /// Swaps only when fill has a selection, and brush may be empty. With fill blue and brush
        /// empty, the result is fill empty and brush blue. With fill empty, nothing changes even if
        /// brush has a colour.
        /// </summary>
        private void btnFlipColours_Click(object sender, RoutedEventArgs e)
        {
            if (this.fillColorPicker.SelectedColor.HasValue)
            {
                Color tempColor = this.fillColorPicker.SelectedColor.Value;
                this.fillColorPicker.SelectedColor = this.brushColourPicker.SelectedColor;
                this.brushColourPicker.SelectedColor = tempColor;
            }
        }
    }


}
