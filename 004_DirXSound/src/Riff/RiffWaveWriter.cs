using System;
using System.IO;
using System.Windows.Forms;
using System.Text;


namespace DirXSound.Riff
{
	/// <summary>
	/// Summary description for RiffWaveWriter.
	/// </summary>
	public sealed class RiffWaveWriter : RiffWaveManager
	{

		///////////////////////////////////////////////////////////////////
		//  Non-static data member definitions
		///////////////////////////////////////////////////////////////////

		// Add BinaryWriter functions to FileStream
		private BinaryWriter m_Writer;


		///////////////////////////////////////////////////////////////////
		/// Public definitions
		///////////////////////////////////////////////////////////////////

		//--------------------------------------------------------------------
		public WaveFormatTag FormatTag
		{
			set {m_FormatTag	= value;}
			get {return m_FormatTag;}
		}	// End FormatTag



		//--------------------------------------------------------------------
		public short Channels
		{
			set {m_Channels		= value;}
			get {return m_Channels;}
		}	// End Channels



		//--------------------------------------------------------------------
		public int SamplesPerSecond
		{
			set {m_SamplesPerSecond = value;}
			get {return m_SamplesPerSecond;}
		}	// SamplesPerSecond



		//--------------------------------------------------------------------
		public int AverageBytesPerSecond
		{
			set {m_AverageBytesPerSecond = value;}
			get {return m_AverageBytesPerSecond;}
		}	// End AverageBytesPerSecond



		//--------------------------------------------------------------------
		public short BlockAlign
		{
			set {m_BlockAlign	= value;}
			get {return m_BlockAlign;}
		}	// End BlockAlign



		//--------------------------------------------------------------------
		public short BitsPerSample
		{
			set {m_BitsPerSample = value;}
			get {return m_BitsPerSample;}
		}	// End BitsPerSample



		//--------------------------------------------------------------------
		public long StreamLength
		{
			set {m_StreamLength = value;}
			get {return m_StreamLength;}
		}	// End StreamLength



		//--------------------------------------------------------------------
		public long DataStart
		{
			set {m_DataStart	= value;}
			get {return m_DataStart;}
		}	// End DataStart



		//--------------------------------------------------------------------
		public long DataLength
		{
			set {m_DataLength	= value;}
			get {return m_DataLength;}
		}	// End DataLength



		//--------------------------------------------------------------------
		public RiffWaveWriter(string fileName)
		{
			try
			{
				// Create the stream object, which can be accessed be subclass Manager objects.
				m_Stream = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite);
			}
			catch (Exception exc)
			{
				// The constructor shows a dialog box from library code before rethrowing, so it
				// can block a caller that has no user interface.
				MessageBox.Show("RiffWaveWriter(string fileName) failed: " + exc);
				Cleanup();
				ZeroAllInfo();
				// Rethrowing keeps the original stack trace, so the caller never receives an
				// object that is only partly built.
				throw;
			}
		} // End Constructor



		//----------------------------------------------------------------
		private void ZeroAllInfo()
		{
			m_AverageBytesPerSecond = 0;
			m_BitsPerSample = 0;
			m_BlockAlign    = 0;
			m_Channels		= 0;
			m_DataLength	= 0;
			m_DataStart     = 0;
			m_FormatTag     = WaveFormatTag.None;
			m_SamplesPerSecond = 0;
			m_StreamLength  = 0;
		}	// End ZeroAllInfo()


		//----------------------------------------------------------------
		public void SetCD16Info()
		{
			m_FormatTag = WaveFormatTag.Pcm;
			m_Channels = 2;
			m_SamplesPerSecond = 44100;
			// These values are derived from one another: 44100 samples times 2 channels times 2
			// bytes each gives 176400 bytes per second. The block align of 4 is 2 channels times 2
			// bytes per sample.
			m_AverageBytesPerSecond = 176400;
			m_BlockAlign = 4;
			m_BitsPerSample = 16;
		}	// End CD16Info()

