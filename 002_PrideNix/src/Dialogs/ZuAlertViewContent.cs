namespace PrideNix.Dialogs
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using ZuiOSLib;
    using System.ComponentModel;
    using LorriBex;

    public class ZuAlertViewContent : UserControl
    {
        /// <summary>
        /// Fires when the OK button is pressed on the alert dialog window.
        /// </summary>
        public event EventHandler<CancelEventArgs> OKClicked;

        /// <summary>
        /// Fires when the Cancel button is pressed on the alert dialog window.
        /// </summary>
        public event EventHandler<CancelEventArgs> CancelClicked;

        public override void BeginInit()
        {
            // Loaded is hooked in BeginInit so the handler is in place before the control is
            // loaded.
            Loaded += OnLoaded;

            base.BeginInit();
        }

        void OnLoaded(Object sender, RoutedEventArgs e)
        {
            // The cast requires the control to be hosted in a ZuAlertView.
            ZuAlertView wnd = (ZuAlertView)Window.GetWindow(this);
            // The handlers subscribed at this moment are copied to the window. Handlers added
            // later are not forwarded.
            wnd.OKBtnClicked += OKClicked;
            wnd.CancelBtnClicked += CancelClicked;
        }
    }
}
