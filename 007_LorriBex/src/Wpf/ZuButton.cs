using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace LorriBex
{
    /// <summary>
    /// WPF button of the main program: a rounded face holding an image or text. Selected marks the
    /// active choice of a group (the current tool, play while playing). Pop-ups added to
    /// registeredPopUps are closed by ClosePopUps, which the main window calls on every press.
    /// </summary>
    public class ZuButton : Button
    {
        public static readonly List<Popup> registeredPopUps = new List<Popup>();

        /// <summary>A pop-up under the mouse stays open, so a press inside it still reaches it.</summary>
        public static void ClosePopUps()
        {
            foreach (Popup p in registeredPopUps)
                if (!p.IsMouseOver) p.IsOpen = false;
        }

        public static readonly DependencyProperty SelectedProperty =
            DependencyProperty.Register("Selected", typeof(bool), typeof(ZuButton), new FrameworkPropertyMetadata(false));

        public bool Selected
        {
            get { return (bool)GetValue(SelectedProperty); }
            set { SetValue(SelectedProperty, value); }
        }

        public ZuButton()
        {
            Template = FaceTemplate();
            Background = new LinearGradientBrush(Color.FromRgb(250, 250, 250), Color.FromRgb(200, 200, 200), 90);
            BorderBrush = Brushes.Gray;
            BorderThickness = new Thickness(1);
            Padding = new Thickness(3);
        }

        static ControlTemplate faceTemplate;

        /// <summary>Border round a centred ContentPresenter; Selected, hover, press and disabled change the face.</summary>
        static ControlTemplate FaceTemplate()
        {
            if (faceTemplate != null) return faceTemplate;
            var bd = new FrameworkElementFactory(typeof(Border), "bd");
            bd.SetValue(Border.CornerRadiusProperty, new CornerRadius(5));
            bd.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            bd.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(BorderBrushProperty));
            bd.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(BorderThicknessProperty));
            bd.SetValue(Border.PaddingProperty, new TemplateBindingExtension(PaddingProperty));
            var cp = new FrameworkElementFactory(typeof(ContentPresenter));
            cp.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);
            cp.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
            bd.AppendChild(cp);
            var t = new ControlTemplate(typeof(ZuButton)) { VisualTree = bd };
            var selected = new Trigger { Property = SelectedProperty, Value = true };
            selected.Setters.Add(new Setter(Border.BorderBrushProperty, new SolidColorBrush(Color.FromRgb(30, 144, 255)), "bd"));
            selected.Setters.Add(new Setter(Border.BorderThicknessProperty, new Thickness(2), "bd"));
            t.Triggers.Add(selected);
            var over = new Trigger { Property = IsMouseOverProperty, Value = true };
            over.Setters.Add(new Setter(OpacityProperty, 0.85, "bd"));
            t.Triggers.Add(over);
            var pressed = new Trigger { Property = IsPressedProperty, Value = true };
            pressed.Setters.Add(new Setter(OpacityProperty, 0.65, "bd"));
            t.Triggers.Add(pressed);
            var disabled = new Trigger { Property = IsEnabledProperty, Value = false };
            disabled.Setters.Add(new Setter(OpacityProperty, 0.4));
            t.Triggers.Add(disabled);
            t.Seal();
            return faceTemplate = t;
        }
    }

    /// <summary>A ZuButton with no face of its own: only its content shows, framed while Selected.</summary>
    public class ZuBlankButton : ZuButton
    {
        public ZuBlankButton()
        {
            Background = Brushes.Transparent;
            BorderBrush = Brushes.Transparent;
        }
    }
}
