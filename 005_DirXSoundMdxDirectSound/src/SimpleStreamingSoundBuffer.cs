using System;
using System.Threading;
using Microsoft.DirectX.DirectSound;
using DirXSound.Riff;
using AudioErrorLogging = ErrorLogging.ErrorLog;


namespace DirXSound.MdxDirectSound
{
	/// <summary>
	/// A SecondaryBuffer that allows the playing of arbitratily long audio files
	/// </summary>
	public class SimpleStreamingSoundBuffer: MdxSoundBuffer
	{
		#region private member data

		/// <summary>
		/// The stream buffer is 4 sectors of 65536 bytes each, so 4 * 65536 = 262144; the three
		/// constants must stay consistent with one another.
		/// </summary>
		private const int m_StreamBufferSize = 262144;
		private const int m_numberOfSectorsInBuffer = 4;
		private const int m_SectorSize = 65536;

		/// <summary>
		/// One notification is set at the last byte of each sector, so the event fires each time
		/// playback finishes a sector.
		/// </summary>
		private BufferPositionNotify[] m_NotificationPositionArray = 
			new BufferPositionNotify[m_numberOfSectorsInBuffer];

		private AutoResetEvent m_NotificationEvent;
		private Notify m_Notifier;
		private byte[] m_transferBuffer = new byte[ m_SectorSize ];
		private Thread m_DataTransferThread;

		/// <summary>
		/// the object that handles all access to the source data while it is in a file on disk.
		/// </summary>
		private RiffWaveReader m_RiffReader;
		
		private bool m_MoreWaveDataAvailable;
		private bool m_AbortDataTransfer;
		private int m_dataBytesSoFar;
		/// <summary>The byte of the wave data that the looping buffer's start holds when playing begins.</summary>
		private int m_playStartByte;
		private int m_secondaryBufferWritePosition;
		/// <summary>
		/// A single-entry array, because SetNotificationPositions takes an array; it replaces the
		/// four fill notifications near the end of the wave.
		/// </summary>
		private BufferPositionNotify[] m_EndNotificationPosition = 
			new BufferPositionNotify[1];

		private int m_numberOfDataSectorsTransferred;
		
		private int m_predictedEndIndex;
		#endregion

		/// <summary>
		/// the volume of the buffer
		/// </summary>
		public int Volume
		{
			get {return m_SecondaryBuffer.Volume;}
			set {m_SecondaryBuffer.Volume = value;}
		}

		/// <summary>
		/// A SecondaryBuffer that allows the playing of arbitratily long audio files
		/// </summary>
		/// <param name="fileName"></param>
		/// the audio file name
		/// <param name="dev"></param>
		/// the directsound device
		public SimpleStreamingSoundBuffer(string fileName, Device dev)
		{
			// create the file reader object that will allow us access to the
			// wave data as well as its attributes;

			try
			{
				m_RiffReader = new RiffWaveReader(fileName);
			}
			catch(RiffParserException)
			{
				// The constructor threw, so m_RiffReader was never assigned and is still null
				// here; in practice this check never disposes anything.
				if (m_RiffReader != null) m_RiffReader.Dispose();
				throw;
			}

			WaveFormat fmt = m_RiffReader.GetMDXWaveFormat();

			BufferDescription descr = new BufferDescription(fmt);
			descr.BufferBytes = m_StreamBufferSize;
			descr.ControlPositionNotify = true;
			descr.CanGetCurrentPosition = true;
			descr.ControlVolume = true;
			descr.ControlFrequency = true;
			descr.LocateInSoftware = true;
			descr.GlobalFocus = true;
			descr.StickyFocus=true;

			// attempt to create the SecondaryBuffer including playing
			// the stream in HW or SW.
			try
			{
				m_SecondaryBuffer = new SecondaryBuffer(descr, dev);
				m_SecondaryBuffer.SetCurrentPosition(0);
				m_secondaryBufferWritePosition = 0;

				// The buffer starts 600 hundredths of a decibel (6 dB) below full volume.
				m_SecondaryBuffer.Volume = -600;

				m_NotificationEvent = new AutoResetEvent(false);
				// Both the end notification and the fill notifications signal this one event, so
				// the transfer thread cannot tell them apart by the handle and has to check the
				// play position instead.
				m_EndNotificationPosition[0].EventNotifyHandle = m_NotificationEvent.Handle;

				// This is where the data ends within the looping buffer when playback starts at
				// byte 0; for example, 300000 % 262144 = 37856.
				m_predictedEndIndex = (int)(m_RiffReader.DataLength % m_StreamBufferSize);

				m_MoreWaveDataAvailable = true;
				m_State = BufferPlayState.Idle;
			}
			catch(ApplicationException e)
			{
				throw e;
			}	

		}// end constructor


