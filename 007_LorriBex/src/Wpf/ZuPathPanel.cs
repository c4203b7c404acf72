using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ZuGraphics;

namespace LorriBex
{
    /// <summary>
    /// Content control drawn as ControlPath filled with a top-to-bottom gradient, with an optional
    /// inner glow along its edge; the content sits on top. Subclasses reshape it in
    /// OnRenderSizeChanged.
    /// </summary>
    public class ZuPathPanel : ContentControl
    {
        ZuPath controlPath;

        public ZuPath ControlPath
        {
            get { return controlPath; }
            set { controlPath = value; InvalidateVisual(); }
        }

        public ZuColor BackgroundTopColor { get; set; } = new ZuColor(Color.FromRgb(215, 215, 215));
        public ZuColor BackgroundBottomColor { get; set; } = new ZuColor(Color.FromRgb(127, 127, 127));
        public bool UseInnerGlow { get; set; } = true;

        public void UpdateDisplay()
        {
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            if (controlPath == null) return;
            Geometry g = controlPath.basePathGeom;
            var fill = new LinearGradientBrush(BackgroundTopColor.BaseColor, BackgroundBottomColor.BaseColor, 90);
            dc.DrawGeometry(fill, new Pen(new SolidColorBrush(Color.FromRgb(90, 90, 90)), 1), g);
            if (UseInnerGlow)
            {
                // A wide pen clipped to the shape leaves a soft light band inside its edge only.
                dc.PushClip(g);
                dc.DrawGeometry(null, new Pen(new SolidColorBrush(Color.FromArgb(110, 255, 255, 255)), 8), g);
                dc.Pop();
            }
        }
    }
}
