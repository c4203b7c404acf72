/*
 * Designer for ZuCaptureHomeCtrls. It passes the control's three panels to EnableDesignMode with
 * their names, and on each left mouse press it asks the control to select the tool under the
 * cursor before the default designer handling runs.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;

namespace LorriBex
{
    public class ZuCaptureHomeControlsDesigner : ControlDesignerBase
    {
        bool dragging = false;

        public override void Initialize(IComponent component)
        {
            base.Initialize(component);
            // Initialize expects a ZuCaptureHomeCtrls. With any other component the as-cast gives
            // null and the next line throws.
            ZuCaptureHomeCtrls cp = component as ZuCaptureHomeCtrls;
            EnableDesignMode(cp.CapturePanel, "CapturePanel");
            EnableDesignMode(cp.TimeLapsePanel, "TimeLapsePanel");
            EnableDesignMode(cp.ExportFilmPanel, "ExportFilmPanel");
        }

        protected override void WndProc(ref Message m)
        {
            // The cursor is read on every message, not just mouse ones, and converted from screen
            // to client coordinates.
            POINTAPI a = new POINTAPI();
            GetCursorPos(ref a);
            Point p = Control.PointToClient(new Point(a.x, a.y));
            switch (m.Msg)
            {
                // 0x201 is WM_LBUTTONDOWN. 0x202, the button-up message, is matched but does
                // nothing.
                case 0x201:
                    ZuCaptureHomeCtrls hc = (ZuCaptureHomeCtrls)Control;
                    hc.SelectToolFromMousePoint(p);
                    break;
                case 0x202:
                    break;
            }
            base.WndProc(ref m);
        }
    }
}
