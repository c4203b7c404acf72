namespace PrideNix.Dialogs
{
    using System.Windows;
    using System.Windows.Input;

    using ZuiOSLib;

    /// <summary>
    /// Captures short cut keys for the program.
    /// </summary>
    public partial class dlgCaptureShortCutKey : Window
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="key"></param>
        public dlgCaptureShortCutKey(ZuShortCutKey key)
        {
            InitializeComponent();
            // The dialog finishes on the preview key-up, so the first key released decides the
            // capture. The KeyUp handler does nothing.
            PreviewKeyUp += new KeyEventHandler(DlgCaptureShortCutKey_PreviewKeyUp);
            KeyUp += new KeyEventHandler(DlgCaptureShortCutKey_KeyUp);

            // Action and mode are copied from the passed key, so the captured key keeps them. Only
            // the key code and modifiers come from the keystroke.
            _action = key.action;
            _modes = key.ShortCutKeyMode;
        }

        /// <summary>
        /// KeyUp.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DlgCaptureShortCutKey_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }

        /// <summary>
        /// The key captured by the dlg.
        /// </summary>
        public ZuShortCutKey Key
        {
            get
            {
                return key;
            }
        }

        /// <summary>
        /// PreviewKeyUp.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DlgCaptureShortCutKey_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            int tk = (int)e.Key;
            // Modifiers are read from the keyboard state at release time, so Shift or Control must
            // still be held when the main key is released. Alt is not recorded.
            key = new ZuShortCutKey(tk, (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift, (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control, _action, _modes);

            // A true DialogResult tells the ShowDialog caller that Key is set. Key stays null when
            // the dialog is cancelled.
            this.DialogResult = true;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        ShortCutKeyActions _action;
        ShortCutKeyModes _modes;
        ZuiOSLib.ZuShortCutKey key = null;

    }
}
