using System;
using System.Drawing;
using System.Runtime.Serialization;
using System.Windows.Forms ;
using System.IO;

using DirXSound.MdxDirectSound;
using DirXSound;
using Microsoft.DirectX;
using Microsoft.DirectX.DirectSound;

namespace ZuiOSLib
{
	[Serializable]
	public partial class ZuSound:TimeLineObject, ISerializable, IComparable
	{
		private const int SAMPLES = 1;						// The number of samples per frame (highest number is clearest quality... mono=1, stereo=2)

		public static Control Parent ;

		public bool VolumeChanging = false;

		private bool LocalToProject = false;

		private bool mSoundLoaded = false;

		public static Device ApplicationDevice;				// DirectX Sound Device instance
		private SimpleStreamingSoundBuffer soundBuffer = null;		// Playing sound buffer instance

		// local variables
		private string mDisplayName ;
		private string mSoundName;
		public bool bChopLineShowing = false;
		public int ChopLineX=0;
		public int ChopLineFrame;
		private Array mWaveForm;
		private double mLengthInSeconds;
		private double mCurLengthInSecs;							// mLengthInSeconds - TrimmStartDelta - TrimmEndDelta
		private int mLengthInFrames;
		private string mFilename;
		private string OrignalFilename;
		private bool IsInTempLocation;
		private static int spf;

		private Int32 unTrimmedStartFrame;
		private Int32 nStartOffsetFrameCount;
		private Int32 nEndOffsetFrameCount;
		internal ZuSoundTrack SoundTrack;			// must be internal for updating on an undo
		private bool bMuted = false;	// when a sound is muted, it looks "normal" but is not played.  Useful when overlapping sounds
		private long mMaxAmplitude = -1;
		public bool BeingDragged = false;
		private ZuSoundTrack mDraggingSoundTrack;
		private int mDraggingStartFrame;
		private bool bShowSoundLabel = true;

		public struct UndoableValues
		{
			// the following values must match the indicated class variables.
			public int AnimationStartFrame;		// set points to UnTrimmedStartFrame;
			public int EndOffsetFrameCount;
			public int SoundTrackIndx;			// set to SoundTrackIndx
			public int StartOffsetFrameCount;	// set to StartOffsetFrameCount
			public float DefaultVolume;
			public bool FadeIn;
			public bool FadeOut;
			public int FadeInFrameCount;
			public int FadeOutFrameCount;
			public string filename;
			public Guid SoundID;
		}


		private static bool bDirty = false;

		private Guid mID = Guid.NewGuid();
		public static PrideNixProject theProject
		{
			get {return PrideNixProject.theProject;}
		}

		public override object ID
		{
			get {return mID;}
		}

		public override int StartFrame
		{
			get {return TrimmedStartFrame;}
		}

		public float DefaultVolume	= 1.0f;
		private static int[] SAMPLE_FORMAT_ARRAY = new int[] { 1, 1, 1 };

		// Deserialization constructor - setup the required params.
		public ZuSound (SerializationInfo info, StreamingContext ctxt) 
		{
			try
			{
				LocalToProject = (bool)(info.GetValue("LocalToProject", typeof(bool)));
			}
			catch	// LocalToProject is a new var.  need a trap when old file is loaded
			{
				LocalToProject = false;
			}
			mFilename = (string)(info.GetValue("Filename",typeof(string)));
			// Sounds kept in the project's sounds folder are saved by name only, so the project
			// folder can be moved.
			if(LocalToProject && theProject!=null)
			{
				// set file name to sounds directory; any move will be handled elsewhere; i.e. ZuSoundObj::RestoreSound
				mFilename = Path.Combine(theProject.SoundsPath, Path.GetFileName(mFilename));
			}

			// Fields are read in order, and the first missing one skips every field after it in
			// its block, leaving their defaults. New fields must be added after the existing ones.
			try
			{
				try
				{
					mLengthInFrames = (int)(info.GetValue("mLengthInFrames", typeof(int)));
					mID = (Guid)(info.GetValue("mID", typeof(Guid)));
					Selected = (bool)(info.GetValue("Selected", typeof(bool)));
					DefaultVolume = (float)(info.GetValue("DefaultVolume", typeof(float)));
					SoundTrack = (ZuSoundTrack)(info.GetValue("SoundTrack", typeof(ZuSoundTrack)));
					ShowSoundLabel = (bool)(info.GetValue("ShowSoundLabel", typeof(bool)));	// New value for ShowSoundLabel
				}
				catch
				{
					if(SoundTrack == null)
					{
						int STrack = (int)(info.GetValue("SoundTrack", typeof(int)));
						SoundTrack = PrideNixProject.theProject.GetSoundTrackAtIndx(STrack);
					}

				}
				UnTrimmedStartFrame = (int)(info.GetValue("AnimationStartFrame",typeof(int)));
				StartOffsetFrameCount = (int)(info.GetValue("StartOffsetFrameCount", typeof(int)));
				EndOffsetFrameCount = (int)(info.GetValue("EndOffsetFrameCount", typeof(int)));
				Muted = (bool)(info.GetValue("Muted", typeof(bool)));
				// the following fade vars were added later
				FadeIn= (bool)(info.GetValue("FadeIn", typeof(bool)));
				FadeOut= (bool)(info.GetValue("FadeOut", typeof(bool)));
				FadeInFrameCount= (int)(info.GetValue("FadeInFrameCount", typeof(int)));
				FadeOutFrameCount= (int)(info.GetValue("FadeOutFrameCount", typeof(int)));
			}
			catch(Exception)
			{
			}

		}	

