// Stands in for the ColorFont font-and-colour dialog (not served here): hands on to the
// framework's font dialog, converting WPF font settings (sizes in device-independent units)
// to and from it.
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using Forms = System.Windows.Forms;
using Drawing = System.Drawing;

namespace ColorFont
{
    public class FontInfo
    {
        /// <summary>stretch is taken as callers pass it; the font dialog has no stretch, so it is not kept.</summary>
        public FontInfo(FontFamily family, double size, FontStyle style, FontStretch stretch, FontWeight weight, SolidColorBrush brushColor)
        {
            Family = family;
            Size = size;
            Style = style;
            Weight = weight;
            BrushColor = brushColor;
        }

        public FontFamily Family { get; private set; }
        public double Size { get; private set; }
        public FontStyle Style { get; private set; }
        public FontWeight Weight { get; private set; }
        public SolidColorBrush BrushColor { get; private set; }
    }

    public class ColorFontDialog
    {
        public Window Owner { get; set; }

        /// <summary>The font shown first; after ShowDialog returned true, the one chosen.</summary>
        public FontInfo Font { get; set; }

        public bool? ShowDialog()
        {
            using (var d = new Forms.FontDialog { ShowColor = true })
            {
                if (Font != null)
                {
                    var style = (Font.Weight >= FontWeights.SemiBold ? Drawing.FontStyle.Bold : 0)
                              | (Font.Style != FontStyles.Normal ? Drawing.FontStyle.Italic : 0);
                    d.Font = new Drawing.Font(Font.Family.Source, (float)Font.Size, style, Drawing.GraphicsUnit.Pixel);
                    if (Font.BrushColor != null)
                    {
                        Color c = Font.BrushColor.Color;
                        d.Color = Drawing.Color.FromArgb(c.A, c.R, c.G, c.B);
                    }
                }
                var owner = Owner == null ? null : new OwnerWindow(new WindowInteropHelper(Owner).Handle);
                if (d.ShowDialog(owner) != Forms.DialogResult.OK) return false;
                Drawing.Font f = d.Font;
                Font = new FontInfo(new FontFamily(f.FontFamily.Name), f.SizeInPoints * 96 / 72,
                    f.Italic ? FontStyles.Italic : FontStyles.Normal, FontStretches.Normal,
                    f.Bold ? FontWeights.Bold : FontWeights.Normal,
                    new SolidColorBrush(Color.FromArgb(d.Color.A, d.Color.R, d.Color.G, d.Color.B)));
                return true;
            }
        }

        sealed class OwnerWindow : Forms.IWin32Window
        {
            public OwnerWindow(IntPtr handle)
            {
                Handle = handle;
            }

            public IntPtr Handle { get; private set; }
        }
    }
}
