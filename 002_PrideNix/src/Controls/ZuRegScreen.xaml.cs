/*
 * Drives the registration dialog. On load it reads the shared ZuRegistration state to pick one of
 * three layouts: an upgrade prompt, a days-left countdown, or an expired-licence notice. While the
 * user types, it keeps the code box in dash-separated groups of five, and it sends the code and
 * name to ZuWebActivationClient asynchronously. Results leave the control only through its three
 * events, so the host decides whether to close, continue the trial or quit. The spinner is shown
 * before the web call and hidden by each of the three result handlers.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.Win32;
using System.Windows.Media.Animation;
using System.Diagnostics;

using ZuiOSLib;


namespace PrideNix.Controls
{
    /// <summary>
    /// Interaction logic for ZuRegScreen.xaml
    /// </summary>
    public partial class ZuRegScreen : UserControl
    {
        /// <summary>
        /// Raised with null event args after the web check succeeds and the activation has been
        /// recorded.
        /// </summary>
        public event EventHandler RegistrationSuccessful;
        /// <summary>
        /// Raised when the user continues without activating, and also by Cancel when the user is
        /// registered.
        /// </summary>
        public event EventHandler ContinueTrial;
        /// <summary>
        /// Raised by Cancel only while unregistered.
        /// </summary>
        public event EventHandler CancelAndQuit;

        public ZuRegScreen()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(ZuRegScreen_Loaded);
        }

        void ZuRegScreen_Loaded(object sender, RoutedEventArgs e)
        {
            if (ZuRegistration.Registered)
            {
                // Picks the upgrade layout for a registered copy that is networked, has no expiry,
                // or expires 8 or more days from now. An expiry 5 days away fails the last test
                // and falls through to the countdown below.
                if(ZuRegistration.NetworkedVersion || ZuRegistration.ExpiryDate == null || !((ZuRegistration.ExpiryDate.Value - DateTime.Now).TotalDays < 8))
                {
                    lblTitle.Content = ZuiOSLib.LocalizeTools.GetString("EnterUpgradeCodeBelow");
                    lblTrialDaysLeft.Visibility = Visibility.Hidden;
                    rbContinueNow.IsEnabled = false;
                    rbRegister.IsEnabled = true;
                    rbRegister.Content = "Upgrade";
                    tbRegisteredTo.Text = ZuRegistration.LicencedTo;
                    return;
                }
            }

            // Reached when unregistered, or when registered with an expiry under 8 days away; the
            // count comes from the trial or the licence respectively.
            int daysLeft = 0;
            if (!ZuRegistration.Registered)
            { daysLeft = ZuRegistration.TrialDaysLeft(); }
            else
            { daysLeft = ZuRegistration.LicenceDaysLeft(); }

            // Negative counts from a date already passed are clamped, so any count of zero or
            // below selects the expired layout.
            if (daysLeft <= 0)
            { daysLeft = 0; }

            if (daysLeft > 0)
            {
                lblTrialDaysLeft.Content = daysLeft.ToString();
            }
            else
            {
                tbRegisteredTo.Watermark = ZuiOSLib.LC.gs("_Enter_your_registration_name");
                lblTrialDaysLeft.Visibility = Visibility.Hidden;
                lblTitle2.Visibility = Visibility.Hidden;
                lblTitle.Content = ZuiOSLib.LC.gs("Sorry this licence has expired.");
                rbContinueNow.IsEnabled = false;
                // Continuing is disabled, so preselecting Register makes the main button attempt
                // activation.
                rbRegister.IsChecked = true;
            }
        }


        private string EnteredActivationCode
        {
            get { return tbRegistraionCode.Text; }
        }

        private void tbRegistraionCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The caret position is saved so it can be moved past any dashes inserted in front of
            // it when the text is rebuilt.
            int caretIndex = tbRegistraionCode.SelectionStart;
            string text = tbRegistraionCode.Text.Replace("-", "");
            string newRegCode = "";

            // Rebuilds the code from the dash-free text, adding a dash after every fifth
            // character. For example, ABCDEFG with the caret at 7 becomes ABCDE-FG with the caret
            // at 8.
            for (int i = 0; i < text.Length; i++)
            {
                newRegCode += text[i].ToString();
                if ((i + 1) % 5 == 0)
                {
                    if (caretIndex > i)
                    { caretIndex++; }
                    newRegCode += "-";
                }

                // 29 is 25 characters plus 4 inner dashes. The 25th character appends a fifth
                // dash, taking the length to 30, which the trim removes. Any further characters
                // are dropped.
                if (newRegCode.Length >= 25 + 4)
                {
                    newRegCode = newRegCode.Trim("-".ToCharArray());
                    break;
                }
            }

            // Input is upper-cased every time it is reformatted.
            tbRegistraionCode.Text = newRegCode.ToUpper();
            tbRegistraionCode.SelectionStart = caretIndex;
        }

        private void AttemptActivation()
        {
            // The text still holds the formatter's dashes, so the length check below counts them
            // as well.
            var activationCode = EnteredActivationCode;

            //check the format of the code before anything
            if (activationCode.Length < 25)
            {
                gifSpinner.Visibility = Visibility.Hidden;
                MessageBox.Show("Please enter a valid code", ZuiOSLib.LC.gs("_Activation_Failed"), MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }


            // A new client is created for each attempt, and all handlers are attached before the
            // async call starts so that no result is missed.
            PrideNix.ZuWebActivation.ZuWebActivationClient client = new PrideNix.ZuWebActivation.ZuWebActivationClient();
            client.ValidationComplete += ((object ss, PrideNix.ZuWebActivation.ZuWebActivationClient.ValidationCompleteEventArgs e) =>
            {
                gifSpinner.Visibility = Visibility.Hidden;

                string expiryDate = null;
                // The expiry is passed on as a short date string, or as null for a licence without
                // one.
                if (e.ExpiryDate != null)
                { expiryDate = e.ExpiryDate.Value.ToShortDateString(); }

                // The activation is recorded before the success message is shown and before
                // RegistrationSuccessful is raised.
                App.ElevatedRecordActivation(e.CryptActivationCode, activationCode, e.CryptProductType, e.RegisteredToName, expiryDate);

                MessageBox.Show(ZuiOSLib.LC.gs("_Activation_successful"), ZuiOSLib.LC.gs("_Activation_successful"), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                if (this.RegistrationSuccessful != null)
                    this.RegistrationSuccessful(this, null);
            });
            client.ValidationFailed += ((object sender, PrideNix.ZuWebActivation.ZuWebActivationClient.ValidationCompleteEventArgs e) =>
            {
                gifSpinner.Visibility = Visibility.Hidden;
                string message = ZuiOSLib.LC.gs("Sorry.") + Environment.NewLine + "Activation failed." + Environment.NewLine + Environment.NewLine;
                // Failure details, if any, come from the client's own event args and are appended
                // as text.
                if (e.Error != null)
                { message += e.Error; }

                MessageBox.Show(message, ZuiOSLib.LC.gs("_Activation_Failed"), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            });
            client.ValidationError += ((object s2, RunWorkerCompletedEventArgs e) =>
            {
                gifSpinner.Visibility = Visibility.Hidden;
                string message = ZuiOSLib.LC.gs("Sorry.") + Environment.NewLine + "Activation failed." + Environment.NewLine + Environment.NewLine;
                // Worker errors arrive as RunWorkerCompletedEventArgs, and only the exception
                // message is shown.
                if (e.Error != null)
                { message += e.Error.Message; }

                MessageBox.Show(message, ZuiOSLib.LC.gs("_Activation_Failed"), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            });

            try
            {
                // Showing the spinner is guarded and logged, so a failure here does not stop the
                // request from being sent.
                if (gifSpinner != null)
                {
                    gifSpinner.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            { ErrorLog.LogError(ex, "piRegister 1"); }

            client.ActivateCodeAsync(activationCode, tbRegisteredTo.Text, false);
        }

        private void btnRegister_Click(object sender, RoutedEventArgs e)
        {
            // The radio choice decides the action: Register starts activation, and any other
            // choice continues the trial.
            if (rbRegister.IsChecked == true)
            {
                AttemptActivation();
            }
            else
            {
                if (this.ContinueTrial != null)
                    this.ContinueTrial(this, null);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // A registered user who cancels is sent back into the app through ContinueTrial rather
            // than quitting.
            if (!ZuRegistration.Registered)
            {
                if (CancelAndQuit != null)
                    CancelAndQuit(this, null);
            }
            else
            {
                if (this.ContinueTrial != null)
                    this.ContinueTrial(this, null);
            }
        }

        private void btnPurchaseRegCode_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the purchase page through the shell's default handler; any failure to
                // launch it is ignored.
                Process.Start("http://www.shop.example/purchase");
            }
            catch { }
        }
    }
}
