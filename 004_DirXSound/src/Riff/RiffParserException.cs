using System;

namespace DirXSound.Riff
{
	/// <summary>
	/// Raised when a file is not a RIFF WAVE file the reader can parse.
	/// </summary>
	public class RiffParserException : ApplicationException
	{
		public RiffParserException(string message) : base(message) {}
	}
}
