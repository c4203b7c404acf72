/*
 * Writes three solid-colour 64x48 frames, each with a white top band and one frame's length of
 * silent audio, through WMVCreator into a temporary WMV file. It then decodes the file with the
 * ffmpeg command-line tool, which must be on the path, and checks the pixels and the audio stream.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using UMFrameActions;
using Xunit;

namespace Tests.UMFrameActions
{
    public class WMVCreatorTests
    {
        static byte[] Ffmpeg(string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo("ffmpeg", "-loglevel error " + arguments);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            using (Process process = Process.Start(info))
            using (MemoryStream output = new MemoryStream())
            {
                // Reading all output before WaitForExit keeps a full pipe from blocking ffmpeg
                // while the test waits.
                process.StandardOutput.BaseStream.CopyTo(output);
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
                return output.ToArray();
            }
        }

        [Fact]
        public void ThreeFramesWithSoundMakeAFilmFfmpegReadsBack()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            string film = Path.Combine(dir, "film.wmv");
            Color[] colours = { Color.Red, Color.Lime, Color.Blue };
            // 44100 / 25 = 1764 samples per frame at 25 fps, times 4 bytes each, gives 7056 zero
            // bytes.
            byte[] sound = new byte[44100 / 25 * 4];
            // Pinning keeps the address passed to AppendWholeFrame valid until after EndWriting.
            GCHandle pinned = GCHandle.Alloc(sound, GCHandleType.Pinned);

            WMVCreator creator = new WMVCreator(film, 25);
            creator.CreateProfile();
            foreach (Color colour in colours)
                using (Bitmap picture = new Bitmap(64, 48, PixelFormat.Format24bppRgb))
                {
                    using (Graphics g = Graphics.FromImage(picture))
                    {
                        g.Clear(colour);
                        g.FillRectangle(Brushes.White, 0, 0, 64, 16);
                    }
                    creator.AppendWholeFrame(UMImageProcessorTests.Load(picture), pinned.AddrOfPinnedObject(), (uint)sound.Length);
                }
            creator.EndWriting();
            pinned.Free();

            byte[] video = Ffmpeg("-i \"" + film + "\" -map 0:v -fps_mode passthrough -f rawvideo -pix_fmt bgr24 -");
            // 3 frames × 64 × 48 pixels × 3 bytes = 27648.
            Assert.Equal(3 * 64 * 48 * 3, video.Length);
            for (int i = 0; i < 3; i++)
            {
                // Samples row 4 inside the white band (rows 0 to 15) and row 40 in the coloured
                // area, both at column 32.
                int top = i * 64 * 48 * 3 + (4 * 64 + 32) * 3, bottom = i * 64 * 48 * 3 + (40 * 64 + 32) * 3;
                Assert.All(new[] { video[top], video[top + 1], video[top + 2] }, b => Assert.InRange(b, 215, 255));
                // bgr24 stores blue, green, red, so red sits at offset 2; ±40 allows for lossy
                // encoding.
                Assert.InRange(video[bottom + 2], colours[i].R - 40, colours[i].R + 40);
                Assert.InRange(video[bottom + 1], colours[i].G - 40, colours[i].G + 40);
                Assert.InRange(video[bottom], colours[i].B - 40, colours[i].B + 40);
            }
            Assert.NotEmpty(Ffmpeg("-i \"" + film + "\" -map 0:a -f s16le -"));
            Assert.Equal(new[] { film }, Directory.GetFiles(dir));
            Directory.Delete(dir, true);
        }
    }
}
