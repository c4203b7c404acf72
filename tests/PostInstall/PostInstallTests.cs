using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security;
using System.Xml.Linq;
using AppBaseSettings.ModifyRegistry;
using Xunit;

namespace Tests.PostInstall
{
	/// <summary>
	/// Runs PostInstall.exe as the README starts it (mono), against a copy of Mono's configuration
	/// folder (MONO_CFG_DIR), whose registry emulation keeps HKLM as
	/// mono/registry/LocalMachine/&lt;lower-cased key&gt;/values.xml.
	/// </summary>
	public class PostInstallTests
	{
		[Theory]
		[InlineData("/home/user/Media Library")]
		[InlineData(null)] // never set: Write gets null, hands back the error, the program goes on
		public void KeepsPriorLibraryAndReregistersFilter(string mediaLibraryDir)
		{
			string tmp = Path.Combine(Path.GetTempPath(), "postinstall-" + Guid.NewGuid().ToString("N"));
			string cfg = Path.Combine(tmp, "cfg"), log = Path.Combine(tmp, "regsvr32.log");
			string installDir = Path.Combine(tmp, "Install Dir") + "/";
			foreach (string f in Directory.GetFiles("/etc/mono", "*", SearchOption.AllDirectories))
			{
				string to = Path.Combine(cfg, "mono", f.Substring("/etc/mono/".Length));
				Directory.CreateDirectory(Path.GetDirectoryName(to));
				File.Copy(f, to);
			}
			string values = Path.Combine(cfg, "mono", "registry", "LocalMachine", ModifyRegistry.SubKey.ToLowerInvariant().Replace('\\', '/'), "values.xml");
			Directory.CreateDirectory(Path.GetDirectoryName(values));
			File.WriteAllText(values, "<values>" + (mediaLibraryDir == null ? "" : Value("MediaLibraryDir", mediaLibraryDir)) + Value("InstallDir", installDir) + "</values>");

			// Environment.SystemDirectory is "" under Mono on Linux, so the program starts
			// "\regsvr32.exe", which Mono resolves to /regsvr32.exe: the stand-in goes there,
			// as the README's start command puts it.
			string bin = AppDomain.CurrentDomain.BaseDirectory;
			if (!File.Exists("/regsvr32.exe"))
				File.Copy(Path.Combine(bin, "regsvr32.exe"), "/regsvr32.exe", true);

			var psi = new ProcessStartInfo("mono", "\"" + Path.Combine(bin, "PostInstall.exe") + "\"") { UseShellExecute = false };
			psi.EnvironmentVariables["MONO_CFG_DIR"] = cfg;
			psi.EnvironmentVariables["REGSVR32_LOG"] = log;
			using (Process p = Process.Start(psi))
			{
				Assert.True(p.WaitForExit(60000));
				Assert.Equal(0, p.ExitCode);
			}
			// regsvr32 is started, not waited for.
			for (int i = 0; i < 300 && !(File.Exists(log) && new FileInfo(log).Length > 0); i++)
				System.Threading.Thread.Sleep(100);

			string inst = XDocument.Load(values).Root.Elements("value").Where(v => (string)v.Attribute("name") == "MediaLibraryDir-inst").Select(v => v.Value).SingleOrDefault();
			Assert.Equal(mediaLibraryDir, inst);
			Assert.Equal("/s " + installDir + "gssf.ax", File.ReadAllText(log).Trim());
			Directory.Delete(tmp, true);
		}

		static string Value(string name, string value)
		{
			return "<value name=\"" + SecurityElement.Escape(name) + "\" type=\"string\">" + SecurityElement.Escape(value) + "</value>";
		}
	}
}