		/// <summary>
		/// The keys read back in the deserialization constructor must keep these names.
		/// </summary>
		public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			info.AddValue("Filename", Filename);
			info.AddValue("OrignalFilename", OrignalFilename);
			info.AddValue("IsInTempLocation", IsInTempLocation);
			info.AddValue("AnimationStartFrame",UnTrimmedStartFrame);
			info.AddValue("StartOffsetFrameCount", StartOffsetFrameCount);
			info.AddValue("EndOffsetFrameCount", EndOffsetFrameCount);
			info.AddValue("SoundTrack", SoundTrack);
			info.AddValue("Muted", bMuted);
			info.AddValue("LocalToProject", LocalToProject);
			info.AddValue("FadeIn", FadeIn);
			info.AddValue("FadeOut", FadeOut);
			info.AddValue("FadeInFrameCount", FadeInFrameCount);
			info.AddValue("FadeOutFrameCount", FadeOutFrameCount);
			info.AddValue("mLengthInFrames", mLengthInFrames);
			info.AddValue("mID", mID);
			info.AddValue("Selected",Selected);
			info.AddValue("DefaultVolume", DefaultVolume);
			info.AddValue("ShowSoundLabel", ShowSoundLabel);
		}



		public bool SoundLoaded
		{
			get {return mSoundLoaded;}
		}

		public void LoadSound()			//used in ZuSoundObj::RestoreSound and AddSound
		{
			try
			{
				SetupSound(mFilename, true);
			}
			catch(Exception)
			{
				// We weren't able to play the stream
				Dispose();
			}	
		}

		// Property retrieval mehtods
		public static bool Dirty
		{
			get {return bDirty;}
			set {bDirty = value;}
		}
		public string DisplayName
		{
			get	{return mDisplayName;}
		}
		public string SoundName
		{
			get {return mSoundName;}
		}
		public Array WaveForm
		{
			get {return mWaveForm;}
		}

		public void  Dispose() 
		{
			// The buffer is stopped before it is released. Disposed reports true afterwards, and
			// also whenever no buffer was ever made.
			if (soundBuffer != null)
			{
				soundBuffer.Stop() ;
				soundBuffer.Dispose() ;
				soundBuffer = null ;
			}
			mWaveForm = null;

		}
		public bool Disposed  
		{
			get	{return (soundBuffer == null);} 
		}
		public int LengthInSamples
		{
			get {if (soundBuffer != null)
					return soundBuffer.LengthInSamples;
				else
					return 0;
				}
		}
		public double TotalLengthInSeconds
		{
			get	{return mLengthInSeconds;}
		}

		/// <summary>
		/// the required length of the displayed sound based on mLengthInSeconds - TrimmedStart, etc...
		/// </summary>
		public double CurrentLengthInSeconds
		{
			get	{return mCurLengthInSecs;}
		}

		public int LengthInFrames
		{
			get {return mLengthInFrames;}
		}

		public long MaxAmplitude
		{
			get	{return mMaxAmplitude;}
		}

		float mAnimationFrameRate
		{
			get	{return theProject.mFrameRate;}
		}

		public bool Playing
		{
			get {return (soundBuffer != null) && (soundBuffer.Playing);}
		}
		public string Filename
		{
			get {return mFilename;}
		}
/// <summary>
/// Set the Filename property on a new sound (e.g. one that has been pulled from an older file)
/// </summary>
		public void UpdateFilename(string Filename)
		{
			mFilename = Filename;
		}
		/// <summary>
		/// Shared by every sound and overwritten by whichever sound last ran UpdateFrameRate.
		/// </summary>
		private static int mSamplesPerFrame
		{
			get {return spf;}
			set {spf = value;}
		}

		private int SoundSamplesPerFrame
		{
			get {return (int)Math.Round(soundBuffer.Frequency / theProject.mFrameRate);}
		}

		// The start frame (ref to AnimationStartFrame) does not define the start of the displayed sound when it is trimmed.
		// use TrimmedStartFrame for that purpose
		public int UnTrimmedStartFrame
		{
			get {return unTrimmedStartFrame;}
			internal set {unTrimmedStartFrame = value;}
		}

		public Int32 StartOffsetFrameCount
		{
			get {return nStartOffsetFrameCount;}
			set
			{
				nStartOffsetFrameCount = value;
				UpdateDisplayName();
				Dirty = true;
			}
		}

		// The start frame where a sound is untrimmed (note that StartOffset must be a negative number)
		public int TrimmedStartFrame
		{
			get
			{
				// Clamped so a trim can never put the sound before frame zero.
				int retVal = UnTrimmedStartFrame + nStartOffsetFrameCount;
				if(retVal <0) retVal = 0;	// don't allow the start frame to be negative
				return retVal;
			}
		}

		public Int32 EndOffsetFrameCount
		{
			get {return nEndOffsetFrameCount;}
			internal set
			{
				nEndOffsetFrameCount = value;
				UpdateDisplayName();
				Dirty = true;
			}
		}



		private int BytesPerSample
		{
			get {return soundBuffer.BitsPerSample / 8;}
		}