		/// <summary>
		/// Our initial buffer fill writes enough data to fill the whole
		/// buffer so we don't actually need to set notifications in
		/// this first batch. But in any case we seem to have to do so
		/// in order to have terminating notification work.
		/// </summary>
		/// <param name ="numberOfSectors"></param>
		void SetFillNotifications(int numberOfSectors)
		{
			for(int i = 0; i < numberOfSectors; i++)
			{
				// For example, sector 1 gives (1 + 1) * 65536 - 1 = 131071, the last byte of that
				// sector.
				m_NotificationPositionArray[i].Offset = ( (i + 1) * m_SectorSize) - 1;
				m_NotificationPositionArray[i].EventNotifyHandle = m_NotificationEvent.Handle;
			}

			// A new Notify is created each time Play or PlayAt runs; notification positions can
			// only be set while the buffer is stopped, so this must happen before Play is called.
			m_Notifier = new Notify(m_SecondaryBuffer);
			m_Notifier.SetNotificationPositions(m_NotificationPositionArray, numberOfSectors);

		}//SetNotifications()

		
		/// <summary>
		/// sets a notification point when we are approaching the end of the wave file
		/// </summary>
		void SetEndNotification(int indexInBuffer)
		{
			m_EndNotificationPosition[0].Offset = indexInBuffer;

			// Stops the buffer because DirectSound rejects new notification positions while a
			// buffer is playing.
			m_SecondaryBuffer.Stop();

			// replace the fill notifications with the terminating notification
			m_Notifier.SetNotificationPositions(m_EndNotificationPosition, 1);

			// resume play
			m_SecondaryBuffer.Play(0, BufferPlayFlags.Looping);

		}// end SetEndNotification


		/// <summary>
		/// creates a thread to run DataTransferActivity
		/// </summary>
		void CreateDataTransferThread()
		{
			m_AbortDataTransfer = false;
			// This value is set again from the current data offset, so PlayAt's starting byte is
			// taken into account.
			m_MoreWaveDataAvailable = m_RiffReader.DataLength > m_dataBytesSoFar;
			m_numberOfDataSectorsTransferred = 0;

			m_DataTransferThread = new Thread(DataTransferActivity);
			m_DataTransferThread.Name = "DataTransferThread";
			
			// bump the priority up a little bit to try to make sure that we never miss a notification event.
			m_DataTransferThread.Priority = ThreadPriority.Highest;

			// The thread starts before the initial blocks are written; it blocks on the event
			// until the first notification fires after Play.
			m_DataTransferThread.Start();

		}// end CreateDataTransferThread()
		
		
		/// the main work loop after the initial
		/// secondary buffer fill has been set. This is where notifications are waited for, buffer
		/// areas read, and the actual data transferred to the secondary buffer.
		void DataTransferActivity()
		{
			int currentPlayPositionSectorIndex = 0;

			while(m_MoreWaveDataAvailable)
			{
				if ( m_AbortDataTransfer ) 
				{
					return;
				}

				try
				{
					// give the notifier one millisecond to tell us we have a notification;
					// otherwise abandon this event and check if we need an abort signal.
					while ( !m_NotificationEvent.WaitOne(1, true) )
					{
						if ( m_AbortDataTransfer ) return;
					}
				}
				catch (Exception e)
				{
					ErrorLogging.ErrorLog.LogError(e, "DataTransferActivity");
				}

				// get our output buffer write index to make sure we aren't trying to write over the
				// position of the play cursor
				// lets get this now while we have time and safety
				currentPlayPositionSectorIndex = m_secondaryBufferWritePosition / m_SectorSize;

				// write a block to the secondary buffer
				m_MoreWaveDataAvailable = TransferBlockToSecondaryBuffer();

			}// fill the buffer

			// send an empty block ahead of the terminating block
			// this is clumsy, as most of these variables should be members.
			// hook 5th notification event
			System.Array.Clear (m_transferBuffer, 0, m_transferBuffer.Length);

			// give the other thread 5 milliseconds to let us know if it needs to
			// write anything else
			m_NotificationEvent.WaitOne(5, true);
			// get our new write position in the buffer
			int numbercurrentPlayPositionSector = m_secondaryBufferWritePosition / m_SectorSize;
			
			// write the empty block
			WriteBlockToSecondaryBuffer();

			// now load the terminating block
			int endIndex = (m_dataBytesSoFar - m_playStartByte) % m_StreamBufferSize;

			// set the notification position for the end of the wave
			SetEndNotification(endIndex);

			// now let's just wait until we get a notification in the terminating sector
			bool EndOfWaveReached = false;

			while(!EndOfWaveReached)
			{
				if ( m_AbortDataTransfer )
					return;

				while ( !m_NotificationEvent.WaitOne(1, true) )
				{
					if ( m_AbortDataTransfer ) return;
				}

				// get the current play position of the buffer
				int playPos;
				int writePos;
				m_SecondaryBuffer.GetCurrentPosition(out playPos, out writePos);

				// convert to a sector index
				int secondaryBufferCurrentPlayPositionSectorIndex = playPos / m_SectorSize;


				// we should be getting notifies only on the predicted end notification sector
				EndOfWaveReached = secondaryBufferCurrentPlayPositionSectorIndex == currentPlayPositionSectorIndex || 
							   secondaryBufferCurrentPlayPositionSectorIndex == numbercurrentPlayPositionSector;

			}// while(!EndOfWaveReached)

			// terminate the stream
			m_SecondaryBuffer.Stop();
			// Playback ended on its own, so the next Play call refills the buffer from the
			// beginning of the wave.
			m_State = BufferPlayState.Idle;

		}// DataTransferActivity()


