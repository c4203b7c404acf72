using System;
using System.Diagnostics;

namespace DirXSound.Utilities
{

	/// <summary>
	/// Debug class dox here
	/// </summary>
	public class DebugConsole
	{
		/// <summary>
		/// Private Constructor, never invoked because there are no non-static member
		/// variables to initialize.
		/// </summary>
		private DebugConsole()
		{

		}


		///////////////////////////////////////////////////////////////////
		/// Static member function definitions
		///////////////////////////////////////////////////////////////////

	
		/// <summary>
		/// Outputs the contents of a string to the console, presumably in debug mode.
		/// </summary>
		/// <param name="s">A string to send to the console.</param>
		[Conditional("DEBUG")]
		public static void Write(string s)
		{
			// Because of the Conditional attribute, calls to this method are removed from builds
			// that do not define DEBUG, so arguments passed to it are not evaluated there.
			Console.Write(s);
		}


		/// <summary>
		/// Outputs the contents of a string to the console followed by a carriage
		/// return/line feed character combination, and presumably done only in debug mode.
		/// </summary>
		/// <param name="format">The required text label.</param>
		/// <param name="args">The args passe into the function.</param>
		[Conditional("DEBUG")]
		public static void WriteLine(string format, params object[] args)
		{
			// The text is treated as a composite format string, so literal braces in it must be
			// doubled or Console.WriteLine throws a FormatException.
			Console.WriteLine(format, args);
		}

	} // End Class DebugConsole
} // End namespace DirXSound.Utilities
