using System;
using System.Drawing;

namespace ZuiOSLib
{
    public partial class InterfaceSettings
    {
        /// <summary>The film view's guide grid, kept with the settings.</summary>
        public GridSetup GridSettings;

        /// <summary>
        /// A grid of numRows by numCol cells in perspective: its base is BaseWidth of the view's
        /// width, its top TopWidth, and it rises GridHeight of the view's height from the bottom,
        /// all fractions, centred. Above puts it over the video track VideoTrackIndex, else under.
        /// </summary>
        [Serializable]
        public class GridSetup
        {
            public bool DisplayGrid = true;
            public bool Above = true;
            public bool DrawOnExport;
            public int VideoTrackIndex;
            public int numCol = 5;
            public int numRows = 5;
            public float TopWidth = 1;
            public float BaseWidth = 1;
            public float GridHeight = 1;
            bool changed = true;

            /// <summary>Changed since the film view last drew it.</summary>
            public bool MarkedAsChanged { get { return changed; } }
            public void MarkAsChanged() { changed = true; }
            public void MarkAsDrawn() { changed = false; }
        }
    }

    public partial class PrideNixProject
    {
        public enum GridPresets { Five_segment, Thirds }

        /// <summary>Five_segment: a floor of five by five going back to half the width. Thirds: the flat three by three.</summary>
        public static InterfaceSettings.GridSetup GetPresetGridSetup(GridPresets preset)
        {
            if (preset == GridPresets.Thirds)
                return new InterfaceSettings.GridSetup { numCol = 3, numRows = 3 };
            return new InterfaceSettings.GridSetup { numCol = 5, numRows = 5, TopWidth = 0.5f, GridHeight = 0.5f };
        }

        /// <summary>The settings' grid drawn at the size, or null when there is none to show.</summary>
        public global::ZuGraphics.CachedGraphics GetCurrentGridImage(global::ZuGraphics.SizeF size)
        {
            InterfaceSettings.GridSetup gs = theInterfaceSettings.GridSettings;
            int w = (int)size.Width, h = (int)size.Height;
            if (gs == null || !gs.DisplayGrid || w <= 0 || h <= 0 || gs.numCol < 1 || gs.numRows < 1)
                return null;
            Bitmap img = new Bitmap(w, h);
            float bottom = h - 1, top = h - 1 - gs.GridHeight * (h - 1);
            Func<float, float, PointF> at = (col, row) =>
            {
                float y = top + (bottom - top) * row, half = (gs.TopWidth + (gs.BaseWidth - gs.TopWidth) * row) * (w - 1) / 2;
                return new PointF((w - 1) / 2f - half + 2 * half * col, y);
            };
            using (Graphics g = Graphics.FromImage(img))
            using (Pen pen = new Pen(Color.FromArgb(200, Color.White), 1))
            {
                for (int r = 0; r <= gs.numRows; r++)
                    g.DrawLine(pen, at(0, r / (float)gs.numRows), at(1, r / (float)gs.numRows));
                for (int c = 0; c <= gs.numCol; c++)
                    g.DrawLine(pen, at(c / (float)gs.numCol, 0), at(c / (float)gs.numCol, 1));
            }
            return new global::ZuGraphics.CachedGraphics(new global::ZuGraphics.ZuImage(img));
        }

        /// <summary>
        /// With DrawOnExport, output frames get the grid where the film view shows it: under its
        /// track, or over it (under the track drawn next). slot is the track about to be drawn, -1
        /// once all are.
        /// </summary>
        internal void DrawGridOnExport(Graphics g, Rectangle rect, int slot)
        {
            InterfaceSettings.GridSetup gs = theInterfaceSettings.GridSettings;
            if (gs == null || !gs.DrawOnExport || slot != (gs.Above ? gs.VideoTrackIndex - 1 : gs.VideoTrackIndex))
                return;
            Bitmap grid = (global::ZuGraphics.ZuImage)GetCurrentGridImage(new global::ZuGraphics.SizeF(rect.Width, rect.Height));
            if (grid != null)
                using (grid)
                    g.DrawImage(grid, rect);
        }
    }
}
