// Stand-in for the Windows host program regsvr32.exe (COM server registration). Nothing is
// registered here: each call appends its arguments, one line, to the file named by REGSVR32_LOG
// (default regsvr32.log in the temp folder), so what it was asked to register can be read back.
using System;
using System.IO;

namespace regsvr32
{
	static class Program
	{
		static int Main(string[] args)
		{
			string log = Environment.GetEnvironmentVariable("REGSVR32_LOG");
			if (string.IsNullOrEmpty(log))
				log = Path.Combine(Path.GetTempPath(), "regsvr32.log");
			File.AppendAllText(log, string.Join(" ", args) + Environment.NewLine);
			return 0;
		}
	}
}
