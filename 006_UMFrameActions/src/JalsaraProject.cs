using NativeInterop;
using System.Runtime.InteropServices;

namespace UMFrameActions
{
    public class JalsaraProject
    {
        private bool bIsDirty;
        public unsafe CProject* m_pProject;
        private string m_ext;

        /// <summary>
        /// ext is the extension of the legacy project file, which tells its format.
        /// </summary>
        public unsafe JalsaraProject(string ext)
        {
            m_pProject = (CProject*)Marshal.AllocHGlobal(sizeof(CProject)).ToPointer();
            *m_pProject = new CProject();
            m_ext = ext;
        }

        public unsafe void OpenProject(string fileName)
        {
            if (!m_pProject->Open(fileName, m_ext))
                throw new System.IO.IOException("Cannot open project " + fileName);
        }

        /// <summary>
        /// Points frame at the project's current frame; past the last frame it is left invalid.
        /// </summary>
        public unsafe void GetCurrentFrame(UMImageProcessor frame)
        {
            frame.m_pAnimationFrame = (CAnimationFrame*)m_pProject->GetCurrentFrame().ToPointer();
        }

        public unsafe string GetProjectName()
        {
            return m_pProject->GetProjectName();
        }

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
