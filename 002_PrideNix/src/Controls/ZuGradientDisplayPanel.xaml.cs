/*
 * Shows a two-color gradient swatch, linear top-to-bottom or radial, whose colors are edited
 * through two color pickers. The picker handlers overwrite the topColor and bottomColor fields and
 * then call UpdateBackground, which reads those fields together with the GradientMode dependency
 * property to recolor or replace the panel's brush. ColourSelected is raised with null arguments
 * after every picker change and on a mouse press on the swatch, while Selected only toggles a red
 * border.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ZuGraphics;

namespace PrideNix.Controls
{
    /// <summary>
    /// Interaction logic for ZuGradientDisplayPanel.xaml
    /// </summary>
    public partial class ZuGradientDisplayPanel : UserControl
    {
        public enum GradientModes
        {
            Linear = 0,
            Radial,
        };

        //Properties
        public static readonly DependencyProperty GradientModeProperty =
            DependencyProperty.Register("GradientMode", typeof(GradientModes), typeof(ZuGradientDisplayPanel), new UIPropertyMetadata(GradientModes.Linear, OnGradientModeChanged));

        /// <summary>
        /// WPF calls this only when the property's effective value changes; it casts d back to the
        /// panel so the panel can redraw.
        /// </summary>
        private static void OnGradientModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ZuGradientDisplayPanel)d).UpdateBackground();
        }

        ZuColor topColor = ZuColor.Blue;
        public ZuColor TopColor
        {
            get { return topColor; }
            // Stores the color and pushes its BaseColor to the picker; the setter itself does not
            // call UpdateBackground, so the swatch changes only if the picker's change handler
            // runs.
            set { topColor = value; topColorPicker.SelectedColor = value.BaseColor; }
        }

        ZuColor bottomColor = ZuColor.White;
        public event EventHandler ColourSelected;

        public ZuColor BottomColor
        {
            get { return bottomColor; }
            set { bottomColor = value; bottomColorPicker.SelectedColor = value.BaseColor; }
        }

        bool selected = false;
        public bool Selected
        {
            get { return selected; }
            set
            {
                selected = value;
                if (selected)
                {
                    gradientPanel.BorderBrush = Brushes.Red;
                    gradientPanel.BorderThickness = new Thickness(1);
                }
                else
                {
                    // Deselecting only zeroes the thickness; the brush stays red.
                    gradientPanel.BorderThickness = new Thickness(0);
                }
            }
        }

        public GradientModes GradientMode
        {
            get { return (GradientModes)GetValue(GradientModeProperty); }
            // Values set by binding, style or XAML go straight through SetValue; the change
            // callback redraws the background for them as well.
            set
            {
                // Calling UpdateBackground here redraws even when the new value equals the old
                // one, and in that case the change callback does not fire.
                SetValue(GradientModeProperty, value);
                UpdateBackground();
            }
        }

        //Constructor
        public ZuGradientDisplayPanel()
        {
            InitializeComponent();
            UpdateBackground();
        }

        void UpdateBackground()
        {
            if (!(gradientPanel is UIElement) || gradientPanel == null)
            {
                return;
            }
            if (GradientMode == GradientModes.Linear)
            {
                // An existing brush of the right type is reused, and only its two stops are
                // recolored; switching from Radial to Linear replaces the brush with a new one.
                if (!((gradientPanel.Background) is LinearGradientBrush))
                {
                    // Points (0,0) and (0,1) are in the brush's default bounding-box-relative
                    // units, so the top color sits at the top edge and the bottom color at the
                    // bottom edge.
                    gradientPanel.Background = new LinearGradientBrush(topColor.BaseColor, bottomColor.BaseColor, new Point(0, 0), new Point(0, 1));
                }
                ((LinearGradientBrush)gradientPanel.Background).GradientStops[0].Color = topColor.BaseColor;
                ((LinearGradientBrush)gradientPanel.Background).GradientStops[1].Color = bottomColor.BaseColor;
            }
            else if (GradientMode == GradientModes.Radial)
            {
                if (!((gradientPanel.Background) is RadialGradientBrush))
                {
                    // In radial mode the top color fills the centre and the bottom color the outer
                    // edge.
                    gradientPanel.Background = new RadialGradientBrush(topColor.BaseColor, bottomColor.BaseColor);
                }
                else
                {
                    ((RadialGradientBrush)gradientPanel.Background).GradientStops[0].Color = topColor.BaseColor;
                    ((RadialGradientBrush)gradientPanel.Background).GradientStops[1].Color = bottomColor.BaseColor;
                }
            }
        }

        private void topColorPicker_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color?> e)
        {
            // A null selection keeps the previous color, yet the swatch is still redrawn and
            // ColourSelected is still raised.
            if (e.NewValue.HasValue)
            {
                topColor = new ZuColor(e.NewValue.Value);
            }
            UpdateBackground();
            if (ColourSelected != null)
                ColourSelected(this, null);
        }

        private void bottomColorPicker_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color?> e)
        {
            if (e.NewValue.HasValue)
            {
                bottomColor = new ZuColor(e.NewValue.Value);
            }
            UpdateBackground();
            if (ColourSelected != null)
                ColourSelected(this, null);
        }

        private void gradientPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (ColourSelected != null)
                ColourSelected(this, null);
        }
    }
}
