using System;
using System.Runtime.InteropServices;

namespace NativeInterop
{
    /// <summary>
    /// A frame image in unmanaged memory: rows of m_width pixels packed without padding, bottom row
    /// first as in a Windows DIB, blue-green-red(-alpha) bytes per pixel.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CTexture
    {
        public nuint m_pixels;
        public uint m_width;
        public uint m_height;
        public uint m_colourDepth;
    }

    /// <summary>
    /// An animation frame: the texture fields first (so a frame pointer can be read as a CTexture
    /// pointer), then the frame's details.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CAnimationFrame
    {
        public nuint m_pixels;
        public uint m_width;
        public uint m_height;
        public uint m_colourDepth;
        public uint m_iImageID;
        public bool m_hidden;
        public bool m_blank;
        public int m_clipID;
    }

    /// <summary>
    /// The WMV writer's state: output file (an HGlobal Unicode string), frame rate and the handle
    /// of the encoding session that create_profile starts.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CWMVCreator
    {
        public IntPtr m_fileName;
        public int m_framesPerSecond;
        public IntPtr m_writer;
    }
}
