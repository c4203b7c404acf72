using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Xml.Serialization;
using Microsoft.Win32;

namespace ZuiOSLib
{
    /// <summary>
    /// Looks for a newer release in the background. The version manifest (an UpdateInfo as XML)
    /// comes from the URL in the UpdateURL value of the program's registry key, else from
    /// Updates\UpdateInfo.xml beside the program; {0} and {1} in the URL take the API version and
    /// the platform. The last manifest read is kept; updates are downloaded to UpdatesFolder.
    /// </summary>
    public class ZuUpdateChecker
    {
        public class UpdateInfo
        {
            public string Version { get; set; }
            public string DownloadURL { get; set; }
            public List<string> ReleaseNotes { get; set; } = new List<string>();
        }

        public class UpdateCheckCompleteEventArgs : EventArgs
        {
            public UpdateInfo UpdateInfo { get; set; }
            public bool UserPrompted { get; set; }
            /// <summary>Why the check failed (UpdateCheckFailed).</summary>
            public string Error { get; set; }
        }

        /// <summary>A manifest was read.</summary>
        public event EventHandler<UpdateCheckCompleteEventArgs> UpdateCheckComplete;
        /// <summary>The manifest could not be fetched.</summary>
        public event EventHandler<UpdateCheckCompleteEventArgs> UpdateCheckFailed;
        /// <summary>The manifest could not be read.</summary>
        public event RunWorkerCompletedEventHandler UpdateCheckError;

        /// <summary>Install the downloaded update when the program closes, without asking.</summary>
        public static bool AutoInstallOnShutdown { get; set; }
        /// <summary>An installer has been started and waits for this run to end.</summary>
        public static bool ProcessRunningWaitingToApplyUpdate { get; private set; }

        public static string UpdatesFolder
        {
            get { return Path.Combine(Path.GetTempPath(), "PrideNix", "Updates"); }
        }

        static string StoredInfoPath
        {
            get { return Path.Combine(Path.GetTempPath(), "PrideNix", "UpdateInfo.xml"); }
        }

        public static string ManifestURL
        {
            get
            {
                string url = new AppBaseSettings.ModifyRegistry.ModifyRegistry(Registry.LocalMachine).Read("UpdateURL");
                return url != null ? url : new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Updates", "UpdateInfo.xml")).AbsoluteUri;
            }
        }

        readonly bool userPrompted;

        /// <param name="userPrompted">The user asked for this check (it is told of the outcome).</param>
        public ZuUpdateChecker(bool userPrompted)
        {
            this.userPrompted = userPrompted;
        }

        public void CheckForUpdatesAsync(string apiVersion, string platform)
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (s, e) =>
            {
                string xml;
                try
                {
                    using (WebClient client = new WebClient())
                        xml = client.DownloadString(string.Format(ManifestURL, apiVersion, platform));
                }
                catch (WebException ex)
                {
                    e.Result = ex.Message;
                    return;
                }
                e.Result = (UpdateInfo)new XmlSerializer(typeof(UpdateInfo)).Deserialize(new StringReader(xml));
                Directory.CreateDirectory(Path.GetDirectoryName(StoredInfoPath));
                File.WriteAllText(StoredInfoPath, xml);
            };
            worker.RunWorkerCompleted += (s, e) =>
            {
                if (e.Error != null)
                {
                    if (UpdateCheckError != null)
                        UpdateCheckError(this, e);
                    return;
                }
                UpdateInfo info = e.Result as UpdateInfo;
                UpdateCheckCompleteEventArgs args = new UpdateCheckCompleteEventArgs { UpdateInfo = info, UserPrompted = userPrompted, Error = e.Result as string };
                EventHandler<UpdateCheckCompleteEventArgs> handler = info != null ? UpdateCheckComplete : UpdateCheckFailed;
                if (handler != null)
                    handler(this, args);
            };
            worker.RunWorkerAsync();
        }

        /// <summary>The manifest the last check read, or null before any.</summary>
        public static UpdateInfo LastStoredUpdateInfo()
        {
            if (!File.Exists(StoredInfoPath))
                return null;
            using (StreamReader reader = new StreamReader(StoredInfoPath))
                return (UpdateInfo)new XmlSerializer(typeof(UpdateInfo)).Deserialize(reader);
        }

        /// <summary>The newest fully downloaded update file, or null.</summary>
        public static string CheckForDownloadedUpdates()
        {
            if (!Directory.Exists(UpdatesFolder))
                return null;
            return Directory.GetFiles(UpdatesFolder).Where(f => Path.GetExtension(f) != ".tmp").OrderByDescending(File.GetLastWriteTime).FirstOrDefault();
        }

        /// <summary>
        /// The version of a downloaded update: that of the stored manifest it was downloaded from
        /// (same file name as its DownloadURL), else null.
        /// </summary>
        public static string GetZu3DMSIVersion(string updateFile)
        {
            UpdateInfo info = LastStoredUpdateInfo();
            if (info == null || info.DownloadURL == null || !string.Equals(Path.GetFileName(info.DownloadURL), Path.GetFileName(updateFile), StringComparison.OrdinalIgnoreCase))
                return null;
            return info.Version;
        }

        /// <summary>
        /// Starts the installer; the caller then closes the program. With reopen the program is
        /// started again when the installer ends.
        /// </summary>
        public static void kickOffInstall(string updateFile, bool reopen)
        {
            string args = "/c start \"\" /wait \"" + updateFile + "\"";
            if (reopen)
                args += " & start \"\" \"" + Assembly.GetEntryAssembly().Location + "\"";
            try
            {
                Process.Start(new ProcessStartInfo("cmd.exe", args) { UseShellExecute = false, CreateNoWindow = true });
                ProcessRunningWaitingToApplyUpdate = true;
            }
            catch (Win32Exception e)
            {
                ErrorLogging.ErrorLog.LogError(e, "kickOffInstall");
            }
        }
    }
}
