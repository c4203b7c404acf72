using AppBaseSettings.ModifyRegistry;
using System;
using System.Linq;
using System.Diagnostics;

namespace PostInstall
{
    class Program
    {
        static void Main(string[] args)
        {
			// Step 1. read MediaLibraryDir
			ModifyRegistry mr1 = new ModifyRegistry( Microsoft.Win32.Registry.LocalMachine );
			string strMediaLibraryDirPrev = mr1.Read( "MediaLibraryDir" );
			// Step 2. save MediaLibraryDir to the temp location:
			ModifyRegistry mr2 = new ModifyRegistry( Microsoft.Win32.Registry.LocalMachine );
			// This copies the value read before it, so a later step can bring back the prior
			// library folder.
			mr2.Write( "MediaLibraryDir-inst", strMediaLibraryDirPrev );

			// Step 3. re-register filter from the install directory
			string str = Environment.SystemDirectory + "\\regsvr32.exe";
			string strInstallDir = mr1.Read( "InstallDir" );
			// The install directory is joined directly to the file name, so the registry value
			// must end with a backslash. The /s switch keeps regsvr32 from showing a dialog.
			Process.Start( str, " /s " + '"' + strInstallDir + "gssf.ax" + '"' );
        }
    }
}
