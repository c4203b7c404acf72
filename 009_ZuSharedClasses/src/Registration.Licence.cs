using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using procRA;

namespace ZuiOSLib
{
    /// <summary>
    /// The name the program calls the licence by. It is Registration itself, with every rule it
    /// keeps: the members are Registration's.
    /// </summary>
    public class ZuRegistration : Registration
    {
    }

    /// <summary>
    /// What the program adds to the licence: an expiry date, the concurrent-session limit of a
    /// network licence, and version comparison for updates.
    /// </summary>
    public partial class Registration
    {
        static AppBaseSettings.ModifyRegistry.ModifyRegistry Store
        {
            get { return new AppBaseSettings.ModifyRegistry.ModifyRegistry(Registry.LocalMachine); }
        }

        /// <summary>
        /// CheckIfRegistered, and a licence past its expiry date no longer registers: it then counts
        /// as unregistered, with the product the trial gives. licence receives the licensee's name
        /// when registered, else null.
        /// </summary>
        public static bool CheckIfRegistered(ref string licence)
        {
            CheckIfRegistered();
            if (mRegistered && LicenceEnd != null && LicenceDaysLeft() <= 0)
            {
                mRegistered = false;
                productType = ReadTrialDaysLeft() > 0 ? ProductType.Studio3 : ProductType.Studio;
            }
            licence = !mRegistered ? null : NetworkedVersion ? NetworkLicencedTo : LicencedTo;
            return mRegistered;
        }

        public static string MProduct
        {
            get { return Product.ToString(); }
        }

        /// <summary>
        /// The end of a time-limited licence, as the activation recorded it (see RecordActivation
        /// with an expiry date); null for a licence without end.
        /// </summary>
        public static DateTime? ExpiryDate
        {
            get
            {
                DateTime date;
                return DateTime.TryParse(Store.Read("ExpiryDate"), out date) ? date : (DateTime?)null;
            }
        }

        /// <summary>The end of a network licence, encrypted with NetworkCode as its other values are.</summary>
        public static DateTime? NetworkExpireDate
        {
            get
            {
                DateTime date;
                return DateTime.TryParse(Encryption.Crypt(Store.Read("NetworkExpireDate"), NetworkCode, false), out date) ? date : (DateTime?)null;
            }
        }

        static DateTime? LicenceEnd
        {
            get { return NetworkedVersion ? NetworkExpireDate : ExpiryDate; }
        }

        /// <summary>Whole days from today to the licence's end (negative once past); 0 without an end.</summary>
        public static int LicenceDaysLeft()
        {
            DateTime? end = LicenceEnd;
            return end == null ? 0 : (end.Value.Date - DateTime.Now.Date).Days;
        }

        /// <summary>
        /// Records an activation as RecordActivation does, with the licence's end date (null: no
        /// end). This is what the program's elevated activation step writes.
        /// </summary>
        public static void RecordActivation(string activationcode, string regcode, string productKey, string licencedTo, string expiryDate)
        {
            RecordActivation(activationcode, regcode, productKey, licencedTo);
            Exception x = Store.Write("ExpiryDate", expiryDate != null ? expiryDate : "");
            if (x != null)
                throw x;
            // Registered only where the check at start accepts what was stored.
            string licence = null;
            CheckIfRegistered(ref licence);
        }

        /// <summary>The sessions a network licence allows at once, from its licence type.</summary>
        public static int NumberOfConcurrentSessionsAllowed
        {
            get { return NetworkLicenceType == NetworkLicenceType.FourUsers ? 4 : 0; }
        }

        public static bool LimitedSessionNetworkLicence
        {
            get { return NumberOfConcurrentSessionsAllowed > 0; }
        }

        /// <summary>
        /// The folder, shared by every machine of a network licence, that holds one file per running
        /// session: the NetworkSessionsFolder value of the licence key, else the machine's common
        /// application data.
        /// </summary>
        public static string SessionsFolder
        {
            get
            {
                string folder = Store.Read("NetworkSessionsFolder");
                return folder != null ? folder : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "PrideNix", "Sessions");
            }
        }

        static string sessionFile;

        /// <summary>
        /// True while fewer sessions run than the licence allows. A session file is named
        /// machine_process; one left by a process of this machine that has ended is removed, not
        /// counted.
        /// </summary>
        public static bool CheckForFreeActiveSessions()
        {
            Directory.CreateDirectory(SessionsFolder);
            int active = 0;
            foreach (string file in Directory.GetFiles(SessionsFolder, "*.session"))
            {
                string name = Path.GetFileNameWithoutExtension(file);
                int split = name.LastIndexOf('_');
                int pid;
                if (name.Substring(0, Math.Max(split, 0)) == Environment.MachineName && int.TryParse(name.Substring(split + 1), out pid) && !ProcessRunning(pid))
                    File.Delete(file);
                else
                    active++;
            }
            return active < NumberOfConcurrentSessionsAllowed;
        }

        static bool ProcessRunning(int pid)
        {
            try
            {
                return !Process.GetProcessById(pid).HasExited;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        /// <summary>Counts this process as a session until it exits.</summary>
        public static void StartRecordingActiveSession()
        {
            Directory.CreateDirectory(SessionsFolder);
            sessionFile = Path.Combine(SessionsFolder, Environment.MachineName + "_" + Process.GetCurrentProcess().Id + ".session");
            File.WriteAllText(sessionFile, DateTime.Now.ToString("o"));
            AppDomain.CurrentDomain.ProcessExit += (s, e) => File.Delete(sessionFile);
        }

        /// <summary>
        /// 1 when second is a later version than first, -1 when earlier, 0 when the same. Versions
        /// are dotted numbers ("2.1.3"); a missing part counts as 0 and text after a part's digits
        /// (" Networked") is ignored.
        /// </summary>
        public static int CompareVersions(string first, string second)
        {
            int[] a = VersionParts(first);
            int[] b = VersionParts(second);
            for (int i = 0; i < Math.Max(a.Length, b.Length); i++)
            {
                int x = i < a.Length ? a[i] : 0;
                int y = i < b.Length ? b[i] : 0;
                if (x != y)
                    return y > x ? 1 : -1;
            }
            return 0;
        }

        static int[] VersionParts(string version)
        {
            return (version == null ? "" : version).Split('.').Select(p =>
            {
                int n;
                int.TryParse(new string(p.Trim().TakeWhile(char.IsDigit).ToArray()), out n);
                return n;
            }).ToArray();
        }

        /// <summary>Whether version is later than the installed Version.</summary>
        public static bool IsNewerVersionThanCurrent(string version)
        {
            return CompareVersions(Version, version) > 0;
        }
    }
}