		public int SoundTrackID
		{
			get {return SoundTrack.SoundTrackID;}
		}

		public int SoundTrackIndx
		{
			get {return theProject.SoundTrackIndxFromID(SoundTrackID);}
		}

		/// <summary>
		/// if muted is true, the displayed sound will be the same, but will play as if it is muted
		/// </summary>
		public bool Muted
		{
			get
			{
				// A muted sound track mutes every sound on it, whatever bMuted holds.
				if(SoundTrack!=null)
					return bMuted||SoundTrack.Muted;
				return bMuted;
			}
			set
			{
				bMuted = value;
				bDirty = true;
			}
		}

		public bool ShowSoundLabel
		{
			get	{return bShowSoundLabel;}
			set
			{
				bShowSoundLabel = value;
				bDirty = true;
			}
		}

		public int AnimationEndFrame
		{
			// One past the last played frame, counted from the untrimmed start.
			get { return UnTrimmedStartFrame + mLengthInFrames - EndOffsetFrameCount;}
		}



		public ZuSound (string filename, Guid gID)
		{
			mID = gID;
			SetupSound(filename, true);
		}

		/// <summary>
		/// The copy gets a fresh ID from the field initializer; offsets, fades and volume are not
		/// copied.
		/// </summary>
		public ZuSound (ZuSound sourceSnd)
		{

			mFilename = sourceSnd.Filename;
			TimeSpan mDuration = TimeSpan.FromSeconds(sourceSnd.TotalLengthInSeconds);
			if(ApplicationDevice != null)
			{
				// setup the streaming buffer from the file
				soundBuffer = new SimpleStreamingSoundBuffer(this.mFilename,ApplicationDevice);
			}
			UnTrimmedStartFrame = sourceSnd.UnTrimmedStartFrame; // "AnimationStartFrame"
			LocalToProject = sourceSnd.LocalToProject;

			if(sourceSnd.mWaveForm != null) 
				mWaveForm = (Array)sourceSnd.WaveForm.Clone();
			mLengthInFrames = sourceSnd.mLengthInFrames;
			mLengthInSeconds = sourceSnd.mLengthInSeconds;
			mMaxAmplitude = sourceSnd.MaxAmplitude;
			SoundTrack = sourceSnd.SoundTrack;
			UpdateDisplayName();
		}

		// Constructor accepts the filename of the sound
		public ZuSound (string filename)
		{
			SetupSound(filename, true);
		}
		public ZuSound(string filename, bool createWaveForm)
		{
			SetupSound(filename, createWaveForm);
		}

		/// <summary>
		/// load the sound from the Filename and create a waveform
		/// </summary>
		public void SetupSound()
		{
			SetupSound(Filename, true);
		}

		/// <summary>
		/// Load the sound from the specified filename and create a waveform
		/// </summary>
		/// <param name="filename"></param>
		private void SetupSound(string filename, bool createWaveForm)
		{
			if (ApplicationDevice != null && filename!=null)
			{
				if(theProject !=null)
				{
					// Directories are compared ignoring case and a trailing backslash, so both
					// spellings of the sounds folder match.
					string dirName = Path.GetDirectoryName(filename);
					if(dirName.ToLower().TrimEnd('\\')==theProject.GetSoundsPath().ToLower().TrimEnd('\\'))
					{
						LocalToProject = true;
					}
				}

				// setup the streaming buffer from the file
				soundBuffer = new SimpleStreamingSoundBuffer(filename,ApplicationDevice);
			}
			if(createWaveForm)
			{
				CreateWaveForm();
			}
			mFilename = filename;
			UpdateDisplayName();
			// Set even when no device exists and no buffer was made.
			mSoundLoaded = true;	// no longer reference soundBuffer, since these might be offline temporarly

		}

		private void UpdateDisplayName()
		{
			if(Filename != null)
			{
				string tmpString = Filename.Substring(Filename.LastIndexOf("\\")+1);

				// Assumes the last four characters are a dot and a three-letter extension.
				mDisplayName = tmpString.Substring(0,tmpString.Length-4);	// trim off file extension before displaying
				mSoundName = mDisplayName;

				if (soundBuffer != null)
				{
					mDisplayName += " (";

					if(mLengthInFrames>0)
					{
						if(EndOffsetFrameCount<0) EndOffsetFrameCount = 0;
						int displayFrameCount = mLengthInFrames - StartOffsetFrameCount - EndOffsetFrameCount;
						mCurLengthInSecs = (1.0/mAnimationFrameRate)*(double)(displayFrameCount);
					}
					else
					{
						int lenInSamples = LengthInSamples;
						// Rounded to milliseconds: 100000 samples at 44100 Hz gives 2.268 seconds.
						mLengthInSeconds = Math.Round((double)lenInSamples / (double)soundBuffer.Frequency,3,MidpointRounding.ToEven);
						mCurLengthInSecs = mLengthInSeconds;
					}
					TimeSpan mDuration = TimeSpan.FromSeconds(mCurLengthInSecs);

					if (mDuration.Minutes > 0)
						mDisplayName += mDuration.Minutes.ToString("00")+":";

					// The last field is tenths of a second shown with two digits: 75.5 seconds
					// shows as "01:15:05)".
					mDisplayName += mDuration.Seconds.ToString("00")+ ":" + (mDuration.Milliseconds/100.0).ToString("00") + ")";
				}
				mDisplayName = mDisplayName[0].ToString().ToUpper() + mDisplayName.Substring(1);

			}
		}




