// Stand-in for the legacy-project reader (CProject) of NativeInterop, the product's native frame
// library, which cannot be had. It reads no old project: opening fails and there are no frames.
// The rest of NativeInterop (image operations, WMV writer) is the product's own code, written in
// 006_UMFrameActions/src/NativeInterop.
using System;

namespace NativeInterop
{
    public struct CProject
    {
        /// <summary>Opens nothing; always false.</summary>
        public bool Open(string fileName, string ext)
        {
            return false;
        }

        public void MoveToNextFrame(bool loop, bool showHiddenFrame)
        {
        }

        /// <summary>The current CAnimationFrame; none (zero), as no project is open.</summary>
        public IntPtr GetCurrentFrame()
        {
            return IntPtr.Zero;
        }

        public string GetProjectName()
        {
            return null;
        }
    }
}
