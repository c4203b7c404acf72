using System;

namespace ColorPicker
{
    /// <summary>
    /// Raised by ColorPickerCtrl when its colour changes; the colour itself is read from
    /// SelectedColor.
    /// </summary>
    public class ColourSelectEventArgs2 : EventArgs
    {
    }
}
