/*
 * Wraps one native animation frame, kept in unmanaged memory, behind managed accessors and image
 * operations. Each operation hands the same pointer to a native `Processing` call, which changes
 * the frame's pixels and size in place. `JalsaraProject.GetCurrentFrame` overwrites
 * `m_pAnimationFrame` to point at the project's frame. After that, these methods act on the
 * project's data rather than on the block the constructor allocated.
 */
using NativeInterop;
using System.Runtime.InteropServices;

namespace UMFrameActions

{
    public class UMImageProcessor
    {
        bool safe = false;
        public unsafe CAnimationFrame* m_pAnimationFrame;
        public bool bBeingWorkedOn;

        public unsafe UMImageProcessor()
        {
            // The frame lives outside the garbage-collected heap, so native code can keep the
            // pointer without it moving. A default `CAnimationFrame` is copied into the block so
            // its fields start out defined.
            m_pAnimationFrame = (CAnimationFrame*)Marshal.AllocHGlobal(sizeof(CAnimationFrame)).ToPointer();
            *m_pAnimationFrame = new CAnimationFrame();
            safe = true;
            bBeingWorkedOn = false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool isValid()
        {
            // Checks only for a null pointer, not whether the frame's contents are usable.
            return ( m_pAnimationFrame == null ) ? false : true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Equals( UMImageProcessor frame )
        {
            // Compares by address, so two wrappers are equal only when they point at the same
            // native frame, whatever their pixel contents.
            return frame.m_pAnimationFrame == m_pAnimationFrame;
        }

        public unsafe void ClearData()
        {
            // The pixel fields are reached through a `CTexture` pointer, the same cast the
            // processing calls below use.
            CTexture* texture = (CTexture*)m_pAnimationFrame;
            nuint data = texture->m_pixels;
            if (data != 0)
            {
                Processing.free(data);
                // Zeroing the pointer after freeing makes a second `ClearData` call skip the free.
                texture->m_pixels = 0;
            }

            texture->m_width = 0;
            texture->m_height = 0;
            texture->m_colourDepth = 0;
        }

        /// <summary>
        /// Copies in the pixels of a locked 24 or 32 bit bitmap.
        /// </summary>
        public unsafe void SetBuffer(System.IntPtr scan0, int width, int height, int depth)
        {
            Processing.set_buffer((CTexture*)m_pAnimationFrame, (byte*)scan0.ToPointer(), width, height, depth);
        }

        public unsafe void AdjustAlphaLayer(byte alpha)
        {
            Processing.adjust_alpha_layer((CTexture*)m_pAnimationFrame, alpha);
        }

        public unsafe void AddAlphaLayer(byte alpha)
        {
            Processing.add_alpha((CTexture*)m_pAnimationFrame, alpha);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool HasAlpha()
        {
            // A depth of 32 is treated as having an alpha channel; 24 or any other depth is not.
            return ((int)m_pAnimationFrame->m_colourDepth == 32);
        }

        public unsafe int GetWidth()
        {
            return (int)m_pAnimationFrame->m_width;
        }

        public unsafe int GetHeight()
        {
            return (int)m_pAnimationFrame->m_height;
        }

        public unsafe int GetDepth()
        {
            return (int)m_pAnimationFrame->m_colourDepth;
        }

        public unsafe int GetImageID()
        {
            return (int)m_pAnimationFrame->m_iImageID;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool isHidden()
        {
            return m_pAnimationFrame->m_hidden;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool IsBlank()
        {
            return m_pAnimationFrame->m_blank;
        }

        public unsafe int GetClipID()
        {
            return m_pAnimationFrame->m_clipID;
        }

        public unsafe int FlipVertically()
        {
            return Processing.flip_vertical((CTexture*)m_pAnimationFrame);
        }

        public unsafe int FlipHorizontal()
        {
            return Processing.flip_horizontal((CTexture*)m_pAnimationFrame);
        }

        public unsafe int Rotate([MarshalAs(UnmanagedType.U1)] bool clockwise)
        {
            return Processing.rotate((CTexture*)m_pAnimationFrame, clockwise);
        }

        public unsafe void Resize(int x, int y)
        {
            Processing.resize((CTexture*)m_pAnimationFrame, x, y);
        }

		public unsafe int GetWidthByte32()
		{
            CAnimationFrame* tex = (CAnimationFrame*)m_pAnimationFrame;
            // This is width times height shifted right by three, which is the same as dividing by
            // eight. For example, a 10 by 11 frame gives 110 >> 3 = 13.
            int nSize = (int)((uint)tex->m_width * (uint)tex->m_height >> 3);
            // The low two bits give the remainder modulo 4. With 13 this is 1, so the result
            // rounds up to 13 − 1 + 4 = 16. A 10 by 10 frame gives 12, which is already a multiple
            // of 4 and is returned unchanged.
            int nMod = nSize & 3;
            if (nMod != 0)
            {
                return (nSize - nMod + 4);
            }
            else
            {
                return nSize;
            }
		}

        public unsafe int RemoveAlphaLayer()
        {
            return Processing.remove_alpha((CTexture*)m_pAnimationFrame);
        }


	}
}