		private void CreateWaveForm()
		{
			if (soundBuffer != null)
			{
				doCreateWaveForm();
			}
		}

		private void doCreateWaveForm()
		{
			// create and save Wave form data
			if (soundBuffer != null)
			{
				mWaveForm = soundBuffer.CreateWaveForm(out mMaxAmplitude);
				int freq = soundBuffer.Frequency;
				mLengthInSeconds = Math.Round((double)LengthInSamples / (double)freq,3,MidpointRounding.ToEven);
			}
			UpdateFrameRate();
		}

		/// <summary>
		/// UpdateFrameRate
		/// </summary>
		/// <returns>true if there was a change, false if there is no change.</returns>
		internal bool UpdateFrameRate()
		{
			if(soundBuffer != null)
			{
				int oldLengthInFrames = mLengthInFrames;
				// 44100 Hz at 30 fps gives 1470 samples per frame.
				mSamplesPerFrame = (int)Math.Round(soundBuffer.Frequency / theProject.mFrameRate);

				// Rounded up so a partial last frame still counts: 100000 samples / 1470 is 68.03,
				// giving 69 frames.
				mLengthInFrames =  (int)Math.Ceiling((float)LengthInSamples / (float)mSamplesPerFrame);
				if(mLengthInFrames == oldLengthInFrames)
					return false;
				double FrameChangeRatio = (oldLengthInFrames > 0) ? ((double)mLengthInFrames/(double)oldLengthInFrames) : 1.0;
				EndOffsetFrameCount = (int)((double)EndOffsetFrameCount * FrameChangeRatio);
				return true;
			}
			else
			{
				// With no buffer the sound still gets one frame, so it keeps a nonzero width on
				// the timeline.
				mLengthInFrames= 1;
				return false;
			}
		}

		public void Play()
		{
			if ((soundBuffer != null) )
			{
				if(!Muted)
				{
					// The buffer may still hold a fade level from a previous frame, so full volume
					// is restored before playing.
					VolumeScaler = DefaultVolume;
					soundBuffer.Play(); WatchPlayback();
				}

			}
		}

		public void Stop()
		{
			if ((soundBuffer != null) && soundBuffer.Playing)
			{
				soundBuffer.Stop();

			}
		}

		/// <summary>
		/// Returns true if the Sound is currenlyl Playing
		/// </summary>
		public bool IsPlaying()
		{
			return (soundBuffer != null) && (soundBuffer.Playing);	
		}

		/// <summary>
		/// Sets the buffer volume for a frame counted from the untrimmed start. Fade-in ramps up
		/// from the start offset, fade-out ramps down to the last untrimmed frame, and the quieter
		/// of the two wins. With FadeInFrameCount 10 and StartOffsetFrameCount 0, frame 5 plays at
		/// half of DefaultVolume.
		/// </summary>
		public void UpdateVolume(int frame)
		{
			double vol1= DefaultVolume;					// vol1 is the Fade In Volume
			double vol2 = DefaultVolume;					// vol2 is the Fade Out Volume

			if(FadeIn)
			{
				int delF1 = frame - StartOffsetFrameCount;
				if (delF1 < FadeInFrameCount)
				{
					vol1 = (double)DefaultVolume * ((double)delF1 / (double)FadeInFrameCount);
				}
			}

			if (FadeOut) 
			{
				// With 100 frames, no end offset and frame 94, delF2 is 5; with FadeOutFrameCount
				// 10 that gives half volume.
				int delF2 = (LengthInFrames - EndOffsetFrameCount) - frame - 1;
				if ((delF2) < FadeOutFrameCount)
				{
					vol2 = (double)DefaultVolume * ((double)delF2 / (double)FadeOutFrameCount);
				}
			} 

			VolumeScaler = Math.Min(vol1,vol2);
		}

		public void PlayAtFrame(int frame)
		{
			if (soundBuffer != null)
			{
				UpdateVolume(frame);
                // Frame index to byte offset in the sound's own data, counted from the untrimmed
                // start. At 44100 Hz and 30 fps, 1470 samples per frame, 16-bit stereo gives 5880
                // bytes per frame, so frame 10 starts at byte 58800.
                int startOffsetBytes = (SoundSamplesPerFrame * soundBuffer.Channels * BytesPerSample) * frame;
				if(!Muted)
					soundBuffer.PlayAt(startOffsetBytes);
			}
		}
		// Accepts the frame position to play and returns an array of bytes used to mix this sound
		public byte[] GetSoundFrameBytes(int frame)
		{
			return GetSoundFrameBytes(frame, true);
		}

