/*
 * Keeps a list of ZuSound clips placed on animation frames and drives their preview, mixing and
 * export level. Every add goes through Add(object), which casts to ZuSound and raises mLastFrame;
 * Remove, Remove(string) and RemoveRange dispose what they take out, while RemoveReference does
 * not. PlaySoundFrame plays one frame and starts a timer whose tick stops all sounds, whereas
 * PlayFromFrame keeps sounds in step during continuous playback. GetSoundFrameBytes mixes the
 * 16-bit samples of the active, unmuted sounds and scales them by VolumeScale, which stays 1 until
 * CalcVolumeScale derives it from GetPeakAudioSample. Serialization stores a count and then each
 * sound keyed by its index.
 */
using System;
using System.IO;
using System.Collections;
using System.Windows.Forms;
using System.Threading;
using System.Runtime.Serialization;
using Microsoft.DirectX.DirectSound;

namespace ZuiOSLib
{
	[Serializable()]
	public class ZuSoundCollection : ArrayList, ISerializable
	{
		/// <summary>
		/// Raised only in Add(object); the LastFrame property does not read it but rescans the
		/// list.
		/// </summary>
		int mLastFrame;
		/// <summary>
		/// Frame passed to the most recent PlaySoundFrame call.
		/// </summary>
		int mLastSingleFramePlayed = 0;
        /// <summary>
        /// Pairs one sound's frame bytes with that sound's own VolumeScaler while
        /// GetPeakAudioSample scans for the peak.
        /// </summary>
        private struct SndSampleInfo
        {
            public byte[] sndBytes;
            public double VolumeScale; //trimmed sounds need to be scaled down to compensate for loss of data

        } ;
		/// <summary>
		/// Fires one frame period after PlaySoundFrame starts it and stops the preview.
		/// </summary>
		private Multimedia.Timer playBackTimer;

		/// <summary>
		/// Reads keys "0" to count-1 through this.Add so that mLastFrame is updated; the timer is
		/// created here too, because the other constructor does not run on deserialization.
		/// </summary>
		public ZuSoundCollection(SerializationInfo info, StreamingContext ctxt) 
		{
			int count = (int)info.GetValue("NumberOfSounds",typeof(int));
			for(int n=0;n<count;n++)
			{
				ZuSound tSnd = (ZuSound)info.GetValue(n.ToString(), typeof(ZuSound));
				this.Add(tSnd);
			}

			playBackTimer = new Multimedia.Timer();
			playBackTimer.Tick += new EventHandler(playBackTimer_Tick);
		}

		/// <summary>
		/// Writes the same keys that the deserialization constructor reads back.
		/// </summary>
		public void GetObjectData(SerializationInfo info, StreamingContext ctxt) 
		{
			info.AddValue("NumberOfSounds", this.Count);
			int i = 0;
			foreach(ZuSound snd in this)
			{
				info.AddValue(i.ToString(), snd);
				i++;
			}
		}



		public int LastSingleFramePlayed
		{
			get{return mLastSingleFramePlayed;}
		}

		/// <summary>
		/// Returns 0 for an empty collection.
		/// </summary>
		public int LastFrame
		{
			get
			{
				int last = 0;
				foreach(ZuSound snd in this)
				{
					if(snd.AnimationEndFrame>last)
					{
						last = snd.AnimationEndFrame;
					}
				}
				return last;
			}
		}

		/// <summary>
		/// Scale applied to every mixed sample in GetSoundFrameBytes.
		/// </summary>
		private double VolumeScale = 1;

		public ZuSoundCollection(PrideNixProject reProject) 
		{

			playBackTimer = new Multimedia.Timer();
			playBackTimer.Tick += new EventHandler(playBackTimer_Tick);
		}

		private void playBackTimer_Tick(object sender, EventArgs e)
		{
			// Stopping the timer first makes each Start produce a single tick.
			playBackTimer.Stop();
			StopAllSounds();
		}

		public void StopAllSounds()
		{
			for(int n =0;n<this.Count;n++)
			{
				ZuSound tSnd = (ZuSound)this[n];
				tSnd.Stop();
			}
		}

