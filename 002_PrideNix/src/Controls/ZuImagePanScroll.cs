/*
 * A ScrollViewer subclass that adds a private full-screen flag and a public UpdateAspectRatio
 * method.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using ZuGraphics;
using NAudio.Wave;

namespace PrideNix.Controls
{
    public class ZuImagePanScroll : ScrollViewer
    {
        bool InFullScreenMode = false;

        public void UpdateAspectRatio()
        {
        }

    }

}
