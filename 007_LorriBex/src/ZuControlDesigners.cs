/*
 * Form-designer support for four composite controls. Where Initialize is overridden, it calls the
 * base first and then registers each child panel under its property name, so those panels become
 * design surfaces of their own. Every WndProc override catches WM_LBUTTONDOWN, reads the cursor in
 * screen coordinates, converts it to the control's client space and passes that point to the
 * control's selection method before the base designer sees the message.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LorriBex
{
    /// <summary>
    /// Designers, after ZuBlueScreenControlsDesigner: each lets the form designer edit the
    /// control's panels and routes a left click to the control's own selection by position.
    /// </summary>
    public class ZuTabControlDesigner : ControlDesignerBase
    {
        public override void Initialize(IComponent component)
        {
            base.Initialize(component);
            // The panels are registered only after base.Initialize has set up the designer for
            // this component, and each name given matches the property that exposes the panel.
            WinForms.ZuTabCtrl tc = component as WinForms.ZuTabCtrl;
            EnableDesignMode(tc.Panel1, "Panel1");
            EnableDesignMode(tc.Panel2, "Panel2");
            EnableDesignMode(tc.Panel3, "Panel3");
            EnableDesignMode(tc.Panel4, "Panel4");
            EnableDesignMode(tc.Panel5, "Panel5");
        }

        protected override void WndProc(ref Message m)
        {
            // The position comes from GetCursorPos, not from the message, and is converted with
            // PointToClient: a click at screen (500, 300) on a control whose client origin sits at
            // screen (400, 250) selects by client point (100, 50).
            if (m.Msg == WM_LBUTTONDOWN)
            {
                POINTAPI p = new POINTAPI();
                GetCursorPos(ref p);
                ((WinForms.ZuTabCtrl)Control).SelectTabFromMousePoint(Control.PointToClient(new Point(p.x, p.y)));
            }
            // The click always goes on to the base designer afterwards, so its usual handling
            // still runs, after the control has already changed its selection.
            base.WndProc(ref m);
        }
    }

    public class Zu3TabCtrlDesigner : ControlDesignerBase
    {
        public override void Initialize(IComponent component)
        {
            base.Initialize(component);
            // Same pattern with three panels; the click goes to SelectToolFromMousePoint instead
            // of a tab selector.
            Zu3TabCtrl tc = component as Zu3TabCtrl;
            EnableDesignMode(tc.Panel1, "Panel1");
            EnableDesignMode(tc.Panel2, "Panel2");
            EnableDesignMode(tc.Panel3, "Panel3");
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_LBUTTONDOWN)
            {
                POINTAPI p = new POINTAPI();
                GetCursorPos(ref p);
                ((Zu3TabCtrl)Control).SelectToolFromMousePoint(Control.PointToClient(new Point(p.x, p.y)));
            }
            base.WndProc(ref m);
        }
    }

    public class ZuPaintControlsDesigner : ControlDesignerBase
    {
        public override void Initialize(IComponent component)
        {
            base.Initialize(component);
            // Nine panels are registered, each under the name of its property.
            ZuPaintControls pc = component as ZuPaintControls;
            EnableDesignMode(pc.BrushPanel, "BrushPanel");
            EnableDesignMode(pc.FillPanel, "FillPanel");
            EnableDesignMode(pc.ShapePanel, "ShapePanel");
            EnableDesignMode(pc.RubberPanel, "RubberPanel");
            EnableDesignMode(pc.MagicRubberPanel, "MagicRubberPanel");
            EnableDesignMode(pc.EyeDropperPanel, "EyeDropperPanel");
            EnableDesignMode(pc.ZoomPanel, "ZoomPanel");
            EnableDesignMode(pc.SelectPanel, "SelectPanel");
            EnableDesignMode(pc.SpritePanel, "SpritePanel");
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_LBUTTONDOWN)
            {
                POINTAPI p = new POINTAPI();
                GetCursorPos(ref p);
                ((ZuPaintControls)Control).SelectToolFromMousePoint(Control.PointToClient(new Point(p.x, p.y)));
            }
            base.WndProc(ref m);
        }
    }

    /// <summary>
    /// With no panels to register, only the click routing is overridden, passing the client point
    /// to SelectModeFromMousePos.
    /// </summary>
    public class ZuDualColorSelectorDesigner : ControlDesignerBase
    {
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_LBUTTONDOWN)
            {
                POINTAPI p = new POINTAPI();
                GetCursorPos(ref p);
                ((ZuDualColorSelector)Control).SelectModeFromMousePos(Control.PointToClient(new Point(p.x, p.y)));
            }
            base.WndProc(ref m);
        }
    }
}
