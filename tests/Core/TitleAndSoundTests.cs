/*
 * Checks title compositing and sound placement on a project that CoreSetup.NewProject builds in a
 * fresh temp folder. The title test renders the same frame twice, once with titles and once
 * without, and compares counts of near-white pixels. The sound tests set ZuSound.ApplicationDevice
 * before any sound is built, write a wave file with the sound tests' helper, then add and place
 * the sound and read back its measures in seconds and frames. The last test rebuilds a sound from
 * serialized data that lacks one entry.
 */
using System;
using System.Drawing;
using System.IO;
using Microsoft.DirectX.DirectSound;
using Xunit;
using ZuiOSLib;

namespace Tests.Core
{
	[Collection("Core")]
	public class TitleAndSoundTests
	{
		/// <summary>
		/// Counts pixels whose red, green and blue all exceed 200, so near-white anti-aliased text
		/// edges count too, and alpha is ignored; for example (210, 230, 250) counts but (210, 199,
		/// 255) does not.
		/// </summary>
		static int CountWhite(Bitmap b)
		{
			int n = 0;
			for (int y = 0; y < b.Height; y++)
				for (int x = 0; x < b.Width; x++)
				{
					Color c = b.GetPixel(x, y);
					if (c.R > 200 && c.G > 200 && c.B > 200) n++;
				}
			return n;
		}

		[Fact]
		public void TitleTextIsDrawnIntoTheOutputFrame()
		{
			PrideNixProject p = CoreSetup.NewProject();
			ZuVideoClip clip = p.CreateNewClip(0);
			p.AddNewFrame(CoreSetup.Solid(Color.Black), clip.ClipID, p.ActiveVideoTrackID, true);

			TitleTextBox style = (TitleTextBox)TitleTextBox.LoadPresetStyles()[0];
			TitleTextBox text = new TitleTextBox(style, 40, new Size(600, 200));
			Assert.Equal(40, text.Font.Size);
			text.Text = "HELLO";
			ZuTitle title = new ZuTitle();
			title.EntranceEffect = ZuTitle.TitleEffects.None;
			title.Add(text);
			p.Titles.Add(title);
			p.UpdateAnimationLength();
			p.RebuildAllFrameIndexesAndClips();

			Bitmap plain, titled;
			// The two renders differ only in the fourth argument. With it false, the all-black
			// frame has no white pixels; with it true, the drawn "HELLO" must add more than 100.
			p.CreateCompositeFrame(p.GetFramesAtIndex(0), new Size(640, 480), out plain, false, false);
			p.CreateCompositeFrame(p.GetFramesAtIndex(0), new Size(640, 480), out titled, true, false);
			Assert.Equal(0, CountWhite(plain));
			Assert.True(CountWhite(titled) > 100);
		}

		[Fact]
		public void SoundFromWaveFileIsPlacedOnTheTimelineWithItsLength()
		{
			PrideNixProject p = CoreSetup.NewProject();
			ZuSound.ApplicationDevice = new Device();
			// 88200 samples are expected to measure 2.0 seconds, which is 44100 samples per
			// second; the sample values are a ramp that repeats every 1000.
			string wav = Tests.Sound.SoundTests.WriteWave(44100 * 2, i => (short)(i % 1000));

			ZuSound placed = p.AddActiveSound(new ZuSound(wav));
			p.UpdateSoundPosition(placed, 10, 1);

			Assert.Equal(2.0, placed.TotalLengthInSeconds);
			// The frame length is seconds times the integer frame rate; at 25 fps, the 2-second
			// sound is 50 frames.
			Assert.Equal(2 * (int)p.mFrameRate, placed.LengthInFrames);
			Assert.Equal(10, placed.UnTrimmedStartFrame);
			Assert.Equal(1, placed.SoundTrackIndx);
			Assert.Contains(placed, p.GetSoundsOnTrack(1));
			Assert.Equal(10 + placed.LengthInFrames, placed.AnimationEndFrame);

			// A frame-rate change measures every placed sound again.
			ZuSound beep = p.AddActiveSound(new ZuSound(Tests.Sound.SoundTests.WriteWave(66150, i => 0)));
			int rate = (int)p.mFrameRate;
			// Doubling the rate must re-measure both sounds: the 2-second sound becomes 4 × rate
			// frames, and the 66150-sample beep (1.5 s) becomes 3 × rate.
			p.mFrameRate = 2 * rate;
			Assert.Equal(4 * rate, placed.LengthInFrames);
			Assert.Equal(3 * rate, beep.LengthInFrames);
		}

		[Fact]
		public void SoundSavedBeforeTheLabelSettingKeepsItsStartFrameWhenLoaded()
		{
			PrideNixProject p = CoreSetup.NewProject();
			ZuSound.ApplicationDevice = new Device();
			ZuSound placed = p.AddActiveSound(new ZuSound(Tests.Sound.SoundTests.WriteWave(44100, i => 0)));
			p.UpdateSoundPosition(placed, 10, 0);

			// as a file from before ShowSoundLabel was saved holds it
			System.Runtime.Serialization.SerializationInfo saved = new System.Runtime.Serialization.SerializationInfo(typeof(ZuSound), new System.Runtime.Serialization.FormatterConverter());
			placed.GetObjectData(saved, new System.Runtime.Serialization.StreamingContext());
			System.Runtime.Serialization.SerializationInfo old = new System.Runtime.Serialization.SerializationInfo(typeof(ZuSound), new System.Runtime.Serialization.FormatterConverter());
			// Copying every entry except ShowSoundLabel, each with its declared type, gives the
			// shape of data saved before that setting existed.
			foreach (System.Runtime.Serialization.SerializationEntry e in saved)
				if (e.Name != "ShowSoundLabel")
					old.AddValue(e.Name, e.Value, e.ObjectType);

			// The serialization constructor has to cope with the missing entry and still restore
			// the start frame of 10.
			ZuSound loaded = new ZuSound(old, new System.Runtime.Serialization.StreamingContext());
			Assert.Equal(10, loaded.UnTrimmedStartFrame);
		}
	}
}