		/// <summary>
		/// Does the dirty work of transfering to the 2ndary buffer
		/// and updating the 2ndary write position. Returns false if there is
		/// no more wave data.
		/// </summary>
/*************************************************************************************************/
		bool TransferBlockToSecondaryBuffer()
		{
			// get the next sector of data from Riff
			int bytesWritten = m_RiffReader.GetDataBytes(ref m_transferBuffer,  m_dataBytesSoFar, m_SectorSize);

			// update the place in the wave file
			m_dataBytesSoFar += bytesWritten;

			// now write the data to the secondary buffer
			WriteBlockToSecondaryBuffer();

			m_numberOfDataSectorsTransferred++;

			//	returns false if there is no more wave data to be read
			if (bytesWritten < m_SectorSize)
				return false;
			else
				return true;

		}//TransferBlockToSecondaryBuffer()



		/// <summary>
		/// Does the dirty work of transfering to the 2ndary buffer
		/// and updating the 2ndary write position.
		/// </summary>
		void WriteBlockToSecondaryBuffer()
		{
			// now write the data to the SecondaryBuffer
			try
			{
				// first write at the current write position
				m_SecondaryBuffer.Write(m_secondaryBufferWritePosition, m_transferBuffer, LockFlag.None );
				
				// then bump the write pointer to the next 64k block
				m_secondaryBufferWritePosition += m_SectorSize;
				// Wraps the write position back to 0 after the fourth sector (4 * 65536 = 262144),
				// which keeps writes inside the looping buffer.
				m_secondaryBufferWritePosition %= m_StreamBufferSize;
			}
			catch(Exception ex)
			{
				// A failed write is only logged; the write position is not advanced, so the next
				// attempt targets the same sector.
				AudioErrorLogging.LogError(ex);
			}

		}//WriteBlockToSecondaryBuffer()
/*************************************************************************************************/


		/// <summary>
		/// kills the DataTxThread and immediately returns if there is no data
		/// transfer thread
		/// </summary>
		void EndDataTransferThread()
		{
			if (m_DataTransferThread == null)
				return;

			if(m_DataTransferThread.IsAlive)
			{
				m_AbortDataTransfer = true;
				// Waits until the thread has seen the abort flag, so it no longer uses the shared
				// fields when a new thread starts; its waits last 1 ms, or 5 ms before the last block.
				m_DataTransferThread.Join();
			}

			m_DataTransferThread = null;
		}




