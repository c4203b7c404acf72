using System.Windows;
using System.Windows.Controls;
using ZuGraphics;

namespace ZuiOSLib
{
    /// <summary>
    /// One image layer of the film view. Mapping takes image points to the view, InvertedMapping
    /// back; DisplayScale is the view pixels per image pixel. ZPosition orders the layers.
    /// </summary>
    public class ZuDisplayLayer : Image
    {
        public ZuMatrix Mapping { get; set; }
        public ZuMatrix InvertedMapping { get; set; }
        public double DisplayScale { get; set; } = 1;

        public int ZPosition
        {
            get { return Panel.GetZIndex(this); }
            set { Panel.SetZIndex(this, value); }
        }

        public bool Hidden
        {
            get { return Visibility != Visibility.Visible; }
            set { Visibility = value ? Visibility.Hidden : Visibility.Visible; }
        }

        /// <summary>The shown image's size; Empty when there is none.</summary>
        public SizeF Size
        {
            get { return Source == null ? SizeF.Empty : new SizeF(Source.Width, Source.Height); }
        }
    }
}
