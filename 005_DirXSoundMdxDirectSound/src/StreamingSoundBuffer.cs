using System;
using System.Threading;
using System.Text;
using System.Diagnostics;
using Microsoft.DirectX.DirectSound;
using DirXSound.Riff;
using System.Windows.Forms;

using AudioErrorLogging = ErrorLogging.ErrorLog;


namespace DirXSound.MdxDirectSound
{
	/// <summary>
	/// The StresmingSoundBuffer can contain and play sound data of arbitrary length by periodically 
	/// moving the data from the RiffReader into the secondarybuffer.
	/// </summary>
	public class StreamingSoundBuffer: MdxSoundBuffer
	{
		#region private member data

		private const int m_StreamBufferSize = 262144;
		private const int m_numberOfSectorsInBuffer = 4;
		private const int m_SectorSize = 65536;

		private BufferPositionNotify[] m_NotificationPositionArray = 
			new BufferPositionNotify[m_numberOfSectorsInBuffer];

		private AutoResetEvent m_NotificationEvent;
		/// <summary>
		/// Fixed at construction because LocateInHardware and LocateInSoftware are set from it when
		/// the buffer is created.
		/// </summary>
		private readonly bool m_inHardware;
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
		private int m_secondaryBufferWritePosition;
		private BufferPositionNotify[] m_EndNotificationPosition = 
			new BufferPositionNotify[1];

		private int m_numberOfDataSectorsTransferred;
		
		private int m_predictedEndIndex;
		#endregion



		/// <summary>
		/// constructs an instance of a specialized secondary directsound buffer than can contain sounds of arbitrary length by
		/// repeatedly copying more data from the riff file. The writes leap ahead of the read position and have to be kickstarted
		/// to work reliably.
		/// </summary>
		/// <param name="fileName"></param>
		/// <param name="dev"></param>
		public StreamingSoundBuffer(string fileName, Device dev) : this(fileName, dev, false)
		{
		}// end constructor 


