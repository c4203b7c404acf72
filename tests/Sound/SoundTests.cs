/*
 * Tests that write 16-bit stereo 44.1 kHz wave files to the temp folder with RiffWaveWriter and
 * read them back with RiffWaveReader. They check the header fields, reads that run past the data,
 * the refusal of non-RIFF or non-WAVE files, and the skipping of chunks that sit before the data.
 * WriteWave is the shared helper. The streaming tests give its files to StreamingSoundBuffer and
 * SimpleStreamingSoundBuffer on a new DirectSound Device, and check playing, pausing, stopping,
 * seeking, building the waveform and disposing while paused.
 */
using System;
using System.IO;
using System.Threading;
using DirXSound.MdxDirectSound;
using DirXSound.Riff;
using Microsoft.DirectX.DirectSound;
using Xunit;

namespace Tests.Sound
{
	public class SoundTests
	{
		/// <summary>
		/// Puts sample(i) in the left channel and its negation in the right, so a test can tell the
		/// channels apart. Returns the path of a new, uniquely named file, which the helper leaves
		/// in place.
		/// </summary>
		internal static string WriteWave(int frames, Func<int, short> sample)
		{
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".wav");
			using (RiffWaveWriter writer = new RiffWaveWriter(path))
			{
				writer.SetCD16Info();
				writer.WriteHeader();
				Pcm16Frame[] buf = new Pcm16Frame[frames];
				for (int i = 0; i < frames; i++) { buf[i].Lch = sample(i); buf[i].Rch = (short)-sample(i); }
				writer.WritePCM16DataFrames(buf);
				writer.WriteFinal();
			}
			return path;
		}

		[Fact]
		public void WaveWrittenIsReadBackWithPaddingPastTheEnd()
		{
			string path = WriteWave(100, i => (short)(i * 10));
			using (RiffWaveReader reader = new RiffWaveReader(path))
			{
				Assert.Equal(2, reader.Channels);
				Assert.Equal(44100, reader.SamplesPerSecond);
				Assert.Equal(16, reader.BitsPerSample);
				// 44 is the data offset when no chunk sits between fmt and data; the length is 100
				// frames × 4 bytes, or 400.
				Assert.Equal(44, reader.DataStart);
				Assert.Equal(400, reader.DataLength);

				Pcm16Frame[] frames = new Pcm16Frame[10];
				// Ten frames asked for from frame 95 of 100 give five; frames[4] is frame 99, so
				// left is 99 × 10 = 990 and right is -990, and the slots after it read as zero.
				Assert.Equal(5, reader.GetPCM16DataFrames(ref frames, 95, 10));
				Assert.Equal(990, frames[4].Lch);
				Assert.Equal(-990, frames[4].Rch);
				Assert.Equal(0, frames[5].Lch);

				byte[] bytes = new byte[20];
				// Byte 390 of 400 leaves 10 real bytes, and byte 15 of the buffer lies past the
				// end of the data.
				Assert.Equal(10, reader.GetDataBytes(ref bytes, 390, 20));
				Assert.Equal(0, bytes[15]);
				Assert.Equal(Microsoft.DirectX.DirectSound.WaveFormatTag.Pcm, reader.GetMDXWaveFormat().FormatTag);
			}
		}

		[Fact]
		public void FileThatIsNotRiffWaveIsRefused()
		{
			string notRiff = Path.GetTempFileName();
			// Twelve zero bytes, so the file has no RIFF tag.
			File.WriteAllBytes(notRiff, new byte[12]);
			Assert.Throws<RiffParserException>(() => new RiffWaveReader(notRiff));

			string notWave = Path.GetTempFileName();
			// A RIFF tag whose form type is AVI rather than WAVE.
			File.WriteAllBytes(notWave, System.Text.Encoding.ASCII.GetBytes("RIFF\0\0\0\0AVI LIST"));
			Assert.Throws<RiffParserException>(() => new RiffWaveReader(notWave));
		}

