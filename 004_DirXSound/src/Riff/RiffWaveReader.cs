using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using ErrorLogging;

namespace DirXSound.Riff
{
	/// <summary>
	/// Summary description for RiffWaveReader.
	/// </summary>
	/// 

	public sealed class RiffWaveReader : RiffWaveManager
	{
		///////////////////////////////////////////////////////////////////
		/// Non-static data member definitions
		///////////////////////////////////////////////////////////////////

		// Add BinaryReader functions to FileStream
		private BinaryReader m_Reader;


		///////////////////////////////////////////////////////////////////
		/// Non-static member function definitions
		///////////////////////////////////////////////////////////////////


		//--------------------------------------------------------------------
		public WaveFormatTag FormatTag
		{
			get {return m_FormatTag;}
		}	// End FormatTag



		//--------------------------------------------------------------------
		public short Channels
		{
			get {return m_Channels;}
		}	// End Channels



		//--------------------------------------------------------------------
		public int SamplesPerSecond
		{
			get {return m_SamplesPerSecond;}
		}	// SamplesPerSecond



		//--------------------------------------------------------------------
		public int AverageBytesPerSecond
		{
			get {return m_AverageBytesPerSecond;}
		}	// End AverageBytesPerSecond



		//--------------------------------------------------------------------
		public short BlockAlign
		{
			get {return m_BlockAlign;}
		}	// End BlockAlign



		//--------------------------------------------------------------------
		public short BitsPerSample
		{
			get {return m_BitsPerSample;}
		}	// End BitsPerSample



		//--------------------------------------------------------------------
		public long StreamLength
		{
			get {return m_StreamLength;}
		}	// End StreamLength



		//--------------------------------------------------------------------
		public long DataStart
		{
			get {return m_DataStart;}
		}	// End DataStart



		//--------------------------------------------------------------------
		public long DataLength
		{
			get {return m_DataLength;}
		}	// End DataLength


		//--------------------------------------------------------------------
		public RiffWaveReader(string fileName)
		{
			try
			{
				// Create and read the FileStream object and BinaryReader, which can
				// be accessed be subclass Manager objects.
				m_Stream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
				// If the file opens but parsing fails with some exception other than
				// RiffParserException, that exception escapes without Cleanup, and the open file
				// stays open until the object is finalized.
				m_Reader = new BinaryReader(m_Stream);
				this.ParseWaveInfo();
			}
			catch (RiffParserException)
			{
				// Clean-up and pass the exception to the caller
				Cleanup();
				throw;
			}
		}


		/////////////////////////////////////////////////////////////////////
		// Reads the input file and parses it to extract data required to play the
		// wav file in DirectSound.  Also retrieves and exposes all other header data
		// (fields denoted as public).
		/////////////////////////////////////////////////////////////////////
		private void ParseWaveInfo()
		{
			try
			{
				//--------------------------------------------------------
				// "RIFF" header                                          |
				//--------------------------------------------------------
				if (Next4chars(m_Reader) != "RIFF")
				{
					throw new RiffParserException("Not a RIFF file");
				}
				// The declared RIFF size is not checked against the real file length, so truncated
				// files still parse.
				m_Reader.ReadInt32();  //get the file length, unused for now.
			
				//--------------------------------------------------------
				// "WAVE" header and skip any extra chunks                |
				//--------------------------------------------------------
				string chunkname;
				if (Next4chars(m_Reader) != "WAVE")
				{
					throw new RiffParserException("Not a WAVE type RIFF file");
				}
				chunkname = Next4chars(m_Reader);
				while (chunkname != "fmt ")
				{
					// Chunk sizes are read as signed values, and RIFF pad bytes after odd-length
					// chunks are not skipped. At end of file, ReadInt32 throws
					// EndOfStreamException, which is not a RiffParserException.
					int length = m_Reader.ReadInt32();
					for (int i = 0; i < length; i++)
					{
						m_Reader.ReadByte();
					}// End for
					chunkname = Next4chars(m_Reader);
				} // End while

				//--------------------------------------------------------
				// "fmt " header                                          |
				//--------------------------------------------------------
				int fmtlength = m_Reader.ReadInt32();

				// A 16-byte fmt body is the minimum holding every field read below; longer bodies
				// are accepted and their extra bytes are skipped.
				if (fmtlength < 16)
				{
					throw new RiffParserException("fmt chunk length less than minimum 16 bytes");
				}

				m_FormatTag = (WaveFormatTag)m_Reader.ReadInt16();
				m_Channels = m_Reader.ReadInt16();
				m_SamplesPerSecond = m_Reader.ReadInt32();
				m_AverageBytesPerSecond = m_Reader.ReadInt32();
				m_BlockAlign = m_Reader.ReadInt16();
				m_BitsPerSample = m_Reader.ReadInt16();

				// "fmt " extensions have been seen in the wild, and unless we
				// skip the balance, subsequent breakage follows.
				for (int i = 16; i < fmtlength; i++)
				{
					// Skips the rest of the fmt chunk so the following chunk id is read from the
					// correct position.
					m_Reader.ReadByte();
				}


				//--------------------------------------------------------
				// "data" header                                          |
				//--------------------------------------------------------
				chunkname = Next4chars(m_Reader);
				while (m_Stream.Position < m_Stream.Length && chunkname != "data")
				{
					// The size is read before the position moves; an odd-sized chunk is followed by
					// one pad byte.
					long size = m_Reader.ReadUInt32();
					m_Stream.Position += size + (size & 1);
					chunkname = Next4chars(m_Reader);
				}

				// Reaching the end of the stream means no data chunk was found. A data chunk id
				// that ends exactly at end of file is also reported as missing.
				if (m_Stream.Position >= m_Stream.Length)
				{
					throw new RiffParserException("data chunk not found");
				}

				// The declared data length is trusted and is not checked against the bytes
				// actually left in the file.
				m_DataLength = m_Reader.ReadInt32();
				// This is the position after the size field, which is the first sample byte.
				m_DataStart = m_Stream.Position;
				m_StreamLength = m_Stream.Length;
			} // End try
			catch (RiffParserException e)
			{
				// Log that the stream is unreadable and pass the exception to the caller
				ErrorLog.LogError(e, "File is not a valid Managed DirectSound RIFF file:\n Please select another.");
				throw;
			} // End catch
		} // End ParseWaveInfo()