		/// <summary>
		/// constructs the streaming buffer, located either in hardware or in software
		/// </summary>
		/// <param name="fileName"></param>
		/// the audio file name
		/// <param name="dev"></param>
		/// the directsound device
		/// <param name="inHardware"></param>
		/// true to locate the buffer in hardware, false for software
		public StreamingSoundBuffer(string fileName, Device dev, bool inHardware)
		{
			m_inHardware = inHardware;

			// create the file reader object that will allow us access to the
			// wave data as well as its attributes;
			try
			{
				m_RiffReader = new RiffWaveReader(fileName);
			}
			catch(RiffParserException)
			{
				if (m_RiffReader != null) m_RiffReader.Dispose();
				throw;
			}

			WaveFormat fmt = m_RiffReader.GetMDXWaveFormat();

			BufferDescription descr = new BufferDescription(fmt);
			descr.BufferBytes = m_StreamBufferSize;
			descr.ControlPositionNotify = true;
			descr.CanGetCurrentPosition = true;
			descr.ControlVolume = true;
			// Exactly one placement flag is set, so creating the buffer fails if hardware mixing
			// is asked for and no hardware buffer is available.
			descr.LocateInHardware = m_inHardware;
			descr.LocateInSoftware = !m_inHardware;
			descr.GlobalFocus = true;
			descr.StickyFocus = true;

			// attempt to create the SecondaryBuffer
			try
			{
				m_SecondaryBuffer = new SecondaryBuffer(descr, dev);
				m_SecondaryBuffer.SetCurrentPosition(0);
				m_secondaryBufferWritePosition = 0;

				// Starts at 0, which is full volume, where the other streaming class starts at
				// -600.
				m_SecondaryBuffer.Volume = 0;

				m_NotificationEvent = new AutoResetEvent(false);
				m_EndNotificationPosition[0].EventNotifyHandle = m_NotificationEvent.Handle;

				m_predictedEndIndex = (int)(m_RiffReader.DataLength % m_StreamBufferSize);

				m_MoreWaveDataAvailable = m_RiffReader.DataLength > m_dataBytesSoFar;
				m_State = BufferPlayState.Idle;
			}
			catch(ApplicationException e)
			{
				StringBuilder message = new StringBuilder("Cannot create specified StreamingSoundBuffer:\n");
				message.Append("ApplicationException encountered:\n");
				message.Append(e.ToString());
				// Shows a message box before throwing again, so constructing this class from a
				// thread with no UI still puts up a dialog.
				MessageBox.Show(message.ToString(), 
							"Buffer Specification Error.", 
							MessageBoxButtons.OK, 
							MessageBoxIcon.Exclamation);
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
				m_NotificationPositionArray[i].Offset = ( (i + 1) * StreamingSoundBuffer.m_SectorSize) - 1;
				m_NotificationPositionArray[i].EventNotifyHandle = m_NotificationEvent.Handle;
			}

			m_Notifier = new Notify(m_SecondaryBuffer);
			m_Notifier.SetNotificationPositions(m_NotificationPositionArray, numberOfSectors);

		}//SetNotifications()

		
		/// <summary>
		/// sets a notification point when we are approaching the end of the wave file
		/// </summary>
		void SetEndNotification(int indexInBuffer)
		{
			m_EndNotificationPosition[0].Offset = indexInBuffer;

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
			m_MoreWaveDataAvailable = m_RiffReader.DataLength > m_dataBytesSoFar;
			// Resets the counter of anomalies that DebugReportAnomalies reports.
			m_numSpuriousNotifies = 0;
			m_numberOfDataSectorsTransferred = 0;

			m_DataTransferThread = new Thread(DataTransferActivity);
			m_DataTransferThread.Name = "DataTransferThread";
			
			// bump the priority up a little bit to try to make sure that we never miss a notification event.
			m_DataTransferThread.Priority = ThreadPriority.Highest;

			m_DataTransferThread.Start();

		}// end CreateDataTransferThread()
		
		
		/// the main work loop after the initial
		/// secondary buffer fill has been set. This is where notifications are waited for, buffer
		/// areas read, and the actual data transferred to the secondary buffer.
		void DataTransferActivity()
		{
			bool inPlaySector;
			int prevPlayPositionSectorIndex = 0;

			while(m_MoreWaveDataAvailable)
			{
				if ( m_AbortDataTransfer ) 
				{
					return;
				}

				// Waits with no timeout, so the abort flag is checked only after a notification
				// arrives or EndDataTransferThread signals the event.
				m_NotificationEvent.WaitOne( -1, true );
				if ( m_AbortDataTransfer ) return;
				// A notification while the cursor is still in the sector about to be written is
				// skipped, so data that has not played yet is not overwritten.
				inPlaySector = NotificationInPlaySector();

				if (!inPlaySector)
				{
					// get our output buffer write index to make sure we aren't trying to write over the
					// position of the play cursor
					// lets get this now while we have time and safety
					prevPlayPositionSectorIndex = m_secondaryBufferWritePosition / StreamingSoundBuffer.m_SectorSize;

					// write a block to the secondary buffer
					m_MoreWaveDataAvailable = TransferBlockToSecondaryBuffer();
				}

			}// fill the buffer

			// handle the last sector separately because we need to be sure we read the last
			// block in the wave before trying to send it to the buffer
			System.Array.Clear (m_transferBuffer, 0, m_transferBuffer.Length);

			// Waits until the cursor has left the target sector before writing the silent block
			// over it.
			inPlaySector = true;
			while(inPlaySector)
			{
				m_NotificationEvent.WaitOne( -1, true );
				if ( m_AbortDataTransfer ) return;
				inPlaySector = NotificationInPlaySector();
			}

			// get our output buffer write index
			// to make seure that when the terminating notification comes we were
			// not just writing into the last block of data.
			// lets get this now while we have time and safety
			int prePrevPlayPositionSectorIndex = m_secondaryBufferWritePosition / StreamingSoundBuffer.m_SectorSize;
		
			// Writes the zeroed block after the last data, so playing past the end produces
			// silence.
			WriteBlockToSecondaryBuffer();

			// now load the buffer
			int endIndex = m_dataBytesSoFar % StreamingSoundBuffer.m_StreamBufferSize;

			// set the notification position for the end of the wave
			SetEndNotification(endIndex);

			// now let's just wait until we get a notification in the terminating sector
			bool EndOfWaveReached = false;

			while(!EndOfWaveReached)
			{
				m_NotificationEvent.WaitOne( -1, true );
				if ( m_AbortDataTransfer ) return;

				// get the current play position of the buffer
				int playPos;
				int writePos;
				m_SecondaryBuffer.GetCurrentPosition(out playPos, out writePos);

				// convert to a sector index
				int currentPlayPositionSectorIndex = playPos / StreamingSoundBuffer.m_SectorSize;


				// we should be getting notifies only on the predicted end notification sector
				EndOfWaveReached = currentPlayPositionSectorIndex == prevPlayPositionSectorIndex || 
							   currentPlayPositionSectorIndex == prePrevPlayPositionSectorIndex;
			
				// count anomalous notifications
				if ( !EndOfWaveReached)
				{
					m_numSpuriousNotifies++;
				}


			}// while(!EndOfWaveReached)

			// terminate the stream
			m_SecondaryBuffer.Stop();
			m_State = BufferPlayState.Idle;

		}// DataTransferActivity()