		public void Add(ZuSound snd, int Position)
		{
			// Later playback offsets are computed as frame minus this value.
			snd.UnTrimmedStartFrame = Position;
			this.Add(snd);
		}

		public override int Add(object value)
		{
			// A value that is not a ZuSound throws InvalidCastException here, so Add(ZuSound, int)
			// and the base ArrayList callers all end up here.
			ZuSound itm = (ZuSound)value;
			
			if(itm.AnimationEndFrame>mLastFrame)
			{
				mLastFrame = itm.AnimationEndFrame;
			}
			return base.Add(itm);
			
		}

		/// <summary>
		/// Each sound is stopped first; those active at the frame restart at their local offset
		/// with default volume. The timer period is one frame, e.g. 1000/25 = 40 ms at 25 fps.
		/// </summary>
		public void PlaySoundFrame(int frame)
		{
			bool playing = false; 
			for(int n=0;n<this.Count;n++)
			{
				ZuSound tSnd = (ZuSound)this[n];
				tSnd.Stop();
				if(tSnd.SoundShouldBePlayingAtFrame(frame))
				{
					tSnd.VolumeScaler = tSnd.DefaultVolume;
					tSnd.PlayAtFrame(frame-tSnd.UnTrimmedStartFrame);			
					playing = true;
				}	
			}	
			if(playing)
			{
				playBackTimer.Period = (int)(1000.0F/PrideNixProject.theProject.mFrameRate);
				playBackTimer.Start();
			}

			mLastSingleFramePlayed = frame;
		}

		/// <summary>
		/// Starts sounds that have just become active, updates volume on those already playing and
		/// stops playing sounds that are outside their span.
		/// </summary>
		public void PlayFromFrame(int frame)
		{
			for(int n=0;n<this.Count;n++)
			{
				ZuSound tSnd = (ZuSound)this[n];
				
				if(tSnd.SoundShouldBePlayingAtFrame(frame))
				{
					if(!tSnd.Playing)
					{
						tSnd.PlayAtFrame(frame-tSnd.UnTrimmedStartFrame);			
					}
					else
					{
						tSnd.UpdateVolume(frame-tSnd.UnTrimmedStartFrame);
					}
				}
				else if(tSnd.Playing)
				{
					tSnd.Stop();
				}
				
			}	
		}

		#region OverRideSetterGetterForBot
		public override object this[int index]
		{
		  get 
			{
			  // The cast makes a non-ZuSound element throw when read.
			  return (ZuSound)base[index];
			}
			set
			{				
				base[index] = value;
			}
		}
		#endregion
		/// <summary>
		/// Unlike Remove, this does not dispose the sound.
		/// </summary>
		public void RemoveReference(object obj)
		{
			base.Remove(obj);
		}


		public override void Remove(object obj)
		{
			((ZuSound)obj).Dispose();
			base.Remove(obj);
		}

		public void Remove(string filename)
		{
			// Matches are collected first because removing inside the foreach would break the
			// enumerator.
			System.Collections.ArrayList tarraylist = new System.Collections.ArrayList();
			foreach(ZuSound snd in this)
			{
				if(snd.Filename == filename)
				{
					tarraylist.Add(snd);
				}
			}
			foreach(ZuSound xsnd in tarraylist)
			{
				xsnd.Dispose();
				base.Remove(xsnd);
			}
		}

		public override void RemoveRange(int index, int count)
		{
			// Each sound in the range is disposed before the base removal.
			for(int n=index;n<index+count;n++)
			{
				((ZuSound)this[n]).Dispose();
			}
			base.RemoveRange(index,count);
		}

