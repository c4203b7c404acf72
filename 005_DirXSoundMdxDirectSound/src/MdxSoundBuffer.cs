using System;
using Microsoft.DirectX.DirectSound;

namespace DirXSound.MdxDirectSound
{
	/// <summary>
	/// defines the soundbuffer objects that represents a wave file in
	/// Directsound
	/// </summary>
	public abstract class MdxSoundBuffer : IPlayable, IDisposable
	{
		protected SecondaryBuffer m_SecondaryBuffer;
		protected BufferPlayState m_State;
		
		private bool m_Disposed = false;

		
		/// <summary>
		/// The length in bytes of the data portion of the wave
		/// </summary>
		public int BufferLength
		{
			// Reads the buffer's capabilities, so the value is the size of the secondary buffer
			// rather than the length of the wave file; for the streaming classes it is always
			// 262144.
			get {return m_SecondaryBuffer.Caps.BufferBytes;}
		}
				
		/// <summary>
		/// the channels attribute of the wave
		/// </summary>
		public int Channels
		{
			get {return m_SecondaryBuffer.Format.Channels;}
		}
				
		/// <summary>
		/// indicates the bits per sample
		/// </summary>
		public int BitsPerSample
		{
			get {return m_SecondaryBuffer.Format.BitsPerSample;}
		}

		/// <summary>
		/// indicates the frequency in hertz at which the waveform was sampled
		/// </summary>
		public int Frequency
		{
			// The getter returns the sampling rate from the buffer format, while the setter
			// changes the playback frequency, so a value that was set is not read back here.
			get {return m_SecondaryBuffer.Format.SamplesPerSecond;}
			set {m_SecondaryBuffer.Frequency = value;}
		}

		
		/// <summary>
		/// indicates whether or not the buffer is playing
		/// </summary>
		public bool Playing
		{
			get {return m_State == BufferPlayState.Playing;}
		}


		/// <summary>
		/// This facilitates block by block examination of the waveform's data
		/// as an array of the unsigned 8-bit integers.
		/// </summary>
		/// <param name="bufferStartingLocation"></param>
		/// The index into the buffer data to start reading.
		/// Note that a byte index not a sample index is used
		/// <param name="returnedDataType"></param>
		/// specifies a type into which the resulting data should be converted.
		/// <param name="flag"></param>
		/// 
		/// <returns></returns>
		public Array Read(int bufferStartingLocation, Type returnedDataType, LockFlag flag, params int[] ranks)
		{
			// The offset is a byte index into the secondary buffer, not into the wave file, so a
			// streaming buffer only exposes whichever blocks are currently loaded.
			return m_SecondaryBuffer.Read(bufferStartingLocation, returnedDataType, flag, ranks);

		}// Read

		/// <summary>
		/// Only subclasses create and assign m_SecondaryBuffer; every member that reads it assumes
		/// a subclass has already done so.
		/// </summary>
		protected MdxSoundBuffer() {;}


		/// <summary>
		/// directs the buffer to start playing at the souce's current 
		/// position as determined by Pause()
		/// </summary>
		public virtual void Play()
		{
			if (Disposed)
				throw new ObjectDisposedException ("MdxSoundBuffer");
		}


		/// <summary>
		/// used to start playing the source at a fixed offset from the beginning of
		/// the buffer's data portion
		/// </summary>
		/// <param name="bytes"></param>
		/// The offset from the beginning of the buffer's data portion at
		/// which the buffer will start to play.
		public virtual void PlayAt(int bytes)
		{
			if (Disposed)
				throw new ObjectDisposedException ("MdxSoundBuffer");
		}


		/// <summary>
		/// Allows you to pause a source and restart it at the same point later.
		/// </summary>
		/// <returns></returns>
		public virtual int Pause()
		{
			if (Disposed)
				throw new ObjectDisposedException ("MdxSoundBuffer");
			// The base class has no playback cursor, so 0 is returned only to satisfy the
			// signature; subclasses return the real play position.
			return 0;
		}


		/// <summary>
		/// Stop the playing of the source. The next call to Play will start
		/// the buffer at its beginning.
		/// </summary>
		public virtual void Stop()
		{
			if (Disposed)
				throw new ObjectDisposedException ("MdxSoundBuffer");
		}
		
		/// <summary>
		/// little hack to keep track of whether or not this object has already had
		/// its clean up method called
		/// </summary>
		protected bool Disposed
		{
			get
			{
				// Takes the same lock as Dispose, so a caller never sees the flag part-way through
				// a dispose.
				lock (this)
					return m_Disposed;
			}
		}


		/// <summary>
		/// call this when disposing this object
		/// </summary>
		public void Dispose()
		{
			lock (this)
			{
				// Makes repeated Dispose calls harmless: Cleanup runs once, and the finalizer is
				// suppressed only after it has run.
				if (!m_Disposed)
				{
					Cleanup();
					m_Disposed = true;
					GC.SuppressFinalize(this); 
				}
			}
		}
	
	
		/// <summary>
		/// each child class needs to define its own unique way of releasing
		/// system resources
		/// </summary>
		protected virtual void Cleanup()
		{
			// Setting the field to null lets a later call from the finalizer skip a buffer that
			// has already been released.
			if (m_SecondaryBuffer != null)
			{
				m_SecondaryBuffer.Dispose();
				m_SecondaryBuffer = null;
			}
		}
	

		/// <summary>
		/// finalizer called by garbage collection. Ugly but safe.
		/// </summary>
		~MdxSoundBuffer()
		{
			// Runs Cleanup without the lock and without setting m_Disposed; this path is reached
			// only when Dispose was never called.
			Cleanup();
		}

	}// end class MdxSoundBuffer

}// end namespace
