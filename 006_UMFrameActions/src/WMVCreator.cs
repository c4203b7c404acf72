/*
 * Builds a video file through a native `CWMVCreator` struct held in unmanaged memory. The
 * two-argument constructor stores the output file name and frame rate in that struct. Every later
 * call passes the same struct pointer to a native `Processing` function. Frames come from
 * `UMImageProcessor` wrappers, and audio comes as raw byte buffers given by pointer and size.
 */
using NativeInterop;
using System;
using System.Runtime.InteropServices;

namespace UMFrameActions
{
    public class WMVCreator
    {
        private unsafe CWMVCreator* m_pProfileCreator;

        public unsafe WMVCreator()
        {
            m_pProfileCreator = (CWMVCreator*)Marshal.AllocHGlobal(sizeof(CWMVCreator)).ToPointer();
            *m_pProfileCreator = new CWMVCreator();
        }

        public unsafe WMVCreator(string fileName, int framesPerSecond) : this()
        {
            // The name is copied into unmanaged memory as a null-terminated UTF-16 string, so the
            // native side can read it through a plain pointer.
            m_pProfileCreator->m_fileName = Marshal.StringToHGlobalUni(fileName);
            m_pProfileCreator->m_framesPerSecond = framesPerSecond;
        }

        public unsafe void CreateProfile()
        {
            Processing.create_profile(m_pProfileCreator);
        }

        public unsafe void AppendFrame( UMImageProcessor frame )
        {
            Processing.append_frame(m_pProfileCreator, frame.m_pAnimationFrame);
        }

        public unsafe void AppendAudioFrame(IntPtr pData, uint dwSize)
        {
            byte* pDataPointer = (byte*)pData.ToPointer();
            Processing.append_audio_data(m_pProfileCreator, pDataPointer, dwSize);
        }

        public unsafe void AppendWholeFrame( UMImageProcessor frame, IntPtr pData, uint dwSize)
        {
            // The frame's native pointer and the audio buffer go to the native side together in
            // one call.
            byte* pDataPointer = (byte*)pData.ToPointer();
            Processing.append_whole_frame(m_pProfileCreator, frame.m_pAnimationFrame, pDataPointer, dwSize);
        }

        public unsafe void EndWriting()
        {
            Processing.end_writing(m_pProfileCreator);
        }
    }
}
