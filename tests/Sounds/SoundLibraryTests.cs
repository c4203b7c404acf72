/*
 * Tests the project sound library and its placements on the timeline, with a DirectSound device
 * set before each project. Sounds come in through Import, which converts a file into the current
 * project's sounds folder and adds it to the library. AddSoundToTimeline and the drag and drop
 * calls then place copies on sound tracks, and ActiveSounds plays them by frame. Library reads the
 * library as the audio tab does.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using Microsoft.DirectX.DirectSound;
using Xunit;
using ZuiOSLib;
using Tests.Core;

namespace Tests.Sounds
{
	[Collection("Core")]
	public class SoundLibraryTests
	{
		static PrideNixProject NewProject()
		{
			// The sound device is static and is set before the project is made; every test here
			// starts through this method.
			ZuSound.ApplicationDevice = new Device();
			return CoreSetup.NewProject();
		}

		static List<ZuSound> Library(PrideNixProject p)
		{
			List<ZuSound> list = new List<ZuSound>();
			foreach (ZuSound snd in p.ProjectSounds)    // as the audio tab lists them
				list.Add(snd);
			return list;
		}

		// as the import dialog's OK hands the file to the audio tab
		static ZuSound Import(PrideNixProject p, string file, string name)
		{
			// Works on PrideNixProject.theProject, the current project; the converter gets the
			// source file, that project's sounds folder and the name to store the sound under.
			ZuSoundConverter sndCon = new ZuSoundConverter(file, PrideNixProject.theProject.SoundsPath, name);
			return PrideNixProject.theProject.AddNewProjectSound(sndCon, 20);
		}

		[Fact]
		public void WaveFileConvertedAndAddedIsInTheProjectSoundsWithItsDurationAndStaysAfterSaving()
		{
			PrideNixProject p = NewProject();
			// 88200 samples at 44.1 kHz, hence the expected 2.0 seconds and the display time
			// "0:02.0".
			string wav = Tests.Sound.SoundTests.WriteWave(44100 * 2, i => (short)(i % 1000));

			p.AddNewFrame(CoreSetup.Solid(Color.Red), p.CreateNewClip(0).ClipID, p.ActiveVideoTrackID, true);
			ZuSound sound = Import(p, wav, "Waves");

			Assert.Equal(new[] { sound }, Library(p));
			Assert.Equal(Path.Combine(p.SoundsPath, "Waves.wav"), sound.Filename);
			Assert.Equal(2.0, sound.TotalLengthInSeconds);
			Assert.Equal("0:02.0", sound.DisplayTime);

			p.SaveProject();
			// Reopening from the saved file with fresh settings must list the same sound, read
			// back from the sounds folder.
			PrideNixProject reopened = PrideNixProject.OpenProject(p.FullProjectPathandFilename, new InterfaceSettings(), Color.Black, null);
			ZuSound again = Assert.Single(Library(reopened));
			Assert.Equal(sound.Filename, again.Filename);
			Assert.Equal(2.0, again.TotalLengthInSeconds);
		}

		[Fact]
		public void SoundDroppedOnTheTimelineAtAFramePlaysFromThere()
		{
			PrideNixProject p = NewProject();
			ZuSound sound = Import(p, Tests.Sound.SoundTests.WriteWave(44100, i => 500), "Beat");

			// canvas point inside frame 11 of the first sound track; the drop starts the sound one frame before
			ZuGraphics.PointF at = new ZuGraphics.PointF(11 * AnimationFrame.FrameWidth + 2, p.TopOfSoundTrack(0) + 2);
			p.UserDragSoundOverTimeline(sound, at);
			p.UserDropSoundOnTimeline(sound, at);

			ZuSound placed = (ZuSound)Assert.Single(p.ActiveSounds);
			// The timeline holds a new ZuSound rather than the library instance, so the library
			// sound is left as imported.
			Assert.NotSame(sound, placed);
			Assert.Equal(10, placed.UnTrimmedStartFrame);
			Assert.Equal(0, placed.SoundTrackIndx);
			p.ActiveSounds.PlayFromFrame(9);
			// Frame 9 is before the start frame 10, so nothing plays; frame 12 falls inside the
			// one-second sound.
			Assert.False(placed.Playing);
			p.ActiveSounds.PlayFromFrame(12);
			Assert.True(placed.Playing);
			p.ActiveSounds.StopAllSounds();
		}

		[Fact]
		public void MutingTheSoundTrackFromTheTimelineMenuSilencesItsSounds()
		{
			PrideNixProject p = NewProject();
			ZuSound sound = Import(p, Tests.Sound.SoundTests.WriteWave(44100, i => 500), "Beat");
			ZuSound onTrack1 = p.AddSoundToTimeline(sound, 0, 1);
			ZuSound onTrack0 = p.AddSoundToTimeline(sound, 0, 0);

			// A press on sound track 1 gives that track's menu, so its Mute item mutes track 1
			// only.
			PrideNixProject.TimelinePopupMenuItemList menu = p.UserContextPressOnTimeLine(new ZuGraphics.PointF(20, p.TopOfSoundTrack(1) + 2));
			PrideNixProject.TimelineContentMenuItem mute = Assert.Single(menu.EnabledItems, i => i.Name == "Mute Audio Track");
			Assert.False(mute.IsChecked);
			mute.ActionOnClick();

			Assert.True(p.IsAudioTrackMuted(1));
			p.ActiveSounds.PlayFromFrame(2);
			Assert.False(onTrack1.Playing);
			Assert.True(onTrack0.Playing);
			p.ActiveSounds.StopAllSounds();
		}

		[Fact]
		public void DraggingTheEdgeOfASoundTrackSizesIt()
		{
			PrideNixProject p = NewProject();
			p.AddSoundToTimeline(Import(p, Tests.Sound.SoundTests.WriteWave(44100, i => 500), "Beat"), 0, 0);
			float top = p.TopOfSoundTrack(0), edge = p.BottomOfSoundTrack(0);

			// The press lands on the track's bottom edge, which starts sizing; the move and lift
			// at top + 70 make the track 70 high.
			p.UserSinglePressOnTimeLine(new ZuGraphics.PointF(20, edge), false, false);
			p.UserMoveOverTimeLine(new ZuGraphics.PointF(20, top + 70));
			p.UserLiftOffTimeline(new ZuGraphics.PointF(20, top + 70));
			Assert.Equal(70, p.HeightOfSoundTrack(0));

			p.UserMoveOverTimeLine(new ZuGraphics.PointF(20, top + 20));     // released: moving no longer sizes
			Assert.Equal(70, p.HeightOfSoundTrack(0));
		}

		[Fact]
		public void RemovingASoundTakesItOffTheTimelineAndTheList()
		{
			PrideNixProject p = NewProject();
			ZuSound sound = Import(p, Tests.Sound.SoundTests.WriteWave(4410, i => 100), "Click");
			ZuSound other = Import(p, Tests.Sound.SoundTests.WriteWave(4410, i => 200), "Clack");
			p.AddSoundToTimeline(sound, p.CurrentFrameIndex, 1);
			p.AddSoundToTimeline(sound, 30, 0);
			ZuSound kept = p.AddSoundToTimeline(other, 5, 0);

			// Removing a library sound also takes both of its timeline copies, leaving only the
			// copy of the other sound.
			p.RemoveProjectSound(sound);

			Assert.Equal(new[] { other }, Library(p));
			Assert.Equal(new object[] { kept }, p.ActiveSounds.ToArray());
		}

		[Fact]
		public void RecordedWaveIsConvertedAndAddedAsASound()
		{
			PrideNixProject p = NewProject();
			// written as the recorder writes its capture: 48 kHz mono, into the sounds folder
			string dir = Path.Combine(p.SoundsPath, "recorded");
			Directory.CreateDirectory(dir);
			string recorded = Path.Combine(dir, "Myfile20240101120000.wav");
			// 48000 mono samples at 48 kHz make one second; sine samples at half of full scale
			// peak near 16383 in 16 bits, above the 10000 checked.
			using (NAudio.Wave.WaveFileWriter writer = new NAudio.Wave.WaveFileWriter(recorded, new NAudio.Wave.WaveFormat(48000, 16, 1)))
				for (int i = 0; i < 48000; i++)
					writer.WriteSample((float)Math.Sin(i / 20.0) / 2);

			ZuSound sound = Import(p, recorded, "Narration");

			Assert.Equal(new[] { sound }, Library(p));
			Assert.Equal(1.0, sound.TotalLengthInSeconds, 2);
			// After conversion the sound must be in the project's own format.
			Assert.True(sound.IsCorrectFormat());
			Assert.True(sound.MaxAmplitude > 10000);
		}

		[Fact]
		public void WhileNarrationIsRecordedTheFilmPlaysWithoutItsSounds()
		{
			PrideNixProject p = NewProject();
			p.AddNewFrame(CoreSetup.Solid(Color.Red), p.CreateNewClip(0).ClipID, p.ActiveVideoTrackID, true);
			ZuSound placed = p.AddSoundToTimeline(Import(p, Tests.Sound.SoundTests.WriteWave(44100, i => 500), "Music"), 0, 0);

			// With bMute set, placed sounds stay silent while the film plays; toggling Play twice
			// starts and stops playback.
			p.TheInterfaceSettings.bMute = true;            // as the recorder starts
			p.UserTogglePlay(PrideNixProject.PlayButton.Play);
			Assert.True(p.IsPlaying);
			Assert.False(placed.Playing);
			p.UserTogglePlay(PrideNixProject.PlayButton.Play);

			p.TheInterfaceSettings.bMute = false;           // as it stops
			p.UserTogglePlay(PrideNixProject.PlayButton.Play);
			Assert.True(placed.Playing);
			p.UserTogglePlay(PrideNixProject.PlayButton.Play);
		}

		[Fact]
		public void FileWithNoSoundIsRefusedAndNothingIsAdded()
		{
			PrideNixProject p = NewProject();
			string notSound = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".mp3");
			File.WriteAllText(notSound, "not a sound");

			// The converter throws for content it cannot read as sound, and nothing is added to
			// the library.
			Assert.Throws<InvalidDataException>(() => Import(p, notSound, "Bad"));
			Assert.Empty(Library(p));
		}

		[Fact]
		public void FileImportedTwiceIsOneSoundAndANewNameDoesNotOverwrite()
		{
			PrideNixProject p = NewProject();
			string wav = Tests.Sound.SoundTests.WriteWave(4410, i => 100);
			ZuSound first = Import(p, wav, "Same");
			// The same file under the same name gives back the existing sound instead of a second
			// one.
			Assert.Same(first, Import(p, wav, "Same"));

			ZuSound second = Import(p, Tests.Sound.SoundTests.WriteWave(4410, i => 100), "Same");
			// Another file under a name already taken is stored with " 2" added rather than
			// overwriting.
			Assert.Equal(Path.Combine(p.SoundsPath, "Same 2.wav"), second.Filename);
			Assert.Equal(2, Library(p).Count);
		}

		[Fact]
		public void PlayingALibrarySoundTellsWhenItHasEnded()
		{
			PrideNixProject p = NewProject();
			ZuSound sound = Import(p, Tests.Sound.SoundTests.WriteWave(4410, i => 100), "Short");
			ManualResetEvent ended = new ManualResetEvent(false);
			sound.SoundPlaybackComplete += (s, e) => ended.Set();

			sound.Play();

			// 4410 samples at 44.1 kHz last a tenth of a second, well inside the 3 s wait.
			Assert.True(ended.WaitOne(3000));
			Assert.False(sound.Playing);
		}

		[Fact]
		public void ASoundAtAnotherRateLeavesTheOtherSoundsAndTheMixFrameSizes()
		{
			PrideNixProject p = NewProject();
			p.mFrameRate = 12;
			ZuSound cd = p.AddActiveSound(new ZuSound(Tests.Sound.SoundTests.WriteWave(44100, i => 0)));
			string half = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".wav");
			using (NAudio.Wave.WaveFileWriter writer = new NAudio.Wave.WaveFileWriter(half, new NAudio.Wave.WaveFormat(22050, 16, 2)))
				for (int i = 0; i < 2 * 22050; i++)
					writer.WriteSample(0);
			// Adding a two-second 22.05 kHz stereo sound must leave both the output frame size and
			// the first sound's frame size as set by 44.1 kHz.
			p.AddActiveSound(new ZuSound(half));

			// 44100 Hz at 12 fps is 3675 samples a frame, 4 bytes each in 16-bit stereo
			Assert.Equal(4 * 3675, cd.FrameByteCount);
			Assert.Equal(4 * 3675, cd.GetSoundFrameBytes(0).Length);
			Assert.Equal(4 * 3675, ZuSound.OutputFrameByteCount);
		}
	}
}
