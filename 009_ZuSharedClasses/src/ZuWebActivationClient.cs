using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using Microsoft.Win32;

namespace PrideNix.ZuWebActivation
{
    /// <summary>
    /// Sends an activation code, with the licensee and this machine's hardware ID, to the activation
    /// server (the URL in the ActivationURL value of the program's registry key) in the background.
    /// The server answers in name=value lines: Result=Activated with ActivationCode, ProductType,
    /// RegisteredTo and ExpiryDate (yyyy-MM-dd) to record, or another Result with an Error.
    /// </summary>
    public class ZuWebActivationClient
    {
        public class ValidationCompleteEventArgs : EventArgs
        {
            public string CryptActivationCode { get; set; }
            public string CryptProductType { get; set; }
            public string RegisteredToName { get; set; }
            public DateTime? ExpiryDate { get; set; }
            /// <summary>Why the server refused the code.</summary>
            public string Error { get; set; }
        }

        /// <summary>The server activated the code.</summary>
        public event EventHandler<ValidationCompleteEventArgs> ValidationComplete;
        /// <summary>The server refused the code.</summary>
        public event EventHandler<ValidationCompleteEventArgs> ValidationFailed;
        /// <summary>The server could not be reached or answered nothing readable.</summary>
        public event RunWorkerCompletedEventHandler ValidationError;

        public static string ActivationURL
        {
            get
            {
                string url = new AppBaseSettings.ModifyRegistry.ModifyRegistry(Registry.LocalMachine).Read("ActivationURL");
                return url != null ? url : "http://127.0.0.1:8731/activate/";
            }
        }

        public void ActivateCodeAsync(string activationCode, string registeredTo, bool upgrade)
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (s, e) =>
            {
                NameValueCollection form = new NameValueCollection
                {
                    { "code", activationCode },
                    { "name", registeredTo },
                    { "upgrade", upgrade.ToString() },
                    { "hardware", procRA.Hardware.GetHardwareID() }
                };
                string reply;
                using (WebClient client = new WebClient())
                    reply = Encoding.UTF8.GetString(client.UploadValues(ActivationURL, form));
                e.Result = reply.Split('\n').Select(l => l.Split(new[] { '=' }, 2)).Where(p => p.Length == 2)
                    .ToDictionary(p => p[0].Trim(), p => p[1].Trim());
            };
            worker.RunWorkerCompleted += (s, e) =>
            {
                if (e.Error != null)
                {
                    if (ValidationError != null)
                        ValidationError(this, e);
                    return;
                }
                Dictionary<string, string> answer = (Dictionary<string, string>)e.Result;
                Func<string, string> value = k => answer.ContainsKey(k) ? answer[k] : null;
                DateTime expiry;
                ValidationCompleteEventArgs args = new ValidationCompleteEventArgs
                {
                    CryptActivationCode = value("ActivationCode"),
                    CryptProductType = value("ProductType"),
                    RegisteredToName = value("RegisteredTo"),
                    ExpiryDate = DateTime.TryParseExact(value("ExpiryDate"), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out expiry) ? expiry : (DateTime?)null,
                    Error = value("Error")
                };
                EventHandler<ValidationCompleteEventArgs> handler = value("Result") == "Activated" ? ValidationComplete : ValidationFailed;
                if (handler != null)
                    handler(this, args);
            };
            worker.RunWorkerAsync();
        }
    }
}
