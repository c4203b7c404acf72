/*
 * Checks the licence state that the core reads from the registry, which the module initializer
 * points at a fresh temp folder. An unregistered project's composite output carries red watermark
 * pixels, and recording an activation does not register it. The trial length comes from the
 * install date stored under InstallKey.
 */
using System;
using System.Drawing;
using System.Globalization;
using Microsoft.Win32;
using Xunit;
using ZuiOSLib;

namespace Tests.Core
{
	[Collection("Core")]
	public class LicenceTests
	{
		/// <summary>
		/// Counts strongly red pixels (R above 200, G and B below 80). On an all-black frame, a
		/// count over 20 shows the watermark was drawn.
		/// </summary>
		static int CountRed(Bitmap b)
		{
			int n = 0;
			for (int y = 0; y < b.Height; y++)
				for (int x = 0; x < b.Width; x++)
				{
					Color c = b.GetPixel(x, y);
					if (c.R > 200 && c.G < 80 && c.B < 80) n++;
				}
			return n;
		}

		static Bitmap OutputFrame(PrideNixProject p)
		{
			Bitmap result;
			p.CreateCompositeFrame(p.GetFramesAtIndex(0), new Size(320, 240), out result, true, true);
			return result;
		}

		[Fact]
		public void UnregisteredOutputIsWatermarkedAndNoCodeRegisters()
		{
			PrideNixProject p = CoreSetup.NewProject();
			ZuVideoClip clip = p.CreateNewClip(0);
			p.AddNewFrame(CoreSetup.Solid(Color.Black), clip.ClipID, p.ActiveVideoTrackID, true);
			p.RebuildAllFrameIndexesAndClips();

			Assert.False(Registration.CheckIfRegistered());
			Assert.True(CountRed(OutputFrame(p)) > 20);

			Registration.RecordActivation("4F2A-99C1-7E3B", "ZX81-0042", "Studio3", "Tester");
			Assert.False(Registration.CheckIfRegistered());
			Assert.False(Registration.Registered);
			Assert.True(CountRed(OutputFrame(p)) > 20);
		}

		/// <summary>
		/// Stores the date in round-trip ("o") form with the invariant culture, so the stored text
		/// does not depend on the machine's locale.
		/// </summary>
		static void SetInstallDate(DateTime when)
		{
			using (RegistryKey k = Registry.LocalMachine.CreateSubKey(procRA.Encryption.InstallKey))
				k.SetValue(procRA.Encryption.InstallValue, when.ToString("o", CultureInfo.InvariantCulture));
		}

		[Fact]
		public void TrialCountsDownFromTheRecordedInstallDateAndEndsAfterSevenDays()
		{
			// With the value deleted, ReadTrialDaysLeft reports the full 7 days and writes a fresh
			// install date, which the next check finds.
			using (RegistryKey k = Registry.LocalMachine.CreateSubKey(procRA.Encryption.InstallKey))
				k.DeleteValue(procRA.Encryption.InstallValue, false);
			Assert.Equal(7, Registration.ReadTrialDaysLeft());
			using (RegistryKey k = Registry.LocalMachine.OpenSubKey(procRA.Encryption.InstallKey))
				Assert.NotNull(k.GetValue(procRA.Encryption.InstallValue));

			// Three days back gives 7 − 3 = 4 days left, with Studio3 as the product while the
			// trial runs.
			SetInstallDate(DateTime.Now.AddDays(-3));
			Assert.Equal(4, Registration.TrialDaysLeft());
			Assert.False(Registration.CheckIfRegistered());
			Assert.Equal(procRA.ProductType.Studio3, Registration.Product);

			// Eight days back is past the seven-day trial, so days left stop at 0 and the product
			// falls back to Studio.
			SetInstallDate(DateTime.Now.AddDays(-8));
			Assert.Equal(0, Registration.TrialDaysLeft());
			Assert.False(Registration.CheckIfRegistered());
			Assert.Equal(procRA.ProductType.Studio, Registration.Product);

			// A clock set back before the install date does not restart the trial.
			SetInstallDate(DateTime.Now.AddDays(2));
			Assert.Equal(0, Registration.ReadTrialDaysLeft());
		}
	}
}