		/////////////////////////////////////////////////////////////////////
		// Returns the next 4 bytes from the StreamReader as encoded ascii
		/////////////////////////////////////////////////////////////////////
		private string Next4chars(BinaryReader reader)
		{
			byte[] bytes = new byte[4];
			// Read may return fewer than 4 bytes at end of file; the missing bytes stay zero and
			// the id simply fails to match.
			reader.Read(bytes, 0, bytes.Length);
			return Encoding.ASCII.GetString(bytes, 0, bytes.Length);
		}


		//--------------------------------------------------------------------
		public int GetPCM16DataFrames(
			ref Pcm16Frame[] frameBuf,
			long blockStartIndex,
			int numFrames)
		{
			if (m_Reader == null)
			{
				throw new InvalidOperationException(
					"RiffWaveReader.GetPCM16DataFrames() called while object not readable.");
			} // End if (m_Reader == null)

			// Seeks for every call, so blocks can be read in any order. A start index past the end
			// leaves the remaining frame count negative, and every frame in the buffer is then
			// filled with zeros.
			m_Reader.BaseStream.Position = m_DataStart + blockStartIndex * m_BlockAlign;
			long dataLengthInFrames = (m_DataLength / m_BlockAlign);
			long remainingFramesInFile = dataLengthInFrames - blockStartIndex;
			// The caller's frameBuf must hold at least numFrames entries; each frame is read as
			// left then right.
			if (remainingFramesInFile >= numFrames)
			{
				for (int i = 0; i < numFrames; i++)
				{
					frameBuf[i].Lch = m_Reader.ReadInt16();
					frameBuf[i].Rch = m_Reader.ReadInt16();
				} // End for
				return numFrames;
			}	// End if (remainingFramesInFile >= numFrames)

			int j = 0;

			for (; j < remainingFramesInFile; j++)
			{
				frameBuf[j].Lch = m_Reader.ReadInt16();
				frameBuf[j].Rch = m_Reader.ReadInt16();
			} // End for j

			// Frames past the end of the data are filled with silence so the caller's buffer is
			// always fully written.
			for (; j < numFrames; j++)
			{
				frameBuf[j].Lch = 0;
				frameBuf[j].Rch = 0;
			} // End for j
			// Returns the number of real frames, which can be less than numFrames or negative when
			// the start is past the end.
			return (int)remainingFramesInFile;
		}	// End GetPCM16DataFrames()



		//--------------------------------------------------------------------
		public int GetDataBytes(
			ref byte[] dataBuf,
			long blockStartIndex,
			int numBytes)
		{
			if (m_Reader == null)
			{
				throw new InvalidOperationException(
					"RIFFWaveManager.GetPCM16DataFrames() called while object not readable.");
			} // End if (m_Reader == null)

			// Here blockStartIndex is a byte offset into the data, not a frame index as it is in
			// GetPCM16DataFrames.
			m_Reader.BaseStream.Position = m_DataStart + blockStartIndex;

			long remainingDataBytes = m_DataLength - blockStartIndex;
			int retBytes = 0;

			if (remainingDataBytes > numBytes)
			{
				// Read may return fewer bytes than requested; the shortfall is neither padded nor
				// retried.
				retBytes =  m_Reader.Read(dataBuf, 0, numBytes);
			} // End if (remainingDate > numBytes)
			else if (remainingDataBytes > 0)
			{
				// Read the remaining retBytes and then pad the array with zeroes
				retBytes = m_Reader.Read(dataBuf, 0, (int)remainingDataBytes);
				// Only the range after the bytes actually read is zeroed, so the caller can still
				// use the whole buffer.
				for (int i = retBytes; i < numBytes; i++)
				{
					dataBuf[i] = 0;
				}	// End for (int i = retBytes; i < numBytes; i++)
			} // End else if (remainingDataBytes > 0)
			else
			{
				// Only padding
				for (int i = 0; i < numBytes; i++)
				{
					dataBuf[i] = 0;
				}	// End for (int i = retBytes; i < numBytes; i++)
			} // End else (Padding only)

			// A return of zero means only padding was written.
			return retBytes;
		}	// End GetDataBytes



		//----------------------------------------------------------------
		public override void Close()
		{
			this.Dispose();
		}	// End Close()



		//----------------------------------------------------------------
		protected override void Cleanup()
		{
			try
			{
				if (m_Reader != null)
				{
					m_Reader.Close();
					// GetPCM16DataFrames and GetDataBytes check this null to detect a closed
					// reader.
					m_Reader = null;			// Allow GC reclaim of object
				}
			} // End try
			finally 
			{
				// Closing the reader has already closed the stream, so base.Cleanup closes it a
				// second time.
				base.Cleanup();
			} // End Finally
		} // End Cleanup()

	} // End class RiffWaveReader
} // End namespace DirXSound.Riff
