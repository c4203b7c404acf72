using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Imaging ;
using System.Resources ;

namespace LorriBex
{
	/// <summary>
	/// Uses the standard Panel icon in the designer toolbox.
	/// </summary>
	[ToolboxBitmap ( typeof ( Panel ) )]
	public class ZuGreyBox : NoFlickerPanel
	{
		private System.ComponentModel.IContainer components ;
		
		protected override void Dispose (bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose (disposing);
		}


		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion
		
		public ZuGreyBox ()
		{
			InitializeComponent() ;
			this.Width = 50 ;
			this.Height = 30 ;
		}
		
		protected override void OnPaint (PaintEventArgs e)
		{
			// Tiles are drawn first and base.OnPaint after, so any Paint handlers draw on top of
			// the grey box.
			DrawImages (e.Graphics, "textbox" ) ;
			base.OnPaint (e);
		}
		
		/// <summary>
		/// Draws a nine-slice frame from resource images named prefix plus _tl, _tr, _bl, _br, _t,
		/// _b, _l and _r. The corners stay at their own size and the edges stretch between them. A
		/// missing resource makes the cast null and the first use throws.
		/// </summary>
		private void DrawImages(Graphics g, string prefix)
		{
			ResourceManager resources = TextBoxImages.ResourceManager ;

			Image transparentTR = (Image) resources.GetObject(prefix + "_tr");
			Image transparentTL = (Image) resources.GetObject(prefix + "_tl");
			Image transparentBL = (Image) resources.GetObject(prefix + "_bl");
			Image transparentBR = (Image) resources.GetObject(prefix + "_br");
			Image transparentT = (Image) resources.GetObject(prefix + "_t");
			Image transparentB = (Image) resources.GetObject(prefix + "_b");
			Image transparentR = (Image) resources.GetObject(prefix + "_r");
			Image transparentL = (Image) resources.GetObject(prefix + "_l");
			
			g.DrawImage (transparentTL, 0, 0);
			// Right-hand corners are aligned to the control's edge using each tile's own width and
			// height, so corner tiles may differ in size.
			g.DrawImage (transparentTR, this.Width-transparentTR.Width, 0);
			g.DrawImage (transparentBR, this.Width - transparentBR.Width, this.Height - transparentBR.Height);
			g.DrawImage (transparentBL, 0, this.Height-transparentBL.Height);
			
			// 1 pixel shifted down to not overlap with the corner
			g.DrawImage(transparentL,
				new Rectangle(0, transparentTL.Height, transparentL.Width, this.Height-(transparentTL.Height + transparentBL.Height)),
				new Rectangle(0, 0, transparentL.Width, transparentL.Height-2), GraphicsUnit.Pixel );
			// 1 pixel shifted down to not overlap with the corner
			g.DrawImage(transparentR,
				new Rectangle(this.Width - transparentR.Width, transparentTR.Height, transparentR.Width, this.Height-(transparentTR.Height + transparentBR.Height)),
				new Rectangle(0, 1, transparentR.Width, transparentR.Height-2), GraphicsUnit.Pixel );
			// 1 pixel shifted right to not overlap with the corner
			g.DrawImage(transparentT,
				new Rectangle(transparentTL.Width, 0, this.Width-(transparentTR.Width + transparentTL.Width), transparentT.Height),
				new Rectangle(0, 0, transparentT.Width- 1, transparentT.Height), GraphicsUnit.Pixel );
			// 1 pixel shifted right to not overlap with the corner
			g.DrawImage(transparentB,
				new Rectangle(transparentBL.Width, this.Height - transparentB.Height, this.Width-(transparentBR.Width + transparentBL.Width), transparentB.Height),
				new Rectangle(0, 0, transparentB.Width- 1, transparentB.Height), GraphicsUnit.Pixel );

			// Fill with dark grey
			// 1 pixel added to not overlap with the others
			using ( Brush b = new SolidBrush ( Color.FromArgb ( 84, 84, 84 ) ) )
			{
				// The centre is inset by the edge thicknesses, not the corner sizes. On a control
				// smaller than the tiles the width or height is negative and nothing is filled.
				g.FillRectangle ( b, new Rectangle ( transparentL.Width, transparentT.Height, this.Width - (transparentL.Width + transparentR.Width), this.Height - (transparentT.Height + transparentB.Height) ) ) ;
			}
		}

	}
}