		/// <summary>
		/// When ApplyVolume is false the fade level is not recomputed, and the bytes come back
		/// unscaled. Returns null when no buffer is loaded.
		/// </summary>
		public byte[] GetSoundFrameBytes(int frame, bool ApplyVolume)
		{
			if (soundBuffer != null)
			{
				if(ApplyVolume)
				{
					UpdateVolume(frame);
				}

				int startOffsetBytes = (SoundSamplesPerFrame * soundBuffer.Channels * BytesPerSample) * frame;
				
				// Create the bytes array to dump the samples into
				byte[] bytes = new byte[BytesPerSample * SoundSamplesPerFrame * soundBuffer.Channels];
				
				// get the samples
				soundBuffer.GetDataBytes(ref bytes, startOffsetBytes, BytesPerSample * SoundSamplesPerFrame * soundBuffer.Channels);

				// Scale the volume according to the fade property values
				double ScaledVol = VolumeScaler;

				// Update the global scale
				if (soundBuffer.Volume != 0)
				{
					if(ApplyVolume)
					{
						// Scale the volume
						byte[] scaledBytes = new byte[bytes.Length];
						for (int i = 0; i < scaledBytes.Length; i++)
						{
							// Scale the volume
							switch (soundBuffer.BitsPerSample)
							{
								case 8:
									scaledBytes[i] = (byte)((double)bytes[i] * ScaledVol) ;
									break;
								// Each 16-bit sample spans two bytes: the ++i below plus the
								// loop's i++ advance two bytes per sample, so i always lands on a
								// sample's first byte.
								case 16:
									Int16 lVar = BitConverter.ToInt16(bytes, i);
									lVar = (Int16)((double)lVar * ScaledVol);
									byte[] tmpBytes = BitConverter.GetBytes(lVar);

									scaledBytes[i] = tmpBytes[0];
									scaledBytes[++i] = tmpBytes[1];
									break;
							}
						}
						return scaledBytes;
					}
				}
				// No mod Return the unmodifed bytes
				return bytes;
			}
			return null;
		}

		public int FrameByteCount
		{
			get 
			{
				if (soundBuffer != null)
					return BytesPerSample * SoundSamplesPerFrame * soundBuffer.Channels;	// frame byte count NOT total length in bytes
				else
					return 0;
			}
		}

		public WaveFormat GetWaveFormat()
		{
		    if (soundBuffer != null)
			    return soundBuffer.GetWaveFormat();
            return GetOutputWaveFormat();

		}

		/// <summary>
		/// Returns a WaveFormat struct that is used for converting the samples to the required output format (44.1kHz, 16bit stereo
		/// </summary>
		public static WaveFormat GetOutputWaveFormat()
		{
			// 44100 samples per second times 4 bytes per block (2 channels of 2 bytes) gives
			// 176400 bytes per second.
			WaveFormat retVal = new WaveFormat();
			retVal.AverageBytesPerSecond = 176400;
			retVal.BitsPerSample = 16;
			retVal.BlockAlign = 4;
			retVal.Channels = 2;
			retVal.FormatTag = WaveFormatTag.Pcm;
			retVal.SamplesPerSecond = 44100;
			return retVal;

		}

/// <summary>
/// Returns the byte count of a frame's audio samples when converted to the required output format (44.1kHz, 16bit stereo
/// </summary>
		public static int OutputFrameByteCount
		{
			get 
			{
				WaveFormat retVal = GetOutputWaveFormat();
				// At 1470 samples per frame this is 2 * 1470 * 2 = 5880 bytes.
				return ((retVal.BitsPerSample / 8)* (int)Math.Round(retVal.SamplesPerSecond / theProject.mFrameRate) * GetOutputWaveFormat().Channels);
			}
		}

		public static int OutputAudioFrameByteCount
		{
			get 
			{
				WaveFormat retVal = GetOutputWaveFormat();
				return ((retVal.BitsPerSample / 8)* (int)Math.Round(retVal.SamplesPerSecond / theProject.mFrameRate) * GetOutputWaveFormat().Channels);
			}
		}

		public bool IsCorrectFormat()
		{
			if(soundBuffer!=null)
			{
				// Only 16-bit 44.1 kHz counts as correct; the channel count is not checked. With
				// no buffer loaded the sound counts as correct.
				if((BytesPerSample==2)&&(soundBuffer.Frequency==44100))
					return true;
				else
					return false;
			}
			else
				return true;
		}

		public void DrawSound(Graphics g, Rectangle VisibleArea)
		{

			DoDrawSound(g, VisibleArea, false);
			// While dragging, the sound is drawn in place and then again as an outlined copy at
			// the drag position.
			if(BeingDragged)
				DoDrawSound(g, VisibleArea, true);
		}

