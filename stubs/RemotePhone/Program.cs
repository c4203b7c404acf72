// Stand-in for the phone app: offers the videos of a folder until Enter is pressed.
// Usage: RemotePhone.exe NAME FOLDER
using System;

namespace RemotePhone
{
	static class Program
	{
		static void Main(string[] args)
		{
			using (PhoneApp phone = new PhoneApp(args[0], args[1]))
			{
				Console.WriteLine("Phone stand-in on port " + phone.Port);
				Console.ReadLine();
			}
		}
	}
}
