/*
 * A ZuEffectsPanel showing a flat-coloured rounded box that hosts one scrollable content panel,
 * either a plain panel or a flow-layout panel as chosen by ContentPanelType. Init runs from both
 * constructors and whenever the type changes. It clears the child controls, replaces the content
 * panel and insets it inside the box. The designer attribute lets controls be dropped into that
 * content panel at design time.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms.Design;
using IxbeRix;

namespace LorriBex
{
	#region ---ZUSCROLLBOX---
	[Designer(typeof(ZuScrollBoxDesigner))]
	public class ZuScrollBox : ZuEffectsPanel
	{
		private Color _boxColor = Color.White;

		private PanelType panelType = PanelType.Normal;

		private NoFlickerPanel contentPanelNormal;
		private NoFlickerFlowlayoutPanel contentPanelFlow;

		/// <summary>
		/// Static, so every ZuScrollBox shares one effects object, and each instance's
		/// DoSetupImages replaces it.
		/// </summary>
		private static ZuImagePathEffects _staticPathEffects;

		public ZuScrollBox(IContainer container)
		{
			// The component is registered with the container before Init builds its children.
			container.Add(this);
			Init();
		}

		public ZuScrollBox()
		{
			Init();
		}

		[Category("Appearance")]
		[Description("Content Panel Type")]
		public PanelType ContentPanelType
		{
			get
			{
				return panelType;
			}
			set
			{
				panelType = value;
				Init();
			}
		}

		/// <summary>
		/// Reads and writes whichever field matches the current ContentPanelType. The setter casts,
		/// so assigning a panel of the other kind throws InvalidCastException.
		/// </summary>
		private Panel contentPanel
		{
			get
			{
				if (ContentPanelType == PanelType.Normal)
					return contentPanelNormal;
				else
					return contentPanelFlow;
			}
			set
			{
				if (ContentPanelType == PanelType.Normal)
					contentPanelNormal = (NoFlickerPanel)value;
				else
					contentPanelFlow = (NoFlickerFlowlayoutPanel)value;

			}
		}

		public Color BoxColor
		{
			get { return _boxColor; }
			// Both gradient ends get the same colour, which gives a flat fill.
			set { _boxColor = value; this.GradientColor1 = value; this.GradientColor2 = value; }
		}

		/// <summary>
		/// Tells the designer to serialize the panel's contents rather than assign a new panel.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Panel ContentPanel
		{
			get { return contentPanel; }
			set { contentPanel = value; }
		}

		#region Methods

		protected override ZuImagePathEffects pathEffects
		{
			get { return _staticPathEffects; }
			set { _staticPathEffects = value; }
		}

		/// <summary>
		/// Initialize fields...
		/// </summary>
		void Init()
		{
			// Removes the current content panel and any other child before a new one is added.
			this.Controls.Clear();

			// create new panel 
			if (contentPanel != null)
			{
				contentPanel.Dispose();
				contentPanel = null;
			}

			if (ContentPanelType == PanelType.Normal)
				contentPanel = new NoFlickerPanel();
			else
				contentPanel = new NoFlickerFlowlayoutPanel();

			// add contentPanel to this panel
			this.Controls.Add(contentPanel);

			// These setters run before the panel is sized. The box colour is applied here and
			// again whenever BoxColor is set later.
			this.CornerRadius = 2;
			this.GradientColor1 = _boxColor;
			this.GradientColor2 = _boxColor;
			this.InnerGlow = false;

			// Insets the panel 10 px from the left and 7 px from the top, leaving 8 px on the
			// right and bottom: a 200 by 100 box gives a 182 by 85 panel at (10, 7). The anchors
			// keep those margins as the box resizes.
			contentPanel.Left = 10;
			contentPanel.Top = 7;
			contentPanel.Width = this.Width - 18;
			contentPanel.Height = this.Height - 15;
			contentPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			contentPanel.AutoScroll = true;
			contentPanel.Paint += new PaintEventHandler(contentPanel_Paint);
		}

		private void contentPanel_Paint(object sender, PaintEventArgs e)
		{
			using (SolidBrush sb = new SolidBrush(Color.FromArgb(239, 239, 239)))
			{
				// On each paint, fills the rightmost 17-pixel strip of the content panel in light
				// grey.
				e.Graphics.FillRectangle(sb, contentPanel.Width - 17, 0, 17, contentPanel.Height);
			}
		}
		#endregion


		public enum PanelType
		{
			Normal,
			FlowLayout
		}
	}
	#endregion
}