		/// <summary>
		/// determines if the current play position of the buffer is on the same
		/// sector as our write position. If this is the case we've gotten a spurious
		/// notification event of the wrong sort. This should always be checked before
		/// writing to a sector.
		/// </summary>
		/// <returns></returns>
		bool NotificationInPlaySector()
		{
			int playPos;
			int writePos;
			m_SecondaryBuffer.GetCurrentPosition(out playPos, out writePos);

			// convert to Buffer space
			int writebufPos = m_secondaryBufferWritePosition / StreamingSoundBuffer.m_SectorSize;

			// convert to a buffer space information
			int currentPlayPositionSectorIndex = playPos / StreamingSoundBuffer.m_SectorSize;

			// Sectors are compared by index, not by byte, so a cursor anywhere in the write sector
			// counts as a conflict.
			if (writebufPos != currentPlayPositionSectorIndex)
				return false;

			m_numSpuriousNotifies++;
			return true;
		}

		/// <summary>
		/// Does the dirty work of transfering to the 2ndary buffer
		/// and updating the 2ndary write position. Returns false if there is
		/// no more wave data.
		/// </summary>
/*************************************************************************************************/
		bool TransferBlockToSecondaryBuffer()
		{
			// get the next sector of data from Riff
			int bytesWritten = m_RiffReader.GetDataBytes(ref m_transferBuffer,  m_dataBytesSoFar, StreamingSoundBuffer.m_SectorSize);

			// We are updating the m_dataBytesSoFar here to reflect how
			// many bytes have been read from the wave; in DataTxActivity we use
			// this value to determine the endpoint
			m_dataBytesSoFar += bytesWritten;

			// now write the data to the secondary buffer
			WriteBlockToSecondaryBuffer();

			m_numberOfDataSectorsTransferred++;

			//	returns false if there is no more wave data to be read
			if (bytesWritten < StreamingSoundBuffer.m_SectorSize)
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
			// Now write the data to the SecondaryBuffer
			// first write at the current write position
			// We are writing into our Buffer space here
			m_SecondaryBuffer.Write(m_secondaryBufferWritePosition, m_transferBuffer, LockFlag.None );
			
			// then bump the write pointer to the next 64k block
			m_secondaryBufferWritePosition += StreamingSoundBuffer.m_SectorSize;
			// The write position cycles through 0, 65536, 131072 and 196608, then back to 0.
			m_secondaryBufferWritePosition %= StreamingSoundBuffer.m_StreamBufferSize;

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
				// Signal the event so a thread blocked in WaitOne(-1) wakes, sees the abort flag
				// and returns before Join.
				m_NotificationEvent.Set();
				m_DataTransferThread.Join();
				// a signal the thread did not take must not wake the next one
				m_NotificationEvent.Reset();
			}