		/// <summary>
		/// Clean up all referenced objects, threads, and the underlying unmanaged DirectX
		/// objectss
		/// </summary>
		protected override void Cleanup()
		{
			// The thread must stop before the event, notifier and reader it uses are closed.
			EndDataTransferThread();

			if ( m_NotificationEvent != null) m_NotificationEvent.Close();
			if ( m_Notifier != null ) m_Notifier.Dispose();
			if ( m_RiffReader != null ) m_RiffReader.Close();

			base.Cleanup();
		}
	
		
		/// <summary>
		/// Set the buffer playing; works from the Stop or Paused state
		/// </summary>
/******************************************************************************************/
		public override void Play()
		{
			base.Play();

			if (m_State == BufferPlayState.Paused)
			{
				// For a paused buffer, Pause toggles the state back to Playing, so resume goes
				// through the same path.
				Pause();
				return;
			}
			else if ( m_State == BufferPlayState.Idle)
			{
				// make sure that any previously existing transfer thread is killed
				EndDataTransferThread();
				// Sets the four fill notifications again, because SetEndNotification replaced them
				// during the previous run.
				SetFillNotifications(m_numberOfSectorsInBuffer);

				// ready to start filling and playing
				m_dataBytesSoFar = m_playStartByte = 0;
				m_secondaryBufferWritePosition = 0;

				// first seek to the start of the WaveFile data;
				m_SecondaryBuffer.SetCurrentPosition(0);

				// is there more than 64k of data?
				m_MoreWaveDataAvailable = m_RiffReader.DataLength > m_dataBytesSoFar;

				// we're going to write 3 data chunk's worth of source data to the Secondary
				// buffer before we begin playing it. This means we get a couple of notification events
				// without performing a transfer. This gives us wiggle room if the DataTransfer thread
				// misses a couple of notification events. This is probably not guaranteed to work.
				CreateDataTransferThread();
				// Fills 3 of the 4 sectors before play starts, so the first notifications land on
				// sectors that already hold data.
				for(int fillCount = 0; fillCount < 3; fillCount++)
				{
					TransferBlockToSecondaryBuffer();
				}				

				m_SecondaryBuffer.SetCurrentPosition(0);
				// Assigns the buffer's own volume to itself, so the current volume is kept as it
				// is.
				m_SecondaryBuffer.Volume = Volume;
				// If the whole file fit in the initial blocks, the buffer plays once without
				// looping, so it does not repeat.
				if (m_RiffReader.DataLength > m_dataBytesSoFar)
					m_SecondaryBuffer.Play(0, BufferPlayFlags.Looping); 
				else
					m_SecondaryBuffer.Play(0, BufferPlayFlags.Default); 

				m_State = BufferPlayState.Playing;

			}

		}// Play()

/***************************************************************************************************/	


/***************************************************************************************************/	
		public override void PlayAt(int bytes)
		{
			// A byte offset equal to the current file position is handled as a plain Play call,
			// which also resumes a paused buffer.
			if (m_dataBytesSoFar == bytes)
			{
				Play();
				return;
			}

			base.PlayAt(bytes);
			// An offset at or past the end of the data does nothing except the dispose check.
			if (bytes < m_RiffReader.DataLength)
			{
				// make sure that any previously existing transfer thread is killed
				EndDataTransferThread();
				// Notification positions can only be set on a stopped buffer.
				m_SecondaryBuffer.Stop();
				SetFillNotifications(m_numberOfSectorsInBuffer);

				// ready to start filling and playing
				m_dataBytesSoFar = m_playStartByte = bytes;
				m_secondaryBufferWritePosition = 0;

				// first seek to the start of the WaveFile data;
				m_SecondaryBuffer.SetCurrentPosition(0);

				// is there more than 64k of data?
				m_MoreWaveDataAvailable = m_RiffReader.DataLength > m_dataBytesSoFar;

				// we're going to write 3 data chunk's worth of source data to the Secondary
				// buffer before we begin playing it. This means we get a couple of notification events
				// without performing a transfer. This gives us wiggle room if the DataTransfer thread
				// misses a couple of notification events. This is probably not guaranteed to work.
				CreateDataTransferThread();
				for(int fillCount = 0; fillCount < 3; fillCount++)
				{
					TransferBlockToSecondaryBuffer();
				}				

				m_SecondaryBuffer.SetCurrentPosition(0);
				m_SecondaryBuffer.Volume = Volume;
				if (m_RiffReader.DataLength > m_dataBytesSoFar)
					m_SecondaryBuffer.Play(0, BufferPlayFlags.Looping); 
				else
					m_SecondaryBuffer.Play(0, BufferPlayFlags.Default); 

				m_State = BufferPlayState.Playing;
			}

		}// end PlayAt()
		/***************************************************************************************************/	

/******************************************************************************************/
		public override int Pause()
		{
			base.Pause();
			// The position is read before any state change, so it is returned even when the call
			// resumes playback; it is a position in the looping buffer, not in the file.
			int PlayPosition = m_SecondaryBuffer.PlayPosition;

			if (m_State == BufferPlayState.Playing)
			{
				// we want these to be accurate to the paused position
				m_SecondaryBuffer.Stop();
				m_State = BufferPlayState.Paused;				
			}
						
			else if (m_State == BufferPlayState.Paused)
			{
				// restart
				m_SecondaryBuffer.Play(0, BufferPlayFlags.Looping);
				m_State = BufferPlayState.Playing;				
			}
			
			return PlayPosition;
		}


