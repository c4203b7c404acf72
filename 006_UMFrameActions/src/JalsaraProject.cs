using NativeInterop;
using System.Runtime.InteropServices;

namespace UMFrameActions
{
    public class JalsaraProject
    {
        private bool bIsDirty;
        public unsafe CProject* m_pProject;

        /// <summary>
        /// Passes the project pointer unchecked, so m_pProject must be set before this is called.
        /// </summary>
        public unsafe void MoveToNextFame( [MarshalAs(UnmanagedType.U1)] bool loop, [MarshalAs(UnmanagedType.U1)] bool showHiddenFrame )
        {
            NativeInterop.Processing.move_to_next_frame(m_pProject, loop, showHiddenFrame);
        }

        /// <summary>
        /// Returns the native library's version constant rather than anything stored in this
        /// project.
        /// </summary>
        public float GetVersion()
        {
            return NativeInterop.Processing.VERSION;
        }
    }

}
