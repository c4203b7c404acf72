/*
 * Declares an empty class whose only member is a parameterless constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace PrideNix.Controls.Settings
{
    public class ZuCameraSelection
    {
        public ZuCameraSelection()
        {
        }
    }
}
