using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LorriBex
{
    /// <summary>Rounded panel with a raised (bevelled) edge round its one child.</summary>
    public class ZuBevelledPanel : Border
    {
        public ZuBevelledPanel()
        {
            CornerRadius = new CornerRadius(8);
            BorderThickness = new Thickness(2);
            BorderBrush = new LinearGradientBrush(Colors.White, Color.FromRgb(120, 120, 120), 90);
            Background = new LinearGradientBrush(Color.FromRgb(235, 235, 235), Color.FromRgb(205, 205, 205), 90);
            Padding = new Thickness(4);
        }
    }

    /// <summary>Dark rounded panel that holds the play controls over the film.</summary>
    public class ZuPlayPanel : Border
    {
        public ZuPlayPanel()
        {
            CornerRadius = new CornerRadius(10);
            Background = new SolidColorBrush(Color.FromArgb(170, 30, 30, 30));
            Padding = new Thickness(6, 3, 6, 3);
        }
    }
}
