using System;
using System.IO;
using System.Text;

using ErrorLogging;

namespace DirXSound.Riff
{
	/// <summary>
	/// Summary description for RiffWaveManager.
	/// </summary>
	public abstract class RiffWaveManager : IDisposable
	{

		///////////////////////////////////////////////////////////////////
		//  Non-static data member definitions
		///////////////////////////////////////////////////////////////////
		protected Stream m_Stream;

		// Wave Format to be derived and written in WriteHeader().
		// Note that these are accessible independently of the lower level Stream object,
		// which contains the true length of the stream
		protected WaveFormatTag m_FormatTag;
		/// <summary>
		/// Readers fill these fields from the fmt chunk, and writers fill them through their
		/// setters or SetCD16Info before WriteHeader writes them out.
		/// </summary>
		protected short			m_Channels;
		protected int			m_SamplesPerSecond;
		protected int			m_AverageBytesPerSecond;
		protected short			m_BlockAlign;
		protected short			m_BitsPerSample;

		// These are the actual file values of the data in a readable WAV file.  If
		// this manager object is doing wrting, then these values may not be the same.
		protected long			m_StreamLength;
		/// <summary>
		/// Byte offset of the first sample, just past the data chunk's length field; frame and byte
		/// indexes are counted from here.
		/// </summary>
		protected long			m_DataStart;
		protected long			m_DataLength;  //doesn't count the non data fields of the data CHUNK

		//Traces if Dispose has been completed
		private bool m_Disposed;

		//--------------------------------------------------------------------
		public long Length
		{
			// Reads the live stream, so it throws NullReferenceException once Cleanup has set
			// m_Stream to null.
			get {return m_Stream.Length;}
		}	// End Length



		//--------------------------------------------------------------------
		public bool CanRead
		{
			get {return m_Stream.CanRead;}
		}	// End CanRead



		//--------------------------------------------------------------------
		public bool CanWrite
		{
			get {return m_Stream.CanWrite;}
		}	// End CanWrite



		//--------------------------------------------------------------------
		protected RiffWaveManager()
		{
		}	// End Constructor 



		//--------------------------------------------------------------------
		public string WaveFormatAsString()
		{
			StringBuilder s = new StringBuilder("MDX WaveFormat Properties:\n");

			s.AppendFormat("AverageBytesPerSecond:  {0}\n",	m_AverageBytesPerSecond);
			s.AppendFormat("BitsPerSample:          {0}\n",	m_BitsPerSample);
			s.AppendFormat("BlockAlign:             {0}\n",	m_BlockAlign);
			s.AppendFormat("Channels:               {0}\n",	m_Channels);
			s.AppendFormat("FormatTag:              {0}\n",	m_FormatTag);
			s.AppendFormat("SamplesPerSecond:       {0}\n",	m_SamplesPerSecond);
			return s.ToString();
		}	// End WaveFormatAsString


		//--------------------------------------------------------------------
		public string WaveFileInfoAsString()
		{
			string waveFormatString = WaveFormatAsString();
			StringBuilder s = new StringBuilder(waveFormatString);

			s.AppendFormat("\n");
			// No newline separates these three fields, so they run together on one line of output.
			s.AppendFormat("Stream length is       {0}",	m_StreamLength);
			s.AppendFormat("Data field starts at byte position {0}",	m_DataStart);
			s.AppendFormat("Data field length is   {0}",	m_DataLength);

			return s.ToString();
		} // End WaveFileInfoAsString()


		//--------------------------------------------------------------------
		public Microsoft.DirectX.DirectSound.WaveFormat GetMDXWaveFormat()
		{
			// DirectSound is handed only PCM; Float and None are rejected with a FormatException
			// instead of being converted.
			if (m_FormatTag != WaveFormatTag.Pcm)
			{
				throw new FormatException(
					"RIFFWaveManager object represents a non-pcm 16 file.");
			} // End if (m_FormatTag != WaveFormatTag.Pcm)

			Microsoft.DirectX.DirectSound.WaveFormat waveFormat = new Microsoft.DirectX.DirectSound.WaveFormat();
			waveFormat.FormatTag			= Microsoft.DirectX.DirectSound.WaveFormatTag.Pcm;
			waveFormat.AverageBytesPerSecond= m_AverageBytesPerSecond;
			waveFormat.BitsPerSample		= m_BitsPerSample;
			waveFormat.BlockAlign			= m_BlockAlign;
			waveFormat.Channels				= m_Channels;
			waveFormat.SamplesPerSecond		= m_SamplesPerSecond;

			return waveFormat;
		} // End GetMDXWaveFormat


		//--------------------------------------------------------------------
		public long ByteAddressToFrameIndex(long byteAddressInFile)
		{
			// Integer division truncates toward zero, so an address part-way through a frame maps
			// to that frame's index, and an address before the data start gives zero or a negative
			// index. For example, with data at 44 and a block align of 4, address 50 gives frame
			// 1.
			long blockIndex = (byteAddressInFile - m_DataStart) / m_BlockAlign;

			return blockIndex;
		}	// End ByteAddressToFrameIndex



		//----------------------------------------------------------------
		public virtual void Close()
		{
			Dispose();
		}	// End Close()


		protected bool Disposed
		{
			get
			{
				bool disposed;

				// The lock matches the one in Dispose, so a reader on another thread never sees
				// the flag while Cleanup is still running.
				lock (this)
				{
					disposed = m_Disposed;
				}
				return disposed;
			}
		}

		//----------------------------------------------------------------
		public void Dispose()
		{
			lock (this)
			{
				if (!m_Disposed)
				{
					// The flag is set only after Cleanup returns, so if Cleanup throws, a later
					// Dispose call will try the cleanup again.
					Cleanup();

					m_Disposed = true;
					// After explicit disposal the finalizer is skipped; until then the finalizer
					// still runs Cleanup.
					GC.SuppressFinalize(this);
				} // End if (this.m_Disposed)
			} // End lock (this)
		} // End Dispose() 

		protected virtual void Cleanup()
		{
			if (m_Stream != null)
			{
				m_Stream.Close();
				m_Stream = null;
			} // End if (m_Stream != null)
		} // End Silent Cleanup



		~RiffWaveManager()
		{
			// This runs on the finalizer thread without taking the lock and without checking
			// m_Disposed.
			this.Cleanup();
		}

	} // End class RiffWaveManager
} // End Namespace DirXSound.Riff
