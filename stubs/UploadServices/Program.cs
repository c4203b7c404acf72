// Stand-in for the film upload services: runs UploadServer until Enter is pressed.
// Usage: UploadServices.exe PORT FOLDER
using System;

namespace UploadServices
{
	static class Program
	{
		static void Main(string[] args)
		{
			using (UploadServer server = new UploadServer(int.Parse(args[0]), args[1]))
			{
				Console.WriteLine("Upload stand-in at " + server.Address);
				Console.ReadLine();
			}
		}
	}
}
