using System;
using System.Runtime.InteropServices;

namespace NativeInterop
{
    /// <summary>
    /// The frame library's functions: image operations on CTexture pixel data. Functions that
    /// return int give 0 when done and 1 when the texture holds no pixels.
    /// </summary>
    public static unsafe partial class Processing
    {
        /// <summary>The version of the legacy project format (before version 3) this library reads.</summary>
        public const float VERSION = 2.0f;

        public static void free(nuint pixels)
        {
            Marshal.FreeHGlobal((IntPtr)(void*)pixels);
        }

        public static void move_to_next_frame(CProject* project, bool loop, bool showHiddenFrame)
        {
            project->MoveToNextFrame(loop, showHiddenFrame);
        }

        /// <summary>
        /// Copies a locked 24 or 32 bit bitmap in; its rows are padded to four bytes as GDI+ locks them.
        /// </summary>
        public static void set_buffer(CTexture* t, byte* scan0, int width, int height, int depth)
        {
            int row = width * depth / 8, stride = (row + 3) & ~3;
            byte* d = (byte*)Marshal.AllocHGlobal(row * height);
            for (int y = 0; y < height; y++)
                Buffer.MemoryCopy(scan0 + y * stride, d + y * row, row, row);
            Replace(t, d, width, height, depth);
        }

        public static int flip_vertical(CTexture* t)
        {
            int w = (int)t->m_width, h = (int)t->m_height;
            return Remap(t, w, h, (x, y) => (h - 1 - y) * w + x);
        }

        public static int flip_horizontal(CTexture* t)
        {
            int w = (int)t->m_width, h = (int)t->m_height;
            return Remap(t, w, h, (x, y) => y * w + w - 1 - x);
        }

        /// <summary>
        /// Turns the picture a quarter turn as it is seen, the rows being stored bottom row first.
        /// </summary>
        public static int rotate(CTexture* t, bool clockwise)
        {
            int w = (int)t->m_width, h = (int)t->m_height;
            if (clockwise)
                return Remap(t, h, w, (x, y) => x * w + w - 1 - y);
            return Remap(t, h, w, (x, y) => (h - 1 - x) * w + y);
        }

        /// <summary>Scales the picture to width x height with bilinear sampling.</summary>
        public static void resize(CTexture* t, int width, int height)
        {
            int w = (int)t->m_width, h = (int)t->m_height, bpp = (int)t->m_colourDepth / 8;
            byte* s = (byte*)t->m_pixels;
            if (s == null)
                return;
            byte* d = (byte*)Marshal.AllocHGlobal(width * height * bpp), o = d;
            for (int y = 0; y < height; y++)
            {
                float fy = Math.Max(0, Math.Min(h - 1, (y + 0.5f) * h / height - 0.5f));
                int y0 = (int)fy, y1 = Math.Min(y0 + 1, h - 1);
                fy -= y0;
                for (int x = 0; x < width; x++)
                {
                    float fx = Math.Max(0, Math.Min(w - 1, (x + 0.5f) * w / width - 0.5f));
                    int x0 = (int)fx, x1 = Math.Min(x0 + 1, w - 1);
                    fx -= x0;
                    for (int b = 0; b < bpp; b++)
                    {
                        float top = s[(y0 * w + x0) * bpp + b] * (1 - fx) + s[(y0 * w + x1) * bpp + b] * fx;
                        float bottom = s[(y1 * w + x0) * bpp + b] * (1 - fx) + s[(y1 * w + x1) * bpp + b] * fx;
                        *o++ = (byte)(top * (1 - fy) + bottom * fy + 0.5f);
                    }
                }
            }
            Replace(t, d, width, height, (int)t->m_colourDepth);
        }

        /// <summary>Makes the texture 32 bit with every pixel's alpha set to the given value.</summary>
        public static void add_alpha(CTexture* t, byte alpha)
        {
            SetDepth(t, 32, alpha);
        }

        /// <summary>Scales every pixel's alpha by alpha / 255; a texture without alpha counts as opaque.</summary>
        public static void adjust_alpha_layer(CTexture* t, byte alpha)
        {
            if (t->m_colourDepth != 32)
                add_alpha(t, 255);
            byte* p = (byte*)t->m_pixels;
            for (long i = 3; i < 4L * t->m_width * t->m_height; i += 4)
                p[i] = (byte)(p[i] * alpha / 255);
        }

        /// <summary>Drops the alpha channel, leaving a 24 bit texture.</summary>
        public static int remove_alpha(CTexture* t)
        {
            return SetDepth(t, 24, 0);
        }

        static int SetDepth(CTexture* t, int depth, byte alpha)
        {
            int n = (int)(t->m_width * t->m_height), from = (int)t->m_colourDepth / 8, to = depth / 8;
            byte* s = (byte*)t->m_pixels;
            if (s == null)
                return 1;
            byte* d = (byte*)Marshal.AllocHGlobal(n * to);
            for (int i = 0; i < n; i++)
            {
                for (int b = 0; b < 3; b++)
                    d[i * to + b] = s[i * from + b];
                if (to == 4)
                    d[i * to + 3] = alpha;
            }
            Replace(t, d, (int)t->m_width, (int)t->m_height, depth);
            return 0;
        }

        /// <summary>Builds a width x height picture whose pixel (x, y) is source pixel source(x, y).</summary>
        static int Remap(CTexture* t, int width, int height, Func<int, int, int> source)
        {
            int bpp = (int)t->m_colourDepth / 8;
            byte* s = (byte*)t->m_pixels;
            if (s == null)
                return 1;
            byte* d = (byte*)Marshal.AllocHGlobal(width * height * bpp), o = d;
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    byte* p = s + source(x, y) * bpp;
                    for (int b = 0; b < bpp; b++)
                        *o++ = p[b];
                }
            Replace(t, d, width, height, (int)t->m_colourDepth);
            return 0;
        }

        /// <summary>Puts new pixel data in place of the texture's own, which is freed.</summary>
        static void Replace(CTexture* t, byte* pixels, int width, int height, int depth)
        {
            free(t->m_pixels);
            t->m_pixels = (nuint)pixels;
            t->m_width = (uint)width;
            t->m_height = (uint)height;
            t->m_colourDepth = (uint)depth;
        }
    }
}