		public byte[] GetSoundFrameBytes(int sndFrame,bool audioFrames)
		{	//this function steps through validSource Animations 
			//and finds the audioFrame and sums the sample together
			ArrayList soundBytseArrays = new ArrayList();
			
			int byteCount = ZuSound.OutputFrameByteCount;

			for(int k=0;k<this.Count;k++)
			{
				ZuSound xSound = (ZuSound)this[k];
				if((xSound.SoundShouldBePlayingAtFrame(sndFrame))&&(!xSound.Muted))
				{					
					byte[] xSamples = xSound.GetSoundFrameBytes(sndFrame-xSound.UnTrimmedStartFrame);
					soundBytseArrays.Add(xSamples);			
				}
			}

			if(soundBytseArrays.Count>0)
			{
				byte[] returnBytes = new byte[byteCount];

				for(int i=0; i<(byteCount);i+=2)
				{
					returnBytes[i] = 0;

					int newVal =0;
					for(int j=0;j<soundBytseArrays.Count;j++)
					{
						// A buffer shorter than byteCount is stretched: with half the length,
						// cratio is 0.5, and i=6 maps to byte 3, which is odd, so (6-1)*0.5
						// truncates to 2 and bytes 2 and 3 are read.
						double cratio = 1;
						if(byteCount>((byte[])soundBytseArrays[j]).Length)
						{
							cratio = (double)((byte[])soundBytseArrays[j]).Length/(double)byteCount;
						}
						
						short temp = 0;
						if((int)(i*cratio)%2 == 0)
						{
							temp = (short)(BitConverter.ToInt16((byte[])soundBytseArrays[j],(int)(i*cratio))*this.VolumeScale);
						}
						else
						{
							temp = (short)(BitConverter.ToInt16((byte[])soundBytseArrays[j],(int)((i-1)*cratio))*this.VolumeScale);
						}
							
						// A sample is added only if the running sum stays within 16-bit range;
						// otherwise that sound's sample is dropped at this position.
						if(((newVal+temp)>=-32768)&&((newVal+temp)<=32767))
						{
							newVal = newVal + temp; 
						}
					}

					// Takes the two low-order bytes of the int sum, matching ToInt16 byte order.
					returnBytes[i] = BitConverter.GetBytes(newVal)[0];
					returnBytes[i+1] = BitConverter.GetBytes(newVal)[1];

				}
				return returnBytes;
			}
			else
			{ //no sound to play, but we still need to add to the frame
				// Silent frame of the default size, so the output keeps one frame per frame.
				byte[] returnBytes = new byte[this.GetDefaultFrameByteCount];
				for(int i=0;i<returnBytes.Length;i++)
				{
					returnBytes[i] = 0;
				}
				return returnBytes; 
			}
		}

		/// <summary>
		/// Mixes like GetSoundFrameBytes over frames 0 to lastposition-1, but scales each sound by
		/// its own VolumeScaler and sums in a long without clamping, so the peak can exceed 32767.
		/// </summary>
		public long GetPeakAudioSample()
		{
			//returns the size of the loudest sample
			//so that we can adjust the volume on export

			long PeakSample = 0;
			ArrayList SndSampleInfo = new ArrayList();
			int byteCount = ZuSound.OutputFrameByteCount;

			int lastposition = 0;
			for(int i=0; i<this.Count; i++)
			{
				ZuSound xSound = (ZuSound)this[i];
				if(xSound.AnimationEndFrame>lastposition)
				{
					lastposition = xSound.AnimationEndFrame;
				}
			}

			for(int sndFrame=0; sndFrame<lastposition; sndFrame++)
			{
				SndSampleInfo.Clear();

				for(int k=0;k<this.Count;k++)
				{
					// store sound frames with ratio
                    ZuSound xSound = (ZuSound)this[k];
 					if((xSound.SoundShouldBePlayingAtFrame(sndFrame))&&(!xSound.Muted))
					{
						byte[] xSamples = xSound.GetSoundFrameBytes(sndFrame-xSound.UnTrimmedStartFrame,false);
						SndSampleInfo info;
                        info.sndBytes = xSamples;
                        info.VolumeScale = xSound.VolumeScaler;
                        SndSampleInfo.Add(info);
					}
				}

				if(SndSampleInfo.Count>0)
				{
					// cycle through all the bytes for the frame
					for(int i=0; i<(byteCount);i+=2)
					{
						long newVal =0;
						for(int j=0;j<SndSampleInfo.Count;j++)
						{
							SndSampleInfo info = (SndSampleInfo)SndSampleInfo[j];

							double cratio = 1;
							if(byteCount>info.sndBytes.Length)
							{
								cratio = (double)info.sndBytes.Length/(double)byteCount;
							}
							
							short temp = 0;
							// need to make sure that i'm getting the left byte of a 16 bit number..
							// so i need to make sure i handle this when i'm using the cratio
							if((int)(i*cratio)%2 == 0)
							{
								// calculated byte is left
								temp = (short)(BitConverter.ToInt16(info.sndBytes, (int)(i * cratio)) * info.VolumeScale);
							}
							else
							{
								// calcuated byte is right
								temp = (short)(BitConverter.ToInt16(info.sndBytes, (int)((i - 1) * cratio)) * info.VolumeScale);
							}
							
							
							newVal = newVal + temp; 
						}
						if(Math.Abs(newVal)>PeakSample)
						{
							PeakSample = Math.Abs(newVal);
						}
					}
				}
			}
			
			return PeakSample;
		}

