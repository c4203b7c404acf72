// Stand-in for the outside screen eyedropper component (EyedropperTools.EyeDropper), which is not
// served here and reads any pixel on the screen. This one picks from the program's own windows:
// while started it watches the application's mouse messages, paints the window under the
// pointer into a bitmap and reports the pixels around the pointer and the colour under it;
// a left or right click sets LeftClickedColor or RightClickedColor.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EyedropperTools
{
    public class EyeDropper : IMessageFilter
    {
        public delegate void ScreenCapturedArgs(Bitmap capturedPixels, Color capturedColor);

        public event EventHandler BeginScreenCapture;
        public event EventHandler EndScreenCapture;
        public event ScreenCapturedArgs ScreenCaptured;
        public event EventHandler LeftClickedColorChanged;
        public event EventHandler RightClickedColorChanged;

        public Color LeftClickedColor { get; private set; }
        public Color RightClickedColor { get; private set; }

        private const int WM_MOUSEMOVE = 0x200, WM_LBUTTONDOWN = 0x201, WM_RBUTTONDOWN = 0x204;
        private const int CaptureWidth = 43, CaptureHeight = 10;
        private bool m_active;
        private static readonly Painter s_painter = new Painter();

        /// <summary>Paints another control through Control's protected paint hooks.</summary>
        private class Painter : Control
        {
            internal void Render(Control c, Graphics g)
            {
                PaintEventArgs e = new PaintEventArgs(g, c.ClientRectangle);
                InvokePaintBackground(c, e);
                InvokePaint(c, e);
            }
        }

        public void StartEyeDropper()
        {
            if (m_active)
                return;
            m_active = true;
            Application.AddMessageFilter(this);
            if (BeginScreenCapture != null)
                BeginScreenCapture(this, EventArgs.Empty);
        }

        public void StopEyeDropping()
        {
            if (!m_active)
                return;
            m_active = false;
            Application.RemoveMessageFilter(this);
            if (EndScreenCapture != null)
                EndScreenCapture(this, EventArgs.Empty);
        }

        public bool PreFilterMessage(ref Message m)
        {
            if (!m_active || (m.Msg != WM_MOUSEMOVE && m.Msg != WM_LBUTTONDOWN && m.Msg != WM_RBUTTONDOWN))
                return false;
            Control target = Control.FromHandle(m.HWnd);
            if (target == null || target.ClientSize.Width < 1 || target.ClientSize.Height < 1)
                return false;
            long lp = m.LParam.ToInt64();
            Point p = new Point((short)(lp & 0xFFFF), (short)((lp >> 16) & 0xFFFF));

            // Mouse messages go to the deepest window under the pointer, so that control alone
            // holds the pixel: it is painted into a bitmap and read there.
            using (Bitmap shot = new Bitmap(target.ClientSize.Width, target.ClientSize.Height))
            {
                using (Graphics g = Graphics.FromImage(shot))
                    s_painter.Render(target, g);
                Color colour = shot.GetPixel(Math.Max(0, Math.Min(shot.Width - 1, p.X)), Math.Max(0, Math.Min(shot.Height - 1, p.Y)));

                if (m.Msg == WM_MOUSEMOVE)
                {
                    if (ScreenCaptured != null)
                    {
                        Bitmap pixels = new Bitmap(CaptureWidth, CaptureHeight);
                        using (Graphics g = Graphics.FromImage(pixels))
                        {
                            g.Clear(SystemColors.Control);
                            g.DrawImage(shot, new Rectangle(0, 0, CaptureWidth, CaptureHeight),
                                new Rectangle(p.X - CaptureWidth / 2, p.Y - CaptureHeight / 2, CaptureWidth, CaptureHeight), GraphicsUnit.Pixel);
                        }
                        ScreenCaptured(pixels, colour);
                    }
                    return false;
                }
                if (m.Msg == WM_LBUTTONDOWN)
                {
                    LeftClickedColor = colour;
                    if (LeftClickedColorChanged != null)
                        LeftClickedColorChanged(this, EventArgs.Empty);
                }
                else
                {
                    RightClickedColor = colour;
                    if (RightClickedColorChanged != null)
                        RightClickedColorChanged(this, EventArgs.Empty);
                }
            }
            // A pick is consumed, so the click does not also reach the window under the pointer.
            return true;
        }
    }
}
