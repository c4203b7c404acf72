/*
 * Writes a WMV film by driving external ffmpeg processes from the native writer's calls.
 * create_profile keeps a session object behind a GC handle in the creator struct. append_frame
 * starts an encoder on the first frame and streams raw pixels into its standard input, while sound
 * goes to a raw file beside the output. end_writing frees the handle, closes the encoder's input
 * and waits for it. It then either renames the silent video into place, or runs a second pass that
 * copies the video, encodes the sound into the final file and deletes the temporary files.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace NativeInterop
{
    /// <summary>
    /// The WMV writer: frames are piped to ffmpeg (the program the "ffmpeg" app setting names, else
    /// ffmpeg on the PATH) as they come, sound is kept aside and joined in when writing ends.
    /// </summary>
    public static unsafe partial class Processing
    {
        class WmvSession
        {
            public string FileName, VideoFile, AudioFile;
            public int FramesPerSecond;
            public Process Video;
            public FileStream Audio;
        }

        static WmvSession Session(CWMVCreator* creator)
        {
            // Turns the pointer-sized field stored by create_profile back into the session object.
            return (WmvSession)GCHandle.FromIntPtr(creator->m_writer).Target;
        }

        static Process Ffmpeg(string arguments, bool input)
        {
            string ffmpeg = ConfigurationManager.AppSettings["ffmpeg"];
            // -y lets ffmpeg overwrite its outputs; only the frame encoder needs standard input
            // redirected.
            ProcessStartInfo info = new ProcessStartInfo(ffmpeg != null ? ffmpeg : "ffmpeg", "-y -loglevel error " + arguments);
            info.UseShellExecute = false;
            info.RedirectStandardInput = input;
            return Process.Start(info);
        }

        static void Finish(Process process)
        {
            process.WaitForExit();
            // A non-zero exit becomes an IOException, so the caller sees a failed encode.
            if (process.ExitCode != 0)
                throw new IOException("ffmpeg failed with exit code " + process.ExitCode);
        }

        public static void create_profile(CWMVCreator* creator)
        {
            WmvSession session = new WmvSession();
            session.FileName = Marshal.PtrToStringUni(creator->m_fileName);
            // Rates of zero or less fall back to 25 frames per second.
            session.FramesPerSecond = creator->m_framesPerSecond > 0 ? creator->m_framesPerSecond : 25;
            session.VideoFile = session.FileName + ".video.wmv";
            session.AudioFile = session.FileName + ".audio.raw";
            // The handle keeps the session alive while only native code holds it; end_writing
            // frees it.
            creator->m_writer = GCHandle.ToIntPtr(GCHandle.Alloc(session));
        }

        /// <summary>The first frame sets the film's size and depth; the encoder starts with it.</summary>
        public static void append_frame(CWMVCreator* creator, CAnimationFrame* frame)
        {
            WmvSession session = Session(creator);
            // Uses bgra for 32-bit frames and bgr24 otherwise; vflip undoes the bottom-up row
            // order.
            if (session.Video == null)
                session.Video = Ffmpeg(string.Format("-f rawvideo -pix_fmt {0} -s {1}x{2} -r {3} -i - -vf vflip -c:v wmv2 -q:v 2 -f asf \"{4}\"",
                    frame->m_colourDepth == 32 ? "bgra" : "bgr24", frame->m_width, frame->m_height, session.FramesPerSecond, session.VideoFile), true);
            // Bytes per frame with no row padding, widened to long before multiplying; e.g. 720 x
            // 576 at 32 bits is 1,658,880.
            long size = (long)frame->m_width * frame->m_height * frame->m_colourDepth / 8;
            new UnmanagedMemoryStream((byte*)frame->m_pixels, size).CopyTo(session.Video.StandardInput.BaseStream);
        }

        /// <summary>Sound is 16 bit stereo PCM at 44.1 kHz, the output format of the project's sounds.</summary>
        public static void append_audio_data(CWMVCreator* creator, byte* data, uint size)
        {
            WmvSession session = Session(creator);
            if (session.Audio == null)
                session.Audio = File.Create(session.AudioFile);
            new UnmanagedMemoryStream(data, size).CopyTo(session.Audio);
        }

        public static void append_whole_frame(CWMVCreator* creator, CAnimationFrame* frame, byte* data, uint size)
        {
            append_frame(creator, frame);
            append_audio_data(creator, data, size);
        }

        public static void end_writing(CWMVCreator* creator)
        {
            GCHandle handle = GCHandle.FromIntPtr(creator->m_writer);
            WmvSession session = (WmvSession)handle.Target;
            handle.Free();
            creator->m_writer = IntPtr.Zero;
            // Closing standard input ends the encoder's input so it can finish and exit.
            session.Video.StandardInput.Close();
            Finish(session.Video);
            // The target is deleted first because File.Move fails when its destination exists.
            File.Delete(session.FileName);
            if (session.Audio == null)
            {
                File.Move(session.VideoFile, session.FileName);
                return;
            }
            session.Audio.Close();
            // The raw format given here has to match the bytes append_audio_data stored.
            Finish(Ffmpeg(string.Format("-i \"{0}\" -f s16le -ar 44100 -ac 2 -i \"{1}\" -c:v copy -c:a wmav2 -f asf \"{2}\"",
                session.VideoFile, session.AudioFile, session.FileName), false));
            File.Delete(session.VideoFile);
            File.Delete(session.AudioFile);
        }
    }
}
