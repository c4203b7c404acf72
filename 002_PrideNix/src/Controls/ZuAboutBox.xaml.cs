/*
 * Fills the about box when it is built: a credits text passed through LC.gs, the licence name and
 * code when the product is registered, and a version label.
 */
using System.Windows.Controls;
using System.Windows;
using System;
using ZuiOSLib;

namespace PrideNix.Controls
{
    public partial class ZuAboutBox : UserControl
    {
        public ZuAboutBox()
        {
            InitializeComponent();

            tbCredits.Text = ZuiOSLib.LC.gs("Credits:" + System.Environment.NewLine + "The audio library includes various pieces of music created by Alex Sample & Jordan Example." + System.Environment.NewLine + "Aspect of video conversion use 'ffmpeg' which is available from http://www.ffmpeg.org." + System.Environment.NewLine + "Aspect of audio processign use SOX which is available from http://sox.sourceforge.net/");
            if (ZuRegistration.Registered)
            {
                // Networked installs show the network licence name and code instead of the
                // single-user ones; when not registered, both text boxes are left untouched.
                if (!ZuRegistration.NetworkedVersion)
                {
                    tbRegName.Text = ZuRegistration.LicencedTo;
                    tbRegCode.Text = ZuRegistration.RegCode;
                }
                else
                {
                    tbRegName.Text = ZuRegistration.NetworkLicencedTo;
                    tbRegCode.Text = ZuRegistration.NetworkCode;
                }
            }
            lblFullnameVersion.Content = "PrideNix M Version " + ZuRegistration.Version;
        }
    }
}