		private void DoDrawSound(Graphics g, Rectangle VisibleArea, bool Dragging)
		{
			if(WaveForm == null) 
			{
				if(!BeingDragged)
					CreateWaveForm();
				else
				{
					int sampFreq = 44100;
					if(soundBuffer!=null)
					{
						sampFreq = soundBuffer.Frequency;
					}
					mLengthInSeconds = (double)LengthInSamples / (double)sampFreq;
					UpdateFrameRate();
				}
			}

			RectangleF RectToUse;

			if(!Dragging)
				RectToUse = DisplayRect;
			else
				RectToUse = DraggingDisplayRect;

			if(VisibleArea.Right<RectToUse.Left || VisibleArea.Left > RectToUse.Right) return;		// return if nothing to draw

			//Determine the type of sound
			float startPoint = VisibleArea.Left-RectToUse.Left;
			// A start under one pixel is snapped to zero so the left border line is not clipped
			// away.
			if(startPoint<1)	// since we may be clipping a .5 pixel, the 1px line won't draw
				startPoint = 0;

			int	startMargin = 0;	// is the sound trimmed
			if(StartOffsetFrameCount!=0)
			{
				startMargin = (int)(AnimationFrame.FrameWidth * StartOffsetFrameCount);
			}

			int EndMargin = 0;		// to prevent the sound from drawing into the animation space
			if(EndOffsetFrameCount!=0) 
			{
				EndMargin = (int)(AnimationFrame.FrameWidth * EndOffsetFrameCount);
			}

			startPoint += startMargin;

			float RectEnd     = Math.Min(VisibleArea.Right - RectToUse.Left , RectToUse.Right - startPoint);
			float ClipRectStart = Math.Max(VisibleArea.Left,RectToUse.Left);
			RectangleF ClipRect = new RectangleF(ClipRectStart,RectToUse.Y,Math.Min(RectToUse.Right, VisibleArea.Right) - ClipRectStart,RectToUse.Height);

			RectEnd = ClipRect.Width +startPoint - EndMargin;


			//Fill the Sound Rect with Alpha fill and draw a border
			float RectHeight= RectToUse.Height;
			float halfRectHeight = RectHeight / 2;

			g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Low ;
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;



			if (Dragging)
			{
				SolidBrush sBrush = new SolidBrush(Color.FromArgb( 20, 0, 255, 0));

				g.FillRectangle(sBrush, ClipRect);
				sBrush.Dispose();
				Pen pen = new Pen(Color.Red, 2.0f);
				pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
				g.DrawRectangle(pen, ClipRect.X, ClipRect.Y, ClipRect.Width, ClipRect.Height);
				pen.Dispose();
			}
			else if(this.Muted)
			{
				System.Drawing.Drawing2D.HatchBrush sBrush = new System.Drawing.Drawing2D.HatchBrush(System.Drawing.Drawing2D.HatchStyle.WideDownwardDiagonal, Color.FromArgb(255, 0, 255, 0), Color.Transparent);
				g.FillRectangle(sBrush, ClipRect);
				sBrush.Dispose();
			}
			else
			{

				SolidBrush sBrush;
				if(BeingDragged)
					sBrush = new SolidBrush(Color.FromArgb(128, 0, 200, 0));
				else if(Selected)
					sBrush = new SolidBrush(Color.FromArgb( 150, 255, 255, 0));
				else
					sBrush = new SolidBrush(Color.FromArgb( 150, 0, 200, 0));

				g.FillRectangle(sBrush, ClipRect);
                sBrush.Dispose();

				if(!Selected)
				{
					Pen pen = new Pen(Color.Green, 2.0f);
					pen.LineJoin = System.Drawing.Drawing2D.LineJoin.Miter;
					System.Drawing.PointF[] points =
						{
							new PointF(ClipRect.Left, ClipRect.Bottom),
							new PointF(ClipRect.Right,ClipRect.Bottom)
						};
					
					g.DrawLines(pen, points);
					if(VisibleArea.Right >= RectToUse.Right)
					{
						PointF P2 = new PointF(ClipRect.Right, ClipRect.Top);
						g.DrawLine(pen,points[1],P2);
					}


					Pen P3 = new Pen(Color.Green, 2.0f);
					P3.LineJoin = System.Drawing.Drawing2D.LineJoin.Miter;

					System.Drawing.PointF[] Pts2 = new PointF[2];
					Pts2[0].X = ClipRect.Right;
					Pts2[0].Y = ClipRect.Top;
					Pts2[1].X = ClipRect.Left;
					Pts2[1].Y = ClipRect.Top;

					if(VisibleArea.Left <= RectToUse.Left)
					{
						PointF P4 = new PointF(ClipRect.Left, ClipRect.Bottom);
						g.DrawLine(pen,Pts2[1],P4);
					}
					g.DrawLines(P3,Pts2);

					pen.Dispose();
					P3.Dispose();
				}
			}

			Pen IndicatorPen = new Pen(Color.Red, 2.0f);	//must be before wave draw.
			IndicatorPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
			if(bChopLineShowing)
			{
				g.DrawLine(IndicatorPen, new PointF((float)ChopLineX,RectToUse.Top),new PointF((float)ChopLineX,RectToUse.Bottom));
			}	

			// Darkens the top of the block in proportion to the missing volume: at 0.75 volume the
			// top quarter is shaded.
			if(DefaultVolume!=1.0)
			{
				RectangleF VolRect = new RectangleF(ClipRect.Left, ClipRect.Top, ClipRect.Width, (int)((1-DefaultVolume) * DisplayRect.Height));
				SolidBrush sBrush = new SolidBrush(Color.FromArgb(128, 0,0,0));
				try
				{
					g.FillRectangle(sBrush, VolRect);
				}
				finally
				{
					if (sBrush != null) ((IDisposable)sBrush).Dispose();
				}
			}

			if(Selected)
			{
				g.DrawRectangle(IndicatorPen, ClipRect.X, ClipRect.Y, ClipRect.Width, ClipRect.Height);
			}
			IndicatorPen.Dispose();


			// Draw the wave form....
			Pen pen2 = new Pen(Color.Blue);
			if(Dragging)
				pen2.Color = Color.Red;

			//Can't assume that the WaveForm array is as many elements as there are frames
			// Is actually mabe 1.25 longer
			if(WaveForm != null)
			{
				// Maps a pixel column to a waveform index, since the waveform array need not hold
				// one entry per frame.
				double waveFormScale = (WaveForm.Length / (float)(LengthInFrames*AnimationFrame.FrameWidth));
				float yLevel = halfRectHeight;
				PointF lastPoint = new PointF(-1,-1) ;
				if (MaxAmplitude > 0)
				{
					double scaler = Math.Abs((double)(halfRectHeight) / (double)MaxAmplitude);
					int totalFrames = WaveForm.Length;
					for(float i = startPoint;i < RectEnd + EndMargin; i++)
					{
						if((i * waveFormScale )< totalFrames)
						{
							float y = RectToUse.Top + yLevel - (int)(System.Convert.ToInt32(WaveForm.GetValue((int)Math.Round(i * waveFormScale))) * scaler);
	
							float x = RectToUse.Left - startMargin + i;
							if (lastPoint.X != -1)
							{
								g.DrawLine(pen2, lastPoint.X, lastPoint.Y, x, y);
							}
							lastPoint.X = x;
							lastPoint.Y = y;					
						}
					}
				}

			}

			if(bShowSoundLabel)
			{
				Font fnt = new Font(FontFamily.GenericSansSerif, 9, FontStyle.Regular);
				
				SizeF strSize = g.MeasureString(DisplayName, fnt);

				SolidBrush sBrush = new SolidBrush(Color.FromArgb( 128, 0, 0, 255));
				g.FillRectangle(sBrush, RectToUse.Left + 7, RectToUse.Top + 5, strSize.Width + 10, strSize.Height + 2);
				g.DrawString(this.DisplayName ,fnt, Brushes.White,RectToUse.Left+13,RectToUse.Top+5 );
				sBrush.Dispose();

				fnt.Dispose();
				pen2.Dispose();
			}

			g.ResetClip();
		}
		public static void DrawFloatingSoundRect(Graphics g, int startFrame, int endFrame, int track, int HscrollVal, int VscrollVal)
		{
			// The translation is undone at the end, and the two calls must stay paired or later
			// drawing on g is shifted.
			g.TranslateTransform(-HscrollVal,-VscrollVal);

			int frameCount = endFrame - startFrame;

			RectangleF MoveRect = new RectangleF(AnimationFrame.FrameLeftEdge(startFrame) + 1,
				PrideNixProject.theProject.TopOfSoundTrack(track) + 1,
				(int)(frameCount * AnimationFrame.FrameWidth)-1, 
				PrideNixProject.theProject.HeightOfSoundTrack(track)-1);

			/****Draw the indicator rect */
			Pen pen = new Pen(Color.Red, 1.0f);
			pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
			g.DrawRectangle(pen, MoveRect.X, MoveRect.Y, MoveRect.Width, MoveRect.Height);
			pen.Dispose();
			SolidBrush sBrush = new SolidBrush(Color.FromArgb(120,255,0,0));
			g.FillRectangle(sBrush, MoveRect);
			sBrush.Dispose();
			g.TranslateTransform(HscrollVal,VscrollVal);
		}

