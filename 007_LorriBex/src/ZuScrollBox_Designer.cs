/*
 * Design-time support for ZuScrollBox: a base designer that declares Win32 message constants and
 * cursor-position interop, and a designer that exposes the box's content panel for editing in the
 * form designer.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Runtime.InteropServices;
using System.ComponentModel.Design;

namespace LorriBex
{
	public class ControlDesignerBase : ControlDesigner
	{
		protected const Int32 WM_LBUTTONUP = 0x202;
		protected const Int32 WM_PAINT = 0xF;

		protected const Int32 WM_LBUTTONDOWN = 0x201;

		protected const Int32 WM_MOUSEMOVE = 0x200;

		protected const Int32 WM_MOVING = 0x216;

		[DllImport("user32.dll")]
		protected static extern int GetWindowDC(int hwnd);

		[DllImport("user32.dll")]
		protected static extern int GetCursorPos(ref POINTAPI lpPoint);
		protected struct POINTAPI
		{
			internal int x;
			internal int y;
		}
	}




	public class ZuScrollBoxDesigner : ControlDesignerBase
	{

		public override void Initialize(System.ComponentModel.IComponent component)
		{
			// Attach the designer to the specified component.
			base.Initialize(component);
			ZuScrollBox sb = component as ZuScrollBox;
			// Expects a ZuScrollBox. EnableDesignMode lets the form designer select ContentPanel
			// under the given name and drop controls into it.
			base.EnableDesignMode(sb.ContentPanel, "ContentPanel");
		}

		protected override void WndProc(ref Message m)
		{
			ControlDesignerBase.POINTAPI p;
			p = new ControlDesignerBase.POINTAPI();
			// Reads the cursor position in screen coordinates and converts it to this control's
			// client coordinates.
			ControlDesignerBase.GetCursorPos(ref p);
			Point P1 = Control.PointToClient(new Point(p.x, p.y));

			// Neither case acts, so every message, these two included, reaches the base designer
			// unchanged.
			switch (m.Msg)
			{
				case ControlDesignerBase.WM_LBUTTONDOWN:
					break;
				case ControlDesignerBase.WM_LBUTTONUP:
					break;
			}
			base.WndProc(ref m);
		}
	}
}
