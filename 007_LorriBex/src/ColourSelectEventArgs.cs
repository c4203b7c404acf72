using System;
using System.Drawing;
using System.Windows.Forms;

namespace LorriBex
{
    /// <summary>
    /// The colour picked in a ColourPicker and the mouse button it was picked with.
    /// </summary>
    public class ColourSelectEventArgs : EventArgs
    {
        public ColourSelectEventArgs(Color colour, MouseButtons button)
        {
            SelectedColour = colour;
            MouseButton = button;
        }

        public Color SelectedColour { get; set; }
        public MouseButtons MouseButton { get; private set; }
    }
}