		public override RectangleF DisplayRect
		{
			get
			{
				int displayFrameCount = LengthInFrames - EndOffsetFrameCount -  StartOffsetFrameCount;
				if (displayFrameCount<1) displayFrameCount = 1;

				// The +1 and -1 keep the block inside the grid lines of its track. The width never
				// drops below one frame.
				return new RectangleF(AnimationFrame.FrameLeftEdge(UnTrimmedStartFrame + StartOffsetFrameCount)+1,
					theProject.TopOfSoundTrack(this.SoundTrackIndx) + 1,
					(int)(displayFrameCount * AnimationFrame.FrameWidth)-1, 
					theProject.HeightOfSoundTrack(SoundTrackIndx)-1);
			}
		}

		/// <summary>
		/// BeingDraggedframecount is only valid when the sound is being dragged.
		/// </summary>
		public int DraggingSoundTrackIndx
		{
			get
			{
				if(mDraggingSoundTrack == null)
					return 0;
				return PrideNixProject.theProject.SoundTrackIndxFromID(mDraggingSoundTrack.SoundTrackID);
			}
		}

		public int DraggingStartFrame
		{
			get {return mDraggingStartFrame;}	// BeingDraggedframecount is only valid when the sound is being dragged.
		}

		/// <summary>
		/// for use when the sound is being dragged; DraggingStartFrame and DraggingSoundTrackIndx
		/// are used instead of UnTrimmedStartFrame and SoundTrackIndx
		/// </summary>
		public RectangleF DraggingDisplayRect
		{
			get
			{
				return new RectangleF(AnimationFrame.FrameLeftEdge(DraggingStartFrame)+1,
					theProject.TopOfSoundTrack(DraggingSoundTrackIndx) + 1,
					(int)((LengthInFrames - EndOffsetFrameCount -  StartOffsetFrameCount) * AnimationFrame.FrameWidth -1), theProject.HeightOfSoundTrack(DraggingSoundTrackIndx)-1);
			}
		}

		// The RectangleF that will be painted when the user has activated the volume adjuster
		public RectangleF VolumeEdgeGrabRect
		{
			get
			{
				// At volume 0.75 and a height of 40, the strip is centred 10 pixels down and spans
				// from 4 to 16.
				int sndPos = (int)(DisplayRect.Height * (1.0f - DefaultVolume));	// the y val of the center of the volume grab strip
				int sndGrabHeight = 6;	// actually this is 1/2 the sndGrabHeight
                  return new RectangleF(DisplayRect.Left, DisplayRect.Top + sndPos -
						sndGrabHeight, DisplayRect.Width, sndGrabHeight * 2);
			}
		}

