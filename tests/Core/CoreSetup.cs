using System;
using System.Drawing;
using System.IO;
using ZuiOSLib;

namespace System.Runtime.CompilerServices
{
	[AttributeUsage(AttributeTargets.Method)]
	internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace Tests.Core
{
	internal static class CoreSetup
	{
		/// <summary>
		/// Before anything touches the registry: Mono keeps HKLM under MONO_REGISTRY_PATH when it
		/// is set (otherwise beside the config MONO_CFG_DIR names), so these tests use a fresh temp
		/// folder, never the machine's own. Mono reads the variable once, on first use; it is then
		/// cleared so programs the tests start keep their own setting.
		/// </summary>
		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void Init()
		{
			string reg = Path.Combine(Path.GetTempPath(), "zutests-registry-" + Guid.NewGuid());
			Directory.CreateDirectory(reg);
			Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", reg);
			Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE")?.Close();
			Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", null);
		}

		/// <summary>A new project in its own temp folder, made the way the program makes one.</summary>
		internal static PrideNixProject NewProject()
		{
			string dir = Path.Combine(Path.GetTempPath(), "zutests-" + Guid.NewGuid());
			Directory.CreateDirectory(dir);
			return PrideNixProject.NewProject("proj", dir, new InterfaceSettings(), Color.Black);
		}

		internal static Bitmap Solid(Color c, int w = 64, int h = 48)
		{
			Bitmap b = new Bitmap(w, h);
			using (Graphics g = Graphics.FromImage(b)) g.Clear(c);
			return b;
		}
	}
}