		//----------------------------------------------------------------
		public void WriteHeader()
		{
			// The writer wraps m_Stream at the current position. WriteHeader must be called once,
			// on a new file, before any frames are written, because WriteFinal patches fixed
			// offsets 4 and 40.
			m_Writer = new BinaryWriter(m_Stream);

			m_Writer.Write(this.EncodeChars("RIFF"));
			int i = 0;			// Length  is calculated later in WriteFinal()
			m_Writer.Write(i);
			m_Writer.Write(this.EncodeChars("WAVE"));

			// Format Chunk
			m_Writer.Write(this.EncodeChars("fmt "));
			i = 16;				// Every standard wave format uses a 16 byte fmt chunk
			m_Writer.Write(i);
			// The tag enum is backed by int but is written as 2 bytes, as the fmt chunk layout
			// requires.
			m_Writer.Write((short)this.m_FormatTag);
			m_Writer.Write(m_Channels);
			m_Writer.Write(m_SamplesPerSecond);
			m_Writer.Write(m_AverageBytesPerSecond);
			m_Writer.Write(m_BlockAlign);
			m_Writer.Write(m_BitsPerSample);

			// Data Chunk
			m_Writer.Write(this.EncodeChars("data"));
			i = 0;				// Calculated length is assigned later.
			m_Writer.Write(i);

			// Resets the counter so that only data frames written after the header count toward
			// the data chunk size.
			m_DataLength = 0;
		} // End WriteHeader()



		//--------------------------------------------------------------------
		private byte[] EncodeChars(string s)
		{
			byte[] bytes = new byte[s.Length];
			// ASCII gives one byte per character, so each four-character chunk id takes exactly 4
			// bytes. The array allocated above is discarded and replaced.
			bytes = Encoding.ASCII.GetBytes(s);
			return bytes;
		}	// End EncodeChars



		//--------------------------------------------------------------------
		public void WritePCM16DataFrames(Pcm16Frame[] buf)
		{
			for (int i = 0; i < buf.Length; i++)
			{
				m_Writer.Write(buf[i].Lch);
				m_Writer.Write(buf[i].Rch);
			}
			// Assumes a block align of 4 to match the two shorts written per frame. A different
			// BlockAlign setting makes the data length disagree with the bytes actually written.
			m_DataLength += (buf.Length * m_BlockAlign);
		}	// End WritePCM16DataFrames()



		//--------------------------------------------------------------------
		// Updates the length of the RIFF and data chunk header data members.
		// At some point before deletion, need to call WriteFinal() to flush
		// the header with accurate length data.
		//--------------------------------------------------------------------
		public void WriteFinal()
		{
			//Calculate the length
			int length = (int)(m_Writer.BaseStream.Length);
			// The RIFF size excludes the 8 bytes of the "RIFF" id and the size field itself; a
			// 1044-byte file records 1036.
			m_Writer.BaseStream.Position = 4;
			m_Writer.Write(length - 8);

			// Go to the data header length, which follows the file header
			// (RIFF(4) + file length(4) + WAVE(4)), the fmt chunk (8 + 16) and
			// the data id (4), and write the number of data bytes.
			m_Writer.BaseStream.Position = 40;
			// The cast to int truncates data lengths above int.MaxValue; the chunk size field is
			// 32 bits.
			m_Writer.Write((int)m_DataLength);
		} // End WriteFinal()



		//--------------------------------------------------------------------
		public override void Close()
		{
			this.Dispose();
		}	// End Close()


		//--------------------------------------------------------------------
		protected override void Cleanup()
		{
			try
			{

				if (m_Writer != null)
				{
					// Flushing the writer before it is closed pushes any buffered bytes into the
					// file; closing the writer also closes m_Stream.
					m_Writer.Flush();
					m_Writer.Close();
				} // End if (m_Writer != null)
			} // End try
			finally
			{
				// Clean up manager object outside of writer
				base.Cleanup();
			} // End finally
		}	// End Cleanup()

	} // End class RiffWaveWriter
} // End Namespace DirXSound.Riff
