/*
 * Checks ZuRegistration's trial and expiry bookkeeping, the web-activation client, network session
 * limits and version comparison, reading and writing the temp registry through a ModifyRegistry
 * over HKLM. Activation tests start a local ActivationServer on a free loopback port and store its
 * prefix as ActivationURL. Activate then waits for exactly one of the client's three events and
 * returns which one fired.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Microsoft.Win32;
using PrideNix.ZuWebActivation;
using Xunit;
using ZuiOSLib;

namespace Tests.Licence
{
	[Collection("Core")]
	public class LicenceJobTests
	{
		/// <summary>
		/// Writes the settings these tests change in HKLM, namely ActivationURL and
		/// NetworkSessionsFolder, and reads regc.
		/// </summary>
		static readonly AppBaseSettings.ModifyRegistry.ModifyRegistry Store = new AppBaseSettings.ModifyRegistry.ModifyRegistry(Registry.LocalMachine);

		static void SetInstallDate(DateTime when)
		{
			using (RegistryKey k = Registry.LocalMachine.CreateSubKey(procRA.Encryption.InstallKey))
				k.SetValue(procRA.Encryption.InstallValue, when.ToString("o", CultureInfo.InvariantCulture));
		}

		static string TempFolder()
		{
			string dir = Path.Combine(Path.GetTempPath(), "zutests-" + Guid.NewGuid());
			Directory.CreateDirectory(dir);
			return dir;
		}

		// The splash screen's check, then the registration screen's trial count.
		[Fact]
		public void UnregisteredCopyCountsDownTheTrialAndIsUnregisteredAfterSevenDays()
		{
			SetInstallDate(DateTime.Now.AddDays(-3));
			// The licence string starts non-null, so the null afterwards shows that a failed check
			// clears it.
			string licence = "x";
			Assert.False(ZuRegistration.CheckIfRegistered(ref licence));
			Assert.Null(licence);
			Assert.False(ZuRegistration.Registered);
			Assert.Equal("Studio3", ZuRegistration.MProduct);
			Assert.Equal(4, ZuRegistration.TrialDaysLeft());

			// Eight days back ends the trial: days left drop to 0 and the product falls back to
			// Studio.
			SetInstallDate(DateTime.Now.AddDays(-8));
			Assert.False(ZuRegistration.CheckIfRegistered(ref licence));
			Assert.Equal(0, ZuRegistration.TrialDaysLeft());
			Assert.False(ZuRegistration.Registered);
			Assert.Equal("Studio", ZuRegistration.MProduct);
		}

		static int FreePort()
		{
			// Port 0 lets the system choose a free port. The listener is stopped at once so the
			// activation server can bind the same port.
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		/// <summary>Sends the code as ZuRegScreen does and waits for the client's one answer.</summary>
		static string Activate(string code, out ZuWebActivationClient.ValidationCompleteEventArgs failed, out RunWorkerCompletedEventArgs error)
		{
			string outcome = null;
			ZuWebActivationClient.ValidationCompleteEventArgs f = null;
			RunWorkerCompletedEventArgs er = null;
			// Each handler records its outcome and sets the event. If none fires within 20
			// seconds, the wait returns false and the test fails.
			ManualResetEvent done = new ManualResetEvent(false);
			ZuWebActivationClient client = new ZuWebActivationClient();
			client.ValidationComplete += (s, e) => { outcome = "complete"; done.Set(); };
			client.ValidationFailed += (s, e) => { outcome = "failed"; f = e; done.Set(); };
			client.ValidationError += (s, e) => { outcome = "error"; er = e; done.Set(); };
			client.ActivateCodeAsync(code, "Tester", false);
			Assert.True(done.WaitOne(20000));
			failed = f;
			error = er;
			return outcome;
		}

		[Fact]
		public void ActivationServerRefusesAnyCodeAndNothingIsRecorded()
		{
			// The prefix ends in a slash, as HttpListener requires of its prefixes.
			string prefix = "http://127.0.0.1:" + FreePort() + "/activate/";
			HttpListener server = ActivationServer.Server.Start(prefix);
			try
			{
				Store.Write("ActivationURL", prefix);
				string before = Store.Read("regc");
				ZuWebActivationClient.ValidationCompleteEventArgs failed;
				RunWorkerCompletedEventArgs error;
				// The server refuses the code: the failure carries an error text and no encrypted
				// code, and the stored regc value is left as it was.
				Assert.Equal("failed", Activate("ABCDE-FGHIJ-KLMNO-PQRST-UVWXY", out failed, out error));
				Assert.False(string.IsNullOrEmpty(failed.Error));
				Assert.Null(failed.CryptActivationCode);
				Assert.Equal(before, Store.Read("regc"));
				string licence = null;
				Assert.False(ZuRegistration.CheckIfRegistered(ref licence));
			}
			finally
			{
				// After Stop nothing listens on that port, so the second activation below meets no
				// server.
				server.Stop();
			}

			// No server answering is an error, not a refusal.
			ZuWebActivationClient.ValidationCompleteEventArgs f2;
			RunWorkerCompletedEventArgs e2;
			// With nothing answering, ValidationError fires and carries the exception, rather than
			// ValidationFailed.
			Assert.Equal("error", Activate("ABCDE-FGHIJ-KLMNO-PQRST-UVWXY", out f2, out e2));
			Assert.NotNull(e2.Error);
		}

		[Fact]
		public void ActivationWithExpiryRecordsTheDaysLeftButRegistersNothing()
		{
			// An expiry ten days ahead, written as a short date in the current culture, gives 10
			// days left but registers nothing.
			ZuRegistration.RecordActivation("4F2A-99C1", "ZX81-0042", "Studio3", "Tester", DateTime.Now.AddDays(10).ToShortDateString());
			Assert.False(ZuRegistration.Registered);
			Assert.Equal(10, ZuRegistration.LicenceDaysLeft());
			string licence = null;
			Assert.False(ZuRegistration.CheckIfRegistered(ref licence));
			Assert.False(ZuRegistration.Registered);

			// Recording with a null expiry clears ExpiryDate.
			ZuRegistration.RecordActivation("4F2A-99C1", "ZX81-0042", "Studio3", "Tester", null);
			Assert.Null(ZuRegistration.ExpiryDate);
		}

		[Fact]
		public void NetworkLicenceWithNoFreeSessionIsRefused()
		{
			string folder = TempFolder();
			Store.Write("NetworkSessionsFolder", folder);
			// Networked mode is switched on for this test only and switched off in finally, so
			// other tests in the collection run without it.
			AppBaseSettings.AppSettings.IsNetworkedVersion = true;
			try
			{
				Assert.True(ZuRegistration.LimitedSessionNetworkLicence);
				Assert.Equal(4, ZuRegistration.NumberOfConcurrentSessionsAllowed);
				// Three other machines' sessions plus this machine's stale file make four files.
				// The check allows a fourth session and removes the stale file, leaving 3.
				for (int i = 0; i < 3; i++)
					File.WriteAllText(Path.Combine(folder, "OTHERPC" + i + "_100.session"), "");
				// A session this machine left behind when its process ended does not count.
				File.WriteAllText(Path.Combine(folder, Environment.MachineName + "_" + int.MaxValue + ".session"), "");
				Assert.True(ZuRegistration.CheckForFreeActiveSessions());
				Assert.Equal(3, Directory.GetFiles(folder).Length);

				// Recording this machine's own session brings the count to 4 of 4, so no session
				// is free.
				ZuRegistration.StartRecordingActiveSession();
				Assert.False(ZuRegistration.CheckForFreeActiveSessions());
			}
			finally
			{
				AppBaseSettings.AppSettings.IsNetworkedVersion = false;
			}
		}

		[Fact]
		public void VersionsCompareByNumberedParts()
		{
			// Parts compare as numbers, so 2.9 is older than 2.10. The result is 1 when the second
			// version is newer and -1 when the first is. Trailing text and a trailing zero part
			// compare equal.
			Assert.Equal(1, ZuRegistration.CompareVersions("2.9", "2.10"));
			Assert.Equal(-1, ZuRegistration.CompareVersions("2.10.1", "2.10"));
			Assert.Equal(0, ZuRegistration.CompareVersions("2.1 Networked", "2.1.0"));
		}
	}
}
