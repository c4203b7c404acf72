using System.Drawing;
using System.Windows.Forms;

namespace ColorPicker
{
    /// <summary>
    /// A ListBox of boxed Color items, each drawn as a swatch; the selected one is framed.
    /// </summary>
    public class ColorListBox : ListBox
    {
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            if (e.Index < 0 || e.Index >= Items.Count)
                return;
            e.DrawBackground();
            Rectangle r = Rectangle.Inflate(e.Bounds, -2, -2);
            using (SolidBrush brush = new SolidBrush((Color)Items[e.Index]))
                e.Graphics.FillRectangle(brush, r);
            e.Graphics.DrawRectangle((e.State & DrawItemState.Selected) != 0 ? Pens.Black : Pens.Gray, r.X, r.Y, r.Width - 1, r.Height - 1);
        }

        /// <summary>
        /// Selects the item with the same ARGB value, or else the nearest one, so a colour from
        /// the editor always finds its place in the list.
        /// </summary>
        public void SelectColor(Color colour)
        {
            int best = -1, bestDist = int.MaxValue;
            for (int i = 0; i < Items.Count; i++)
            {
                Color c = (Color)Items[i];
                int dr = c.R - colour.R, dg = c.G - colour.G, db = c.B - colour.B, da = c.A - colour.A;
                int dist = dr * dr + dg * dg + db * db + da * da;
                if (dist < bestDist)
                {
                    best = i;
                    bestDist = dist;
                }
            }
            if (best >= 0)
                SelectedIndex = best;
        }
    }
}
