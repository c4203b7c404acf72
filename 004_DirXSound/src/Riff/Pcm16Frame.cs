using System;

namespace DirXSound.Riff
{
	/// <summary>
	/// Summary description for Pcm16Frame.
	/// </summary>
	public struct Pcm16Frame
	{
		///////////////////////////////////////////////////////////////////
		/// Public Access
		///////////////////////////////////////////////////////////////////
		public short Lch;
		/// <summary>
		/// The field order, left then right, matches the on-disk order of an interleaved stereo
		/// 16-bit frame.
		/// </summary>
		public short Rch;


		///////////////////////////////////////////////////////////////////
		/// Member functions
		///////////////////////////////////////////////////////////////////

		//--------------------------------------------------------------------
		public override string ToString()
		{
			// Pads each channel to a width of 6 so that -32768 lines up in columns.
			return
				String.Format("Lch: {0, 6}  Rch: {1, 6}",
				Lch,
				Rch);
		} // End ToString
	} // End struct Pcm16Frame
} // End namespace DirXSound.Riff