		public int GetDefaultFrameByteCount
		{
			get
			{
				return ZuSound.OutputFrameByteCount;
			}
		}

		public Microsoft.DirectX.DirectSound.WaveFormat GetWaveFormat()
		{
			return ZuSound.GetOutputWaveFormat();
		}


		/// <summary>
		/// For a peak of 65534 the scale is 32767/65534 = 0.5; a peak that fits in 16 bits gives
		/// 0.99.
		/// </summary>
		public void CalcVolumeScale()
		{
			long PeakSample = this.GetPeakAudioSample();
			if(PeakSample>32767)
			{
				this.VolumeScale = 32767.0/PeakSample;
			}
			else
			{
				this.VolumeScale = .99;
			}
		}

		/// <summary>
		/// Returns the first sound with that ID, or null.
		/// </summary>
		public ZuSound FindSoundByID(Guid ID)
		{
			foreach(ZuSound xSnd in this)
			{
				if((Guid)xSnd.ID == ID)
				{
					return xSnd; 
				}
			}
			return null;
		}

		/// <summary>
		/// Compares only the file-name part, case-insensitively; an empty list means no match.
		/// </summary>
		public System.Collections.Generic.List<ZuSound> FindSoundByFilename(string filename)
		{
			System.Collections.Generic.List<ZuSound> mFoundSounds = new System.Collections.Generic.List<ZuSound>();
			foreach (ZuSound snd in this)
			{
				if (String.Compare(System.IO.Path.GetFileName(snd.Filename), filename, true) == 0)
				{
					mFoundSounds.Add(snd);
				}
			}
			return mFoundSounds;
		}


		/// <summary>
		/// Checks other sounds on the same track across the new span. For StartFrm 10, start offset
		/// 2, length 20 and end offset 3, start is 8 and end is 25, so frames 10 to 25 are tested;
		/// the scan continues after a conflict is found.
		/// </summary>
		public bool ValidLocationForSound(ZuSound snd, int StartFrm, int TrackIndx)
		{
			// check all other sounds to make sure that a new location will not conflict with
			// existing sounds on that sound track
            int start = StartFrm - snd.StartOffsetFrameCount;
            int end = start + snd.LengthInFrames - snd.EndOffsetFrameCount;
			bool valid = true;
			for(int n=StartFrm;n<=end;n++)
			{
				foreach(ZuSound xSnd in this)
				{
					if((xSnd != snd)&&(xSnd.SoundTrackIndx == TrackIndx))
					{
                        if (xSnd.SoundShouldBePlayingAtFrame(n))
						{
							valid = false;
						}
					}
				}
			}
			return valid;
		}


		/// <summary>
		/// Returns the highest SoundTrackIndx, or 0 when the list is empty.
		/// </summary>
		public int NumberOfSoundTracksUsed
		{
			get
			{
				int sndTrkCount = 0; 
				foreach(ZuSound xSnd in this)
				{
					if(xSnd.SoundTrackIndx > sndTrkCount)
					{
						sndTrkCount = xSnd.SoundTrackIndx;
					}
				}
				return sndTrkCount;
			}
		}
	}
}