		[Fact]
		public void ChunksBetweenFmtAndDataAreSkippedWithTheirPadBytes()
		{
			// A 6-byte LIST chunk, then a 3-byte chunk followed by its pad byte, before data.
			byte[] wave = File.ReadAllBytes(WriteWave(10, i => (short)(i + 1)));
			// The LIST chunk takes 8 + 6 = 14 bytes and the junk chunk takes 8 + 3 + 1 pad = 12,
			// so 26 bytes in all.
			byte[] extra = { (byte)'L', (byte)'I', (byte)'S', (byte)'T', 6, 0, 0, 0, 1, 2, 3, 4, 5, 6,
				(byte)'j', (byte)'u', (byte)'n', (byte)'k', 3, 0, 0, 0, 7, 8, 9, 0 };
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".wav");
			using (FileStream file = File.Create(path))
			{
				// The first 36 bytes are the RIFF header and the fmt chunk, so the extra chunks
				// land just before the data chunk header.
				file.Write(wave, 0, 36);
				file.Write(extra, 0, extra.Length);
				file.Write(wave, 36, wave.Length - 36);
			}
			using (RiffWaveReader reader = new RiffWaveReader(path))
			{
				Assert.Equal(40, reader.DataLength);
				// 36 + 26 + 8 = 70, since the data chunk's own 8-byte header follows the extra
				// chunks.
				Assert.Equal(36 + extra.Length + 8, reader.DataStart);
				Pcm16Frame[] frames = new Pcm16Frame[1];
				Assert.Equal(1, reader.GetPCM16DataFrames(ref frames, 0, 1));
				Assert.Equal(1, frames[0].Lch);
			}
		}

		[Fact]
		public void PausedStreamingBufferIsDisposedWithoutHanging()
		{
			string path = WriteWave(80000, i => (short)(i % 2000));
			StreamingSoundBuffer buffer = new StreamingSoundBuffer(path, new Device());
			buffer.Play();
			Thread.Sleep(100);
			buffer.Pause();
			// A paused buffer sends no notifications, so only the abort can end the transfer thread.
			Assert.True(System.Threading.Tasks.Task.Run(() => buffer.Dispose()).Wait(5000));
		}

		[Fact]
		public void StreamingBufferPlaysPausesStopsAndReadsTheFile()
		{
			// one second of sound: longer than the 256 KiB looping buffer, so the transfer thread streams
			string path = WriteWave(80000, i => (short)(i % 2000));
			using (SimpleStreamingSoundBuffer buffer = new SimpleStreamingSoundBuffer(path, new Device()))
			{
				Assert.Equal(80000, buffer.LengthInSamples);
				buffer.Play();
				Assert.True(buffer.Playing);
				Thread.Sleep(150);
				int paused = buffer.Pause();
				Assert.True(paused > 0);
				Assert.False(buffer.Playing);
				int held = buffer.Pause();          // resumes; reports where it was held
				// Resuming may have moved on a little, so the position is allowed up to 800 past
				// where it paused.
				Assert.InRange(held, paused, paused + 4 * 200);
				buffer.Stop();
				Assert.False(buffer.Playing);

				long max;
				Array wave = buffer.CreateWaveForm(out max);
				Assert.Equal(320000 / 104, wave.Length);
				Assert.True(max > 0);

				byte[] bytes = new byte[8];
				// Byte 4 × 1999 is frame 1999, whose left sample is 1999; bytes 4 and 5 are frame
				// 2000, and 2000 % 2000 is 0.
				buffer.GetDataBytes(ref bytes, 4 * 1999, 8);
				Assert.Equal(1999, BitConverter.ToInt16(bytes, 0));
				Assert.Equal(0, BitConverter.ToInt16(bytes, 4));
			}
		}

		[Fact]
		public void PlayingFromAPointEndsWhereTheDataEnds()
		{
			string path = WriteWave(88200, i => (short)(i % 2000));
			using (SimpleStreamingSoundBuffer buffer = new SimpleStreamingSoundBuffer(path, new Device()))
			{
				// Two seconds played from half a second in: a second and a half.
				var watch = System.Diagnostics.Stopwatch.StartNew();
				buffer.PlayAt(88200);
				// The wait is capped at four seconds, so a buffer that never stops fails the test
				// instead of hanging it.
				while (buffer.Playing && watch.ElapsedMilliseconds < 4000)
					Thread.Sleep(10);
				// 1.5 seconds, with 250 ms of slack below and 350 ms above.
				Assert.InRange(watch.ElapsedMilliseconds, 1250, 1850);
			}
		}

		[Fact]
		public void BufferSeeksWhilePlayingAndPlaysAgainAfterStopAtItsVolume()
		{
			string path = WriteWave(88200, i => (short)(i % 2000));
			using (SimpleStreamingSoundBuffer buffer = new SimpleStreamingSoundBuffer(path, new Device()))
			{
				int volume = buffer.Volume;
				buffer.Play();
				buffer.PlayAt(88200);
				Assert.True(buffer.Playing);
				buffer.Stop();
				buffer.Play();
				// The volume read before the first Play must survive Stop and a second Play.
				Assert.Equal(volume, buffer.Volume);
			}
		}
	}
}