			m_DataTransferThread = null;
		}


		#region Debug Only

		int m_numSpuriousNotifies;
		#endregion



		/// <summary>
		/// Calls to this method are removed unless DEBUG is defined; it reports a mismatch between
		/// the number of blocks transferred and ceil(DataLength / 65536).
		/// </summary>
		[Conditional("DEBUG")]
		void DebugReportAnomalies()
		{
			int DataSize = (int)Math.Ceiling(m_RiffReader.DataLength / (double)m_SectorSize);

			if (m_numberOfDataSectorsTransferred != DataSize)
				MessageBox.Show((m_numberOfDataSectorsTransferred + " blocks transferred\n" + DataSize + " blocks expected."), 
							"Data Transfer Error.", 
							MessageBoxButtons.OK, 
							MessageBoxIcon.Warning); 

			if (m_numSpuriousNotifies > 0) 
				MessageBox.Show("" + m_numSpuriousNotifies + " Spurious notify events detected during play.\n", "Device driver / DirectSound Bug Detected", MessageBoxButtons.OK, 
				 MessageBoxIcon.Warning); 
		}



		/// <summary>
		/// Clean up all referenced objects, threads, and the underlying unmanaged DirectX
		/// objectss
		/// </summary>
		protected override void Cleanup()
		{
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
				// For a paused buffer, Pause toggles the state back to Playing.
				Pause();
				return;
			}
			else if ( m_State == BufferPlayState.Idle)
			{
				// make sure that any previously existing transfer thread is killed
				EndDataTransferThread();

				SetFillNotifications(m_numberOfSectorsInBuffer);

				// ready to start filling and playing
				m_dataBytesSoFar = 0;
				m_secondaryBufferWritePosition = 0;

				// first seek to the start of the WaveFile data;
				m_SecondaryBuffer.SetCurrentPosition(0);

				// is there more than 64k of data?
				m_MoreWaveDataAvailable = m_RiffReader.DataLength > m_dataBytesSoFar;

	
				// this is a clumsy hack to get around a syncronization problem
				// I have had. Basically when the Notify object sends a DirectXEvent
				// to our DataTransferThread, we seem to lose our first two
				// notification events.
				// This leaves the DataTransferThread permanently one sector behind
				// the secondary buffer write position.
				// To keep this from happening, we write a few datachunk's ahead of
				// the repeated buffer writes.
				CreateDataTransferThread();
				// Fills all 4 sectors before playback starts, so the first notifications only
				// recycle sectors that have already played.
				for(int fillCount = 0; fillCount < 4; fillCount++)
				{
					TransferBlockToSecondaryBuffer();
				}				


				// now start playing the buffer
				m_SecondaryBuffer.SetCurrentPosition(0);
				m_SecondaryBuffer.Volume = 0;
				// Always loops, even for short files; the end is handled by the transfer thread.
				m_SecondaryBuffer.Play(0, BufferPlayFlags.Looping); 

				m_State = BufferPlayState.Playing;

			}// end if ( m_State == BufferPlayState.Idle)

		}// end Play()

/******************************************************************************************/



/******************************************************************************************/
		public override int Pause()
		{
			base.Pause();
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



		/// <summary>
		/// Stops the buffer and its data transfer thread
		/// </summary>
		public override void Stop()
		{
			base.Stop();
			// The buffer is muted first because UnPause may restart a paused buffer before it is
			// stopped.
			m_SecondaryBuffer.Volume = -10000;
			UnPause();
			EndDataTransferThread();
			m_SecondaryBuffer.Stop();
			m_State = BufferPlayState.Idle;
		}
/******************************************************************************************/




	}// end class StreamingSoundBuffer

}// namespace DirXSound.MdxDirectSound
