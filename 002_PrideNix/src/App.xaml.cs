using System.Windows;
using ZuiOSLib;

namespace PrideNix
{
	/// <summary>
	/// The program's start: the sound device the core plays sounds through, then the main window,
	/// handed the project file named on the command line (a project opened from its file), if any.
	/// </summary>
	public partial class App : Application
	{
		protected override void OnStartup(StartupEventArgs e)
		{
			base.OnStartup(e);
			ZuSound.ApplicationDevice = new Microsoft.DirectX.DirectSound.Device();
			new MainWindow(e.Args.Length > 0 ? e.Args[0] : null).Show();
		}

		/// <summary>Records an activation the activation server confirmed, with its licence's end date (null: none).</summary>
		public static void ElevatedRecordActivation(string cryptActivationCode, string activationCode, string cryptProductType, string registeredToName, string expiryDate)
		{
			ZuRegistration.RecordActivation(cryptActivationCode, activationCode, cryptProductType, registeredToName, expiryDate);
		}
	}
}