		/// <summary>
		/// for use when the sound is NOT being dragged
		/// </summary>
		/// <param name="StartFrame"></param>
		/// <param name="sndTrack"></param>
		internal void UpdateSoundPosition(int StartFrame, ZuSoundTrack sndTrack)
		{
			// The dragging fields are kept equal to the saved position so DraggingDisplayRect
			// matches DisplayRect when no drag is under way.
			UnTrimmedStartFrame = StartFrame;
			SoundTrack = sndTrack;
			mDraggingStartFrame = StartFrame;	// these MUST match UnTrimmedStartFrame and mSoundTrackIndx
			mDraggingSoundTrack = sndTrack;
			Dirty = true;
		}

		/// <summary>
		/// used during dragging.  Updates the value to display instead of saving it with UpdateSoundPosition.
		/// mStartFrame is used instead of DraggingStartFrame since UpdateDraggingSoundPosition is NOT
		/// used when a sound is being Created.  In that case, a call to UpdateSoundPosition is used
		/// </summary>
		/// <param name="StartFrame"></param>
		public void UpdateDraggingSoundPosition(int StartFrame, int sndTrackIndx)
		{
			// Only changes what is drawn; the saved position changes through UpdateSoundPosition.
			mDraggingStartFrame = StartFrame;
			mDraggingSoundTrack = PrideNixProject.theProject.GetSoundTrackAtIndx(sndTrackIndx);
		}

		public bool SoundShouldBePlayingAtFrame(int FrameIndx)
		{
			// True from the trimmed start up to, but not including, AnimationEndFrame, and never
			// while muted.
			if(FrameIndx>=(UnTrimmedStartFrame+StartOffsetFrameCount) && FrameIndx < AnimationEndFrame)
			{
				if(!this.Muted)
					return true;
				else
					return false;
			}
			else
			{
				return false;
			}
		}


		/// <summary>
		/// Steps of 0.2, kept within 0 to 1.
		/// </summary>
		public void DecreaseVolume()
		{
			if(DefaultVolume>=.2)
				DefaultVolume -= .2f;
			else
				DefaultVolume = 0.0f;
		}
		public void IncreaseVolume()
		{
			if(DefaultVolume<=.8)
				DefaultVolume += .2f;
			else
				DefaultVolume = 1.0f;
		}

		public int Volume
		{
			get {if (soundBuffer != null)
					return soundBuffer.Volume;
				else
					return 0;
				}

			set {	if (soundBuffer != null)
						soundBuffer.Volume = value;
				}
		}


		public double VolumeScaler
		{
			get
			{
				if (soundBuffer != null)
					return LogToLinearVol(soundBuffer.Volume);
				else
					return 1;
			}

			set
			{
				if (soundBuffer != null)
					soundBuffer.Volume = LinearToLogVol(value);
			}
		}

		/// <summary>
		/// DirectSound volume is in hundredths of a decibel, from -10000 (silent) to 0 (full). 0.5
		/// gives 2000*log10(0.5), about -602.
		/// </summary>
		private static int LinearToLogVol (double fLevel)
		{	
			int nLevel;

			if (fLevel <= 0.0) nLevel = -10000;
			else if(fLevel >= 1.0) nLevel = 0;
			else
			{
				nLevel = (int)(-2000.0 * Math.Log10(1.0 / fLevel));
			}
			return nLevel;
		}

		/// <summary>
		/// Inverse of LinearToLogVol: 10^(iLevel/2000), so -602 gives about 0.5. Anything at or
		/// below -9600 counts as silence.
		/// </summary>
		private static double LogToLinearVol (int iLevel)
		{
			double fLevel;
			if (iLevel <= -9600) fLevel = 0.0;
			else if (iLevel >= 0) fLevel = 1.0;
			else
				fLevel = (Math.Pow(10.0, (iLevel +2000) / 2000.0) / 10.0);
			return fLevel;
		}

// CompareTo and CompareSoundsByID are required for a sorted array list
		#region IComparable Members

		public int CompareTo(object obj)
		{
			if(obj is ZuSound)
			{
				ZuSound snd2 = (ZuSound)obj;
				return this.UnTrimmedStartFrame.CompareTo(snd2.UnTrimmedStartFrame);
			}
			else
				throw new ArgumentException("Object is not a Sound");
		}

		/// <summary>
		/// Two nulls count as equal, one null as unequal; otherwise sounds match by ID, not by
		/// reference.
		/// </summary>
		public static bool CompareSoundsByID(ZuSound snd1, ZuSound snd2)
		{
			if(snd1 == snd2) return true;
			if(snd1 == null && snd2 !=null) return false;
			if(snd2 == null && snd1 !=null) return false;
			return Equals(snd1.ID, snd2.ID);
		}

		#endregion

		/// <summary>
		/// The clone gets a new ID so it is never matched to its source by CompareSoundsByID.
		/// </summary>
		public ZuSound Clone()
		{
			ZuSound retVal = Utilities.Clone(this);
			retVal.GenerateNewID();
			return retVal;
		}
		// a new ZuSound also needs a new GUID
		internal void GenerateNewID()
		{
			mID = Guid.NewGuid();
		}


	}	// end of class


}