		/// <summary>
		/// Start a paused buffer
		/// </summary>
		void UnPause()
		{
			if (m_State == BufferPlayState.Paused)
			{
				// restart
				m_SecondaryBuffer.Play(0, BufferPlayFlags.Looping);
				m_State = BufferPlayState.Playing;				
			}

		}

/******************************************************************************************/



/******************************************************************************************/
		public override void Stop()
		{
			base.Stop();
			if ( m_SecondaryBuffer != null && ! m_SecondaryBuffer.Disposed)
			{
				// The buffer is silenced first, because UnPause may start it playing briefly
				// before it is stopped; its volume is restored once it has stopped.
				int volume = m_SecondaryBuffer.Volume;
				m_SecondaryBuffer.Volume = -10000;
				// A paused buffer is resumed first so that the state is Playing before the thread
				// ends and the buffer stops.
				UnPause();
				EndDataTransferThread();
				m_SecondaryBuffer.Stop();
				m_SecondaryBuffer.Volume = volume;
			}

			m_State = BufferPlayState.Idle;
		}
/******************************************************************************************/

		public int LengthInSamples
		{
			get 
			{ 
				// For example, 176400 data bytes at 16 bits in stereo gives 176400 / 2 / 2 = 44100
				// samples.
				return (int)m_RiffReader.DataLength/(m_RiffReader.BitsPerSample/8)/m_RiffReader.Channels;
			}
		}
		
		
		public Array CreateWaveForm(out long MaxAmplitude)
		{
			// Loads the whole data chunk into memory at once; memory use grows with the file size.
			byte[] myWaveData = new byte[m_RiffReader.DataLength];
			m_RiffReader.GetDataBytes(ref myWaveData, 0, (int)m_RiffReader.DataLength);

			// Takes one reading every 104 bytes, so 104000 data bytes produce 1000 values.
			int NUMBER_OF_SAMPLES = (int)(m_RiffReader.DataLength / 104);
			int STEP = 104;

			MaxAmplitude = -1;
			Array returnvalue = new int[NUMBER_OF_SAMPLES];

			for (int i = 0; i < NUMBER_OF_SAMPLES; i++)
			{
				if (i*STEP >= myWaveData.Length)
					break;
				// Reads 4 bytes at each step as a single Int32 whatever the sample format, then
				// divides by 4; the last step needs i*104 + 4 to be no more than the data length.
				int sample = BitConverter.ToInt32(myWaveData, i*STEP) / 4;
				returnvalue.SetValue(sample, i);
				if (Math.Abs(sample) > MaxAmplitude)
					MaxAmplitude = Math.Abs(sample);
			}
			myWaveData = null;
			// Forces a collection to reclaim the full copy of the data straight away.
			GC.Collect();

			return returnvalue;
		}

		/// <summary>
		/// Reads raw bytes from the data portion of the wave, starting at
		/// the given byte index.
		/// </summary>		
		/// <returns></returns>
		public int GetDataBytes(ref byte[] dataBuf, long blockStartIndex, int numBytes)
		{
			int bytesRead = m_RiffReader.GetDataBytes(ref dataBuf, blockStartIndex, numBytes);
			
			return bytesRead;
		}


		public WaveFormat GetWaveFormat()
		{
			return m_SecondaryBuffer.Format;
		}


	}// end class SimpleStreamingSoundBuffer

}// end namespace
