using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using DirXSound.Riff;

namespace ZuiOSLib
{
    /// <summary>
    /// Converts a sound file into the project's sound format, a 16-bit 44.1 kHz stereo wave written
    /// with RiffWaveWriter into the given folder under the given name. A wave already in that format
    /// is copied through RiffWaveReader; any other file is first decoded to raw samples by the
    /// ffmpeg.exe beside the program (the one ffmpegWrapper runs).
    /// </summary>
    public class ZuSoundConverter
    {
        private const int BlockFrames = 44100;

        public readonly string SourceFilename;
        public readonly string DestinationFilename;

        /// <summary>Raised while converting, in steps of the percentage Convert is given.</summary>
        public event ProgressChangedEventHandler ProgressChanged;
        private int progressStep = 100;
        private int lastReported;

        /// <summary>
        /// With no sound name the source's own name is used; a name already taken in the folder gets
        /// " 2", " 3", ... added.
        /// </summary>
        public ZuSoundConverter(string sourceFilename, string destinationFolder, string soundName)
        {
            SourceFilename = sourceFilename;
            if (string.IsNullOrWhiteSpace(soundName))
                soundName = Path.GetFileNameWithoutExtension(sourceFilename);
            foreach (char c in Path.GetInvalidFileNameChars())
                soundName = soundName.Replace(c, '_');
            Directory.CreateDirectory(destinationFolder);
            string dest = Path.Combine(destinationFolder, soundName + ".wav");
            for (int n = 2; File.Exists(dest); n++)
                dest = Path.Combine(destinationFolder, soundName + " " + n + ".wav");
            DestinationFilename = dest;
        }

        /// <summary>
        /// Writes DestinationFilename. Throws InvalidDataException when ffmpeg gets no sound out of
        /// the source.
        /// </summary>
        public void Convert(int progressStep)
        {
            this.progressStep = Math.Max(1, progressStep);
            lastReported = 0;
            RiffWaveReader reader = OpenProjectFormatWave();
            if (reader != null)
            {
                using (reader)
                    Write(reader.DataLength / reader.BlockAlign, 0, (Pcm16Frame[] buf, long start, int n) => reader.GetPCM16DataFrames(ref buf, start, n));
                return;
            }

            string raw = Path.GetTempFileName();
            try
            {
                Process ffmpeg = new Process();
                ffmpeg.StartInfo.FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ffmpeg.exe");
                ffmpeg.StartInfo.Arguments = "-nostdin -loglevel error -y -i \"" + SourceFilename + "\" -vn -f s16le -acodec pcm_s16le -ar 44100 -ac 2 \"" + raw + "\"";
                ffmpeg.StartInfo.UseShellExecute = false;
                ffmpeg.StartInfo.CreateNoWindow = true;
                ffmpeg.StartInfo.RedirectStandardError = true;
                ffmpeg.Start();
                string errors = ffmpeg.StandardError.ReadToEnd();
                ffmpeg.WaitForExit();
                ffmpeg.Close();
                Report(50);

                long frames = new FileInfo(raw).Length / 4;
                if (frames == 0)
                    throw new InvalidDataException("No sound could be read from " + SourceFilename + ": " + errors.Trim());
                using (BinaryReader rawReader = new BinaryReader(File.OpenRead(raw)))
                {
                    Write(frames, 50, (Pcm16Frame[] buf, long start, int n) =>
                    {
                        for (int i = 0; i < n; i++)
                        {
                            buf[i].Lch = rawReader.ReadInt16();
                            buf[i].Rch = rawReader.ReadInt16();
                        }
                        return n;
                    });
                }
            }
            finally
            {
                File.Delete(raw);
            }
        }

        private delegate int FrameSource(Pcm16Frame[] buf, long start, int count);

        private void Write(long frames, int startPercent, FrameSource read)
        {
            using (RiffWaveWriter writer = new RiffWaveWriter(DestinationFilename))
            {
                writer.SetCD16Info();
                writer.WriteHeader();
                Pcm16Frame[] buf = new Pcm16Frame[BlockFrames];
                for (long done = 0; done < frames; done += buf.Length)
                {
                    int n = (int)Math.Min(BlockFrames, frames - done);
                    if (n < buf.Length)
                        buf = new Pcm16Frame[n];    // the writer writes the whole array
                    read(buf, done, n);
                    writer.WritePCM16DataFrames(buf);
                    Report(startPercent + (int)((100 - startPercent) * (done + n) / frames));
                }
                writer.WriteFinal();
            }
        }

        /// <summary>Null unless the source is a wave in the project's format.</summary>
        private RiffWaveReader OpenProjectFormatWave()
        {
            if (!string.Equals(Path.GetExtension(SourceFilename), ".wav", StringComparison.OrdinalIgnoreCase))
                return null;
            RiffWaveReader reader;
            try
            {
                reader = new RiffWaveReader(SourceFilename);
            }
            catch (Exception)
            {
                return null;
            }
            if (reader.FormatTag == WaveFormatTag.Pcm && reader.Channels == 2 && reader.SamplesPerSecond == 44100 && reader.BitsPerSample == 16)
                return reader;
            reader.Close();
            return null;
        }

        private void Report(int percent)
        {
            if (percent < lastReported + progressStep)
                return;
            lastReported = percent - percent % progressStep;
            if (ProgressChanged != null)
                ProgressChanged(this, new ProgressChangedEventArgs(lastReported, null));
        }
    }
}
