/*
 * Provides the design-time behaviour for ZuBlueScreenControls: Initialize makes its six tool
 * panels editable in the designer, and WndProc catches left clicks on the control to select a tool
 * before the normal designer handling runs.
 */
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms.Design;

namespace LorriBex
{
    public class ZuBlueScreenControlsDesigner : ControlDesignerBase
    {
        bool dragging = false;

		public override void Initialize(IComponent component)
		{
			base.Initialize(component);

			// The control that is being designed.
			ZuBlueScreenControls be = component as ZuBlueScreenControls;

			// Enable design mode for the constituent controls.
			EnableDesignMode(be.BrushPanel, "BrushPanel");
			EnableDesignMode(be.RubberPanel, "RubberPanel");
			EnableDesignMode(be.MagicRubberPanel, "MagicRubberPanel");
			EnableDesignMode(be.ChromaKeyPanel, "ChromaKeyPanel");
			EnableDesignMode(be.ZoomPanel, "ZoomPanel");
			EnableDesignMode(be.SelectPanel, "SelectPanel");
		}

        protected override void WndProc(ref Message m)
        {
            LorriBex.ControlDesignerBase.POINTAPI p = new POINTAPI();

            // Reads the cursor position in screen coordinates on every message; the next step
            // converts it to the control's client coordinates.
            LorriBex.ControlDesignerBase.GetCursorPos(ref p);

            // Get mouse position in control coordinates
            Point loc = base.Control.PointToClient(new Point(p.x, p.y));

            switch (m.Msg)
            {
                // Left mouse button has been pressed.
                case WM_LBUTTONDOWN:
                    ZuBlueScreenControls zu = (ZuBlueScreenControls)base.Control;
                    // The control picks the tool from the client-space point of the click.
                    zu.SelectToolFromMousePoint(loc);
                    break;
                case WM_LBUTTONUP:
                    break;
            }

            // Every message, including button-down, still reaches the base designer.
            base.WndProc(ref m);
        }
    }
}
