using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using IxbeRix;

namespace LorriBex
{
	[Designer(typeof(ZuPaintControlsDesigner))]
	public class ZuPaintControls : UserControl
	{
		
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ZuPaintControls));
			this.zuBeveledPanel1 = new ZuBeveledPanel();
			this.plControlsHolder = new NoFlickerPanel();
			this.zuDualColorSelector1 = new ZuDualColorSelector(this.components);
			this.bgpPainting = new ZuRoundButtonGroup();
			this.btnDrawingShape = new ZuToolBtnGreen(this.components);
			this.btnImportSprite = new ZuToolBtnGreen(this.components);
			this.btnDrawingEyeDropper = new ZuToolBtnGreen(this.components);
			this.btnDrawingSelect = new ZuToolBtnGreen(this.components);
			this.btnDrawingZoom = new ZuToolBtnGreen(this.components);
			this.btnDrawingRubber = new ZuToolBtnGreen(this.components);
			this.btnDrawingFill = new ZuToolBtnGreen(this.components);
			this.btnDrawingBrush = new ZuToolBtnGreen(this.components);
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.zuBeveledPanel1.SuspendLayout();
			this.bgpPainting.SuspendLayout();
			this.SuspendLayout();
			// 
			// zuBeveledPanel1
			// 
			this.zuBeveledPanel1.BackColor = System.Drawing.Color.Transparent;
			this.zuBeveledPanel1.Controls.Add(this.plControlsHolder);
			this.zuBeveledPanel1.Controls.Add(this.zuDualColorSelector1);
			this.zuBeveledPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.zuBeveledPanel1.Location = new System.Drawing.Point(0, 125);
			this.zuBeveledPanel1.Name = "zuBeveledPanel1";
			this.zuBeveledPanel1.Padding = new System.Windows.Forms.Padding(5);
			this.zuBeveledPanel1.Size = new System.Drawing.Size(274, 164);
			this.zuBeveledPanel1.TabIndex = 20;
			// 
			// plControlsHolder
			// 
			this.plControlsHolder.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.plControlsHolder.Dock = System.Windows.Forms.DockStyle.Fill;
			this.plControlsHolder.Location = new System.Drawing.Point(5, 86);
			this.plControlsHolder.Margin = new System.Windows.Forms.Padding(0);
			this.plControlsHolder.Name = "plControlsHolder";
			this.plControlsHolder.Size = new System.Drawing.Size(264, 73);
			this.plControlsHolder.TabIndex = 20;
			// 
			// zuDualColorSelector1
			// 
			this.zuDualColorSelector1.BackColor = System.Drawing.Color.Transparent;
			this.zuDualColorSelector1.CurrentMode = ZuDualColorSelector.CurrentColorMode.LineColour;
			this.zuDualColorSelector1.Dock = System.Windows.Forms.DockStyle.Top;
			this.zuDualColorSelector1.FillColour = System.Drawing.Color.Red;
			this.zuDualColorSelector1.FillIcon = ((System.Drawing.Image)(resources.GetObject("zuDualColorSelector1.FillIcon")));
			this.zuDualColorSelector1.LineColour = System.Drawing.Color.Blue;
			this.zuDualColorSelector1.LineIcon = ((System.Drawing.Image)(resources.GetObject("zuDualColorSelector1.LineIcon")));
			this.zuDualColorSelector1.Location = new System.Drawing.Point(5, 5);
			this.zuDualColorSelector1.Name = "zuDualColorSelector1";
			this.zuDualColorSelector1.ShowFill = true;
			this.zuDualColorSelector1.ShowLine = true;
			this.zuDualColorSelector1.Size = new System.Drawing.Size(264, 81);
			this.zuDualColorSelector1.TabIndex = 19;
			this.zuDualColorSelector1.Visible = false;
			// 
			// bgpPainting
			// 
			this.bgpPainting.Controls.Add(this.btnDrawingShape);
			this.bgpPainting.Controls.Add(this.btnImportSprite);
			this.bgpPainting.Controls.Add(this.btnDrawingEyeDropper);
			this.bgpPainting.Controls.Add(this.btnDrawingSelect);
			this.bgpPainting.Controls.Add(this.btnDrawingZoom);
			this.bgpPainting.Controls.Add(this.btnDrawingRubber);
			this.bgpPainting.Controls.Add(this.btnDrawingFill);
			this.bgpPainting.Controls.Add(this.btnDrawingBrush);
			this.bgpPainting.Location = new System.Drawing.Point(2, 0);
			this.bgpPainting.Name = "bgpPainting";
			this.bgpPainting.Size = new System.Drawing.Size(273, 109);
			this.bgpPainting.TabIndex = 15;
			// 
			// btnDrawingShape
			// 
			this.btnDrawingShape.ButtonColour = ZuRoundButton.ButtonColor.Blue;
			this.btnDrawingShape.ButtonSelectedColour = ZuRoundButton.ButtonColor.Yellow;
			this.btnDrawingShape.ButtonShape = ZuRoundButton.ButtonShapes.RoundedRectangle;
			this.btnDrawingShape.ButtonText = "";
			this.btnDrawingShape.ButtonTextLocation = new System.Drawing.Point(15, 15);
			this.btnDrawingShape.CornerRadius = 20;
			this.btnDrawingShape.DropShadowDistance = 3;
			this.btnDrawingShape.HoverBox = null;
			this.btnDrawingShape.HoverBoxLocation = ZuRoundButton.enHoverBoxLocation.BelowRight;
			this.btnDrawingShape.IconImage = ((System.Drawing.Image)(resources.GetObject("btnDrawingShape.IconImage")));
			this.btnDrawingShape.IconOffset = new System.Drawing.Point(0, -2);
			this.btnDrawingShape.InnerBevelBlurrAmount = 2F;
			this.btnDrawingShape.InnerBevelDepth = 2;
			this.btnDrawingShape.InnerBevelWidth = 7;
			this.btnDrawingShape.InnerGlowBlurrAmount = 3.2F;
			this.btnDrawingShape.InnerGlowBlurrSize = 11;
			this.btnDrawingShape.InnerGlowWidth = 5;
			this.btnDrawingShape.LeftTrim = 2;
			this.btnDrawingShape.Location = new System.Drawing.Point(201, 0);
			this.btnDrawingShape.MultiMode = true;
			this.btnDrawingShape.MultiModeArrowPos = new System.Drawing.Point(40, 37);
			this.btnDrawingShape.Name = "btnDrawingShape";
			this.btnDrawingShape.OuterBevelDirection = IxbeRix.ZuImagePathEffects.BevelDirection.Down;
			this.btnDrawingShape.RefreshButton = false;
			this.btnDrawingShape.RightTrim = 2;
			this.btnDrawingShape.RollOverImage = null;
			this.btnDrawingShape.Rotate = 0;
			this.btnDrawingShape.Selected = false;
			this.btnDrawingShape.SelectedIconImage = null;
			this.btnDrawingShape.SelectedIconOffset = new System.Drawing.Point(0, 0);
			this.btnDrawingShape.SelectedOverlayIconImage = null;
			this.btnDrawingShape.SelectedOverlayIconOffset = new System.Drawing.Point(0, 0);
			this.btnDrawingShape.SelfControlSelected = false;
			this.btnDrawingShape.ShowImagesAtDesignTime = false;
			this.btnDrawingShape.Size = new System.Drawing.Size(63, 57);
			this.btnDrawingShape.StrokeColor = System.Drawing.Color.Black;
			this.btnDrawingShape.StrokeWidth = 3;
			this.btnDrawingShape.TabIndex = 4;
			this.toolTip1.SetToolTip(this.btnDrawingShape, "Draw Shape");
			this.btnDrawingShape.Value = null;
			// 
			// btnImportSprite
			// 
			this.btnImportSprite.ButtonColour = ZuRoundButton.ButtonColor.Blue;
			this.btnImportSprite.ButtonSelectedColour = ZuRoundButton.ButtonColor.Yellow;
			this.btnImportSprite.ButtonShape = ZuRoundButton.ButtonShapes.RoundedRectangle;
			this.btnImportSprite.ButtonText = "";
			this.btnImportSprite.ButtonTextLocation = new System.Drawing.Point(15, 15);
			this.btnImportSprite.CornerRadius = 20;
			this.btnImportSprite.DropShadowDistance = 3;
			this.btnImportSprite.HoverBox = null;
			this.btnImportSprite.HoverBoxLocation = ZuRoundButton.enHoverBoxLocation.BelowRight;
			this.btnImportSprite.IconImage = ((System.Drawing.Image)(resources.GetObject("btnImportSprite.IconImage")));
			this.btnImportSprite.IconOffset = new System.Drawing.Point(0, -3);
			this.btnImportSprite.InnerBevelBlurrAmount = 2F;
			this.btnImportSprite.InnerBevelDepth = 2;
			this.btnImportSprite.InnerBevelWidth = 7;
			this.btnImportSprite.InnerGlowBlurrAmount = 3.2F;
			this.btnImportSprite.InnerGlowBlurrSize = 11;
			this.btnImportSprite.InnerGlowWidth = 5;
			this.btnImportSprite.LeftTrim = 2;
			this.btnImportSprite.Location = new System.Drawing.Point(201, 54);
			this.btnImportSprite.MultiModeArrowPos = new System.Drawing.Point(34, 37);
			this.btnImportSprite.Name = "btnImportSprite";
			this.btnImportSprite.OuterBevelDirection = IxbeRix.ZuImagePathEffects.BevelDirection.Down;
			this.btnImportSprite.RefreshButton = false;
			this.btnImportSprite.RightTrim = 2;
			this.btnImportSprite.RollOverImage = null;
			this.btnImportSprite.Rotate = 0;
			this.btnImportSprite.Selected = false;
			this.btnImportSprite.SelectedIconImage = null;
			this.btnImportSprite.SelectedIconOffset = new System.Drawing.Point(0, 0);
			this.btnImportSprite.SelectedOverlayIconImage = null;
			this.btnImportSprite.SelectedOverlayIconOffset = new System.Drawing.Point(0, 0);
			this.btnImportSprite.SelfControlSelected = false;
			this.btnImportSprite.ShowImagesAtDesignTime = false;
			this.btnImportSprite.Size = new System.Drawing.Size(63, 57);
			this.btnImportSprite.StrokeColor = System.Drawing.Color.Black;
			this.btnImportSprite.StrokeWidth = 3;
			this.btnImportSprite.TabIndex = 8;
			this.toolTip1.SetToolTip(this.btnImportSprite, "Import Sprites (small images)");
			this.btnImportSprite.Value = null;
			// 
			// btnDrawingEyeDropper
			// 
			this.btnDrawingEyeDropper.ButtonColour = ZuRoundButton.ButtonColor.Blue;
			this.btnDrawingEyeDropper.ButtonSelectedColour = ZuRoundButton.ButtonColor.Yellow;
			this.btnDrawingEyeDropper.ButtonShape = ZuRoundButton.ButtonShapes.RoundedRectangle;
			this.btnDrawingEyeDropper.ButtonText = "";
			this.btnDrawingEyeDropper.ButtonTextLocation = new System.Drawing.Point(15, 15);
			this.btnDrawingEyeDropper.CornerRadius = 20;
			this.btnDrawingEyeDropper.DropShadowDistance = 3;
			this.btnDrawingEyeDropper.HoverBox = null;
			this.btnDrawingEyeDropper.HoverBoxLocation = ZuRoundButton.enHoverBoxLocation.BelowRight;
			this.btnDrawingEyeDropper.IconImage = ((System.Drawing.Image)(resources.GetObject("btnDrawingEyeDropper.IconImage")));
			this.btnDrawingEyeDropper.IconOffset = new System.Drawing.Point(0, 0);
			this.btnDrawingEyeDropper.InnerBevelBlurrAmount = 2F;
			this.btnDrawingEyeDropper.InnerBevelDepth = 2;
			this.btnDrawingEyeDropper.InnerBevelWidth = 7;
			this.btnDrawingEyeDropper.InnerGlowBlurrAmount = 3.2F;
			this.btnDrawingEyeDropper.InnerGlowBlurrSize = 11;
			this.btnDrawingEyeDropper.InnerGlowWidth = 5;
			this.btnDrawingEyeDropper.LeftTrim = 2;
			this.btnDrawingEyeDropper.Location = new System.Drawing.Point(136, 54);
			this.btnDrawingEyeDropper.MultiModeArrowPos = new System.Drawing.Point(45, 40);
			this.btnDrawingEyeDropper.Name = "btnDrawingEyeDropper";
			this.btnDrawingEyeDropper.OuterBevelDirection = IxbeRix.ZuImagePathEffects.BevelDirection.Down;
			this.btnDrawingEyeDropper.RefreshButton = false;
			this.btnDrawingEyeDropper.RightTrim = 2;
			this.btnDrawingEyeDropper.RollOverImage = null;
			this.btnDrawingEyeDropper.Rotate = 0;
			this.btnDrawingEyeDropper.Selected = false;
			this.btnDrawingEyeDropper.SelectedIconImage = null;
			this.btnDrawingEyeDropper.SelectedIconOffset = new System.Drawing.Point(0, 0);
			this.btnDrawingEyeDropper.SelectedOverlayIconImage = null;
			this.btnDrawingEyeDropper.SelectedOverlayIconOffset = new System.Drawing.Point(0, 0);
			this.btnDrawingEyeDropper.SelfControlSelected = false;
			this.btnDrawingEyeDropper.ShowImagesAtDesignTime = false;
			this.btnDrawingEyeDropper.Size = new System.Drawing.Size(63, 57);
			this.btnDrawingEyeDropper.StrokeColor = System.Drawing.Color.Black;
			this.btnDrawingEyeDropper.StrokeWidth = 3;
			this.btnDrawingEyeDropper.TabIndex = 5;
			this.toolTip1.SetToolTip(this.btnDrawingEyeDropper, "Eyedropper (Select Colour)");
			this.btnDrawingEyeDropper.Value = null;
			// 
			// btnDrawingSelect
			// 
			this.btnDrawingSelect.ButtonColour = ZuRoundButton.ButtonColor.Blue;
			this.btnDrawingSelect.ButtonSelectedColour = ZuRoundButton.ButtonColor.Yellow;
			this.btnDrawingSelect.ButtonShape = ZuRoundButton.ButtonShapes.RoundedRectangle;
			this.btnDrawingSelect.ButtonText = "";
			this.btnDrawingSelect.ButtonTextLocation = new System.Drawing.Point(15, 15);
			this.btnDrawingSelect.CornerRadius = 20;
			this.btnDrawingSelect.DropShadowDistance = 3;
			this.btnDrawingSelect.HoverBox = null;
			this.btnDrawingSelect.HoverBoxLocation = ZuRoundButton.enHoverBoxLocation.BelowRight;
			this.btnDrawingSelect.IconImage = ((System.Drawing.Image)(resources.GetObject("btnDrawingSelect.IconImage")));
			this.btnDrawingSelect.IconOffset = new System.Drawing.Point(0, -3);
			this.btnDrawingSelect.InnerBevelBlurrAmount = 2F;
			this.btnDrawingSelect.InnerBevelDepth = 2;
			this.btnDrawingSelect.InnerBevelWidth = 7;
			this.btnDrawingSelect.InnerGlowBlurrAmount = 3.2F;
			this.btnDrawingSelect.InnerGlowBlurrSize = 11;
			this.btnDrawingSelect.InnerGlowWidth = 5;
			this.btnDrawingSelect.LeftTrim = 2;
			this.btnDrawingSelect.Location = new System.Drawing.Point(71, 54);
			this.btnDrawingSelect.MultiMode = true;
			this.btnDrawingSelect.MultiModeArrowPos = new System.Drawing.Point(40, 37);
			this.btnDrawingSelect.Name = "btnDrawingSelect";
			this.btnDrawingSelect.OuterBevelDirection = IxbeRix.ZuImagePathEffects.BevelDirection.Down;
			this.btnDrawingSelect.RefreshButton = false;
			this.btnDrawingSelect.RightTrim = 2;
			this.btnDrawingSelect.RollOverImage = null;
			this.btnDrawingSelect.Rotate = 0;
			this.btnDrawingSelect.Selected = false;
			this.btnDrawingSelect.SelectedIconImage = null;
			this.btnDrawingSelect.SelectedIconOffset = new System.Drawing.Point(0, 0);
			this.btnDrawingSelect.SelectedOverlayIconImage = null;
			this.btnDrawingSelect.SelectedOverlayIconOffset = new System.Drawing.Point(0, 0);
			this.btnDrawingSelect.SelfControlSelected = false;
			this.btnDrawingSelect.ShowImagesAtDesignTime = false;
			this.btnDrawingSelect.Size = new System.Drawing.Size(63, 57);
			this.btnDrawingSelect.StrokeColor = System.Drawing.Color.Black;
			this.btnDrawingSelect.StrokeWidth = 3;
			this.btnDrawingSelect.TabIndex = 7;
			this.toolTip1.SetToolTip(this.btnDrawingSelect, "Selection Tools");
			this.btnDrawingSelect.Value = null;
			// 
			// btnDrawingZoom
			// 
			this.btnDrawingZoom.ButtonColour = ZuRoundButton.ButtonColor.Blue;
			this.btnDrawingZoom.ButtonSelectedColour = ZuRoundButton.ButtonColor.Yellow;
			this.btnDrawingZoom.ButtonShape = ZuRoundButton.ButtonShapes.RoundedRectangle;
			this.btnDrawingZoom.ButtonText = "";
			this.btnDrawingZoom.ButtonTextLocation = new System.Drawing.Point(15, 15);
			this.btnDrawingZoom.CornerRadius = 20;
			this.btnDrawingZoom.DropShadowDistance = 3;
			this.btnDrawingZoom.HoverBox = null;
			this.btnDrawingZoom.HoverBoxLocation = ZuRoundButton.enHoverBoxLocation.BelowRight;
			this.btnDrawingZoom.IconImage = ((System.Drawing.Image)(resources.GetObject("btnDrawingZoom.IconImage")));
			this.btnDrawingZoom.IconOffset = new System.Drawing.Point(0, 0);
			this.btnDrawingZoom.InnerBevelBlurrAmount = 2F;
			this.btnDrawingZoom.InnerBevelDepth = 2;
			this.btnDrawingZoom.InnerBevelWidth = 7;
			this.btnDrawingZoom.InnerGlowBlurrAmount = 3.2F;
			this.btnDrawingZoom.InnerGlowBlurrSize = 11;
			this.btnDrawingZoom.InnerGlowWidth = 5;
			this.btnDrawingZoom.LeftTrim = 2;
			this.btnDrawingZoom.Location = new System.Drawing.Point(7, 54);
			this.btnDrawingZoom.MultiModeArrowPos = new System.Drawing.Point(45, 40);
			this.btnDrawingZoom.Name = "btnDrawingZoom";
			this.btnDrawingZoom.OuterBevelDirection = IxbeRix.ZuImagePathEffects.BevelDirection.Down;
			this.btnDrawingZoom.RefreshButton = false;
			this.btnDrawingZoom.RightTrim = 2;
			this.btnDrawingZoom.RollOverImage = null;
			this.btnDrawingZoom.Rotate = 0;
			this.btnDrawingZoom.Selected = false;
			this.btnDrawingZoom.SelectedIconImage = null;
			this.btnDrawingZoom.SelectedIconOffset = new System.Drawing.Point(0, 0);
			this.btnDrawingZoom.SelectedOverlayIconImage = null;
			this.btnDrawingZoom.SelectedOverlayIconOffset = new System.Drawing.Point(0, 0);
			this.btnDrawingZoom.SelfControlSelected = false;
			this.btnDrawingZoom.ShowImagesAtDesignTime = false;
			this.btnDrawingZoom.Size = new System.Drawing.Size(63, 57);
			this.btnDrawingZoom.StrokeColor = System.Drawing.Color.Black;
			this.btnDrawingZoom.StrokeWidth = 3;
			this.btnDrawingZoom.TabIndex = 6;
			this.toolTip1.SetToolTip(this.btnDrawingZoom, "Zoom");
			this.btnDrawingZoom.Value = null;
			// 
			// btnDrawingRubber
			// 
			this.btnDrawingRubber.ButtonColour = ZuRoundButton.ButtonColor.Blue;
			this.btnDrawingRubber.ButtonSelectedColour = ZuRoundButton.ButtonColor.Yellow;
			this.btnDrawingRubber.ButtonShape = ZuRoundButton.ButtonShapes.RoundedRectangle;
			this.btnDrawingRubber.ButtonText = "";
			this.btnDrawingRubber.ButtonTextLocation = new System.Drawing.Point(15, 15);
			this.btnDrawingRubber.CornerRadius = 20;
			this.btnDrawingRubber.DropShadowDistance = 3;
			this.btnDrawingRubber.HoverBox = null;
			this.btnDrawingRubber.HoverBoxLocation = ZuRoundButton.enHoverBoxLocation.BelowRight;
			this.btnDrawingRubber.IconImage = ((System.Drawing.Image)(resources.GetObject("btnDrawingRubber.IconImage")));
			this.btnDrawingRubber.IconOffset = new System.Drawing.Point(0, 0);
			this.btnDrawingRubber.InnerBevelBlurrAmount = 2F;
			this.btnDrawingRubber.InnerBevelDepth = 2;
			this.btnDrawingRubber.InnerBevelWidth = 7;
			this.btnDrawingRubber.InnerGlowBlurrAmount = 3.2F;
			this.btnDrawingRubber.InnerGlowBlurrSize = 11;
			this.btnDrawingRubber.InnerGlowWidth = 5;
			this.btnDrawingRubber.LeftTrim = 2;
			this.btnDrawingRubber.Location = new System.Drawing.Point(136, 0);
			this.btnDrawingRubber.MultiModeArrowPos = new System.Drawing.Point(45, 40);
			this.btnDrawingRubber.Name = "btnDrawingRubber";
			this.btnDrawingRubber.OuterBevelDirection = IxbeRix.ZuImagePathEffects.BevelDirection.Down;
			this.btnDrawingRubber.RefreshButton = false;
			this.btnDrawingRubber.RightTrim = 2;
			this.btnDrawingRubber.RollOverImage = null;
			this.btnDrawingRubber.Rotate = 0;
			this.btnDrawingRubber.Selected = false;
			this.btnDrawingRubber.SelectedIconImage = null;
			this.btnDrawingRubber.SelectedIconOffset = new System.Drawing.Point(0, 0);
			this.btnDrawingRubber.SelectedOverlayIconImage = null;
			this.btnDrawingRubber.SelectedOverlayIconOffset = new System.Drawing.Point(0, 0);
			this.btnDrawingRubber.SelfControlSelected = false;
			this.btnDrawingRubber.ShowImagesAtDesignTime = false;
			this.btnDrawingRubber.Size = new System.Drawing.Size(63, 57);
			this.btnDrawingRubber.StrokeColor = System.Drawing.Color.Black;
			this.btnDrawingRubber.StrokeWidth = 3;
			this.btnDrawingRubber.TabIndex = 2;
			this.toolTip1.SetToolTip(this.btnDrawingRubber, "Rubber");
			this.btnDrawingRubber.Value = null;
			// 
			// btnDrawingFill
			// 
			this.btnDrawingFill.ButtonColour = ZuRoundButton.ButtonColor.Blue;
			this.btnDrawingFill.ButtonSelectedColour = ZuRoundButton.ButtonColor.Yellow;
			this.btnDrawingFill.ButtonShape = ZuRoundButton.ButtonShapes.RoundedRectangle;
			this.btnDrawingFill.ButtonText = "";
			this.btnDrawingFill.ButtonTextLocation = new System.Drawing.Point(15, 15);
			this.btnDrawingFill.CornerRadius = 20;
			this.btnDrawingFill.DropShadowDistance = 3;
			this.btnDrawingFill.HoverBox = null;
			this.btnDrawingFill.HoverBoxLocation = ZuRoundButton.enHoverBoxLocation.BelowRight;
			this.btnDrawingFill.IconImage = ((System.Drawing.Image)(resources.GetObject("btnDrawingFill.IconImage")));
			this.btnDrawingFill.IconOffset = new System.Drawing.Point(-3, 0);
			this.btnDrawingFill.InnerBevelBlurrAmount = 2F;
			this.btnDrawingFill.InnerBevelDepth = 2;
			this.btnDrawingFill.InnerBevelWidth = 7;
			this.btnDrawingFill.InnerGlowBlurrAmount = 3.2F;
			this.btnDrawingFill.InnerGlowBlurrSize = 11;
			this.btnDrawingFill.InnerGlowWidth = 5;
			this.btnDrawingFill.LeftTrim = 2;
			this.btnDrawingFill.Location = new System.Drawing.Point(71, 0);
			this.btnDrawingFill.MultiModeArrowPos = new System.Drawing.Point(34, 37);
			this.btnDrawingFill.Name = "btnDrawingFill";
			this.btnDrawingFill.OuterBevelDirection = IxbeRix.ZuImagePathEffects.BevelDirection.Down;
			this.btnDrawingFill.RefreshButton = false;
			this.btnDrawingFill.RightTrim = 2;
			this.btnDrawingFill.RollOverImage = null;
			this.btnDrawingFill.Rotate = 0;
			this.btnDrawingFill.Selected = false;
			this.btnDrawingFill.SelectedIconImage = null;
			this.btnDrawingFill.SelectedIconOffset = new System.Drawing.Point(0, 0);
			this.btnDrawingFill.SelectedOverlayIconImage = null;
			this.btnDrawingFill.SelectedOverlayIconOffset = new System.Drawing.Point(0, 0);
			this.btnDrawingFill.SelfControlSelected = false;
			this.btnDrawingFill.ShowImagesAtDesignTime = false;
			this.btnDrawingFill.Size = new System.Drawing.Size(63, 57);
			this.btnDrawingFill.StrokeColor = System.Drawing.Color.Black;
			this.btnDrawingFill.StrokeWidth = 3;
			this.btnDrawingFill.TabIndex = 1;
			this.toolTip1.SetToolTip(this.btnDrawingFill, "Fill");
			this.btnDrawingFill.Value = null;
			// 
			// btnDrawingBrush
			// 
			this.btnDrawingBrush.ButtonColour = ZuRoundButton.ButtonColor.Blue;
			this.btnDrawingBrush.ButtonSelectedColour = ZuRoundButton.ButtonColor.Yellow;
			this.btnDrawingBrush.ButtonShape = ZuRoundButton.ButtonShapes.RoundedRectangle;
			this.btnDrawingBrush.ButtonText = "";
			this.btnDrawingBrush.ButtonTextLocation = new System.Drawing.Point(15, 15);
			this.btnDrawingBrush.CornerRadius = 20;
			this.btnDrawingBrush.DropShadowDistance = 3;
			this.btnDrawingBrush.HoverBox = null;
			this.btnDrawingBrush.HoverBoxLocation = ZuRoundButton.enHoverBoxLocation.BelowRight;
			this.btnDrawingBrush.IconImage = ((System.Drawing.Image)(resources.GetObject("btnDrawingBrush.IconImage")));
			this.btnDrawingBrush.IconOffset = new System.Drawing.Point(0, 0);
			this.btnDrawingBrush.InnerBevelBlurrAmount = 2F;
			this.btnDrawingBrush.InnerBevelDepth = 2;
			this.btnDrawingBrush.InnerBevelWidth = 7;
			this.btnDrawingBrush.InnerGlowBlurrAmount = 3.2F;
			this.btnDrawingBrush.InnerGlowBlurrSize = 11;
			this.btnDrawingBrush.InnerGlowWidth = 5;
			this.btnDrawingBrush.LeftTrim = 2;
			this.btnDrawingBrush.Location = new System.Drawing.Point(7, 0);
			this.btnDrawingBrush.MultiMode = true;
			this.btnDrawingBrush.MultiModeArrowPos = new System.Drawing.Point(40, 37);
			this.btnDrawingBrush.Name = "btnDrawingBrush";
			this.btnDrawingBrush.OuterBevelDirection = IxbeRix.ZuImagePathEffects.BevelDirection.Up;
			this.btnDrawingBrush.RefreshButton = false;
			this.btnDrawingBrush.RightTrim = 2;
			this.btnDrawingBrush.RollOverImage = null;
			this.btnDrawingBrush.Rotate = 0;
			this.btnDrawingBrush.Selected = true;
			this.btnDrawingBrush.SelectedIconImage = null;
			this.btnDrawingBrush.SelectedIconOffset = new System.Drawing.Point(0, 0);
			this.btnDrawingBrush.SelectedOverlayIconImage = null;
			this.btnDrawingBrush.SelectedOverlayIconOffset = new System.Drawing.Point(0, 0);
			this.btnDrawingBrush.SelfControlSelected = false;
			this.btnDrawingBrush.ShowImagesAtDesignTime = false;
			this.btnDrawingBrush.Size = new System.Drawing.Size(63, 57);
			this.btnDrawingBrush.StrokeColor = System.Drawing.Color.Black;
			this.btnDrawingBrush.StrokeWidth = 3;
			this.btnDrawingBrush.TabIndex = 0;
			this.toolTip1.SetToolTip(this.btnDrawingBrush, "Brush / Pencil");
			this.btnDrawingBrush.Value = null;
			// 
			// toolTip1
			// 
			this.toolTip1.IsBalloon = true;
			// 
			// ZuPaintControls
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.Controls.Add(this.zuBeveledPanel1);
			this.Controls.Add(this.bgpPainting);
			this.Margin = new System.Windows.Forms.Padding(0);
			this.Name = "ZuPaintControls";
			this.Size = new System.Drawing.Size(274, 289);
			this.zuBeveledPanel1.ResumeLayout(false);
			this.bgpPainting.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		#region Controls
		private System.ComponentModel.IContainer components;
		private ZuRoundButtonGroup bgpPainting;
		private ZuToolBtnGreen btnDrawingSelect;
		private ZuToolBtnGreen btnDrawingZoom;
		private ZuToolBtnGreen btnDrawingEyeDropper;
		private ZuToolBtnGreen btnDrawingShape;
		private ZuToolBtnGreen btnDrawingRubber;
		private ZuToolBtnGreen btnDrawingFill;
		private ZuToolBtnGreen btnDrawingBrush;
		private ZuToolBtnGreen btnImportSprite;
		private ZuBeveledPanel zuBeveledPanel1;
		private NoFlickerPanel plControlsHolder;
		private ZuDualColorSelector zuDualColorSelector1;
		private System.Windows.Forms.ToolTip toolTip1;
		#endregion

		[Category("Action")]
		public event EventHandler TabChanged;
		
		#region Properties
		const int DefaultHeight = 300;
		const int DefaultWidth = 274;
				
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public NoFlickerPanel BrushPanel { get { return panels[0]; } set { panels[0] = value ; } }
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public NoFlickerPanel FillPanel { get { return panels[1]; } set { panels[1] = value; } }
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public NoFlickerPanel ShapePanel { get { return panels[2]; } set { panels[2] = value; } }
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public NoFlickerPanel RubberPanel { get { return panels[3]; } set { panels[3] = value; } }
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public NoFlickerPanel MagicRubberPanel { get { return panels[4]; } set { panels[4] = value; } }
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public NoFlickerPanel EyeDropperPanel { get { return panels[5]; } set { panels[5] = value; } }
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public NoFlickerPanel ZoomPanel { get { return panels[6]; } set { panels[6] = value; } }
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public NoFlickerPanel SelectPanel { get { return panels[7]; } set { panels[7] = value; } }
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public NoFlickerPanel SpritePanel { get { return panels[8]; } set { panels[8] = value; } }
		
		private List<NoFlickerPanel> panels = new List<NoFlickerPanel>();
		
		public static DrawingToolGroup GetDrawingToolGroup(DrawingTools tool)
		{
			if(tool == DrawingTools.Star || tool == DrawingTools.Square || tool == DrawingTools.Lightening || tool == DrawingTools.Circle || tool == DrawingTools.Arrow || tool == DrawingTools.Explode)
			{
				return DrawingToolGroup.Shapes;
			}
			else if(tool == DrawingTools.ZoomIn || tool == DrawingTools.ZoomOut)
			{
				return DrawingToolGroup.Zoom;
			}
			else if(tool == DrawingTools.RectangleSelect || tool == DrawingTools.MagicWandSelect || tool == DrawingTools.LassoSelect)
			{
				return DrawingToolGroup.Select;
			}
			
			return DrawingToolGroup.Other;
			
		}
		
		private DrawingTools currentTool;
		[Category("ZuTabCtrl")]
		[Description("Current Panel")]
		public DrawingTools CurrentTool
		{
			get{	return currentTool;	}
			set
			{
				currentTool = value;
				if(this.Controls == null) 
					return;
				
				if(panels.Count < 9) 
					return;
				
				this.SuspendLayout();
				foreach(NoFlickerPanel panel in panels)
				{
					panel.Visible = false;
				}
				
				zuDualColorSelector1.Visible = true;
				zuDualColorSelector1.ShowLine = true;
				zuDualColorSelector1.ShowFill = true;
				
				
				switch(currentTool)
				{
					case DrawingTools.Arrow:
						ShapePanel.Visible = true;
						break;
					case DrawingTools.Circle:
						ShapePanel.Visible = true;
						break;
					case DrawingTools.Explode:
						ShapePanel.Visible = true;
						break;
					case DrawingTools.Lightening:
						ShapePanel.Visible = true;
						break;
					case DrawingTools.Square:
						ShapePanel.Visible = true;
						break;
					case DrawingTools.Star:
						ShapePanel.Visible = true;
						break;
					case DrawingTools.Brush:
						BrushPanel.Visible = true;
						zuDualColorSelector1.ShowFill = false;
						zuDualColorSelector1.CurrentMode = ZuDualColorSelector.CurrentColorMode.LineColour;
						break;
					case DrawingTools.Fill:
						FillPanel.Visible = true;
						zuDualColorSelector1.ShowLine = false;
						zuDualColorSelector1.CurrentMode = ZuDualColorSelector.CurrentColorMode.FillColour;
						break;
					case DrawingTools.None:
						zuDualColorSelector1.Visible = false;
						break;
					case DrawingTools.Pencil:
						BrushPanel.Visible = true;
						zuDualColorSelector1.ShowFill = false;
						zuDualColorSelector1.CurrentMode = ZuDualColorSelector.CurrentColorMode.LineColour;
						break;
					case DrawingTools.Rubber:
						RubberPanel.Visible = true;
						zuDualColorSelector1.Visible = false;
						break;
						
					case DrawingTools.RectangleSelect:
						SelectPanel.Visible = true;
						zuDualColorSelector1.Visible = false;
						break;
					case DrawingTools.LassoSelect:
						SelectPanel.Visible = true;
						zuDualColorSelector1.Visible = false;
						break;
					case DrawingTools.MagicWandSelect:
						zuDualColorSelector1.Visible = false;
						SelectPanel.Visible = true;
						break;
					case DrawingTools.ZoomIn:
						ZoomPanel.Visible = true;
						zuDualColorSelector1.Visible = false;
						break;
					case DrawingTools.ZoomOut:
						ZoomPanel.Visible = true;
						zuDualColorSelector1.Visible = false;
						break;
					case DrawingTools.EyeDropper:
						EyeDropperPanel.Visible = true;
						break;
					case DrawingTools.ImportSprite:
						SpritePanel.Visible = true;
						zuDualColorSelector1.Visible = false;
						break;
				}
				if(TabChanged != null)
					TabChanged.Invoke(this, new EventArgs());
				this.ResumeLayout();
				this.Refresh();
			}
		}
				
		public Color LineColor
		{
			get
			{
				return zuDualColorSelector1.LineColour;
			}
		}
		public Color FillColor
		{
			get
			{
				return zuDualColorSelector1.FillColour;
			}
		}

		#endregion
		
		public ZuPaintControls()
		{			
			InitializeComponent();
			Init();
		}
		
		private void Init()
		{
			this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
			this.DoubleBuffered = true;
			this.Width = DefaultWidth;
			this.Height = DefaultHeight;
			
			panels = new List<NoFlickerPanel>();
			
			for(int a = 0; a < 9; a ++)
			{
				NoFlickerPanel panel = new NoFlickerPanel();
				panel.Top = 0;
				panel.Left = 0;
				panel.Width = DefaultWidth;
				panel.Height = DefaultHeight;
				panel.BackColor = Color.Transparent;
				panel.Visible = false;
				
				panels.Add(panel);
				
				plControlsHolder.Controls.Add(panel);
			}
			

			btnDrawingBrush.Value = DrawingTools.Brush;
			btnDrawingEyeDropper.Value = DrawingTools.EyeDropper;
			btnDrawingFill.Value = DrawingTools.Fill;
			btnDrawingRubber.Value = DrawingTools.Rubber;
			btnDrawingSelect.Value = DrawingTools.RectangleSelect;
			btnDrawingShape.Value = DrawingTools.Square;
			btnDrawingZoom.Value = DrawingTools.ZoomIn;
			btnImportSprite.Value = DrawingTools.ImportSprite;
			
			bgpPainting.SelectedButtonChanged += new EventHandler<EventArgs>(bgpPainting_SelectedButtonChanged);
			btnImportSprite.Click += new EventHandler(btnImportSprite_Click);
			CurrentTool = DrawingTools.Brush;
		}

		private void btnImportSprite_Click(object sender, EventArgs e)
		{
			
		}
		
		HoverBoxDrawingBrush hboxDrawingBrush;
		HoverBoxDrawingShapes hboxDrawingShapes;
		HoverBoxDrawingSelectionModes hBoxSelectionModes;
		
		public void InitHoverBoxes(Control HoverBoxParent)
		{
			hboxDrawingBrush = new HoverBoxDrawingBrush(btnDrawingBrush,HoverBoxParent);
			hboxDrawingShapes = new HoverBoxDrawingShapes(btnDrawingShape,HoverBoxParent);
			hBoxSelectionModes = new HoverBoxDrawingSelectionModes(btnDrawingSelect,HoverBoxParent);
		}
		
		void bgpPainting_SelectedButtonChanged(object sender, EventArgs e)
		{
			if(bgpPainting.SelectedValue!=null)
				CurrentTool = (DrawingTools)bgpPainting.SelectedValue;
		}
		
		public void SelectTool(ZuRoundButton clickedButton)
		{
			if(clickedButton != null)
			{
				CurrentTool = (DrawingTools)clickedButton.Value;
			}
		}
		
		public void SelectToolFromMousePoint(Point mousePos)
		{
			foreach(ZuRoundButton button in bgpPainting.Controls)
			{
				if(button.Bounds.Contains(mousePos))
				{
					if(button.Value != null)
					{
						CurrentTool = (DrawingTools)button.Value;
					}
				}
			}
		}
		
		public void UpdateSelectionButton(DrawingTools selectionTool, Image IconImage)
		{
			btnDrawingSelect.Value = selectionTool;
			btnDrawingSelect.IconImage = IconImage;
			this.Refresh();
		}
		
		
		public void SetColor(Color col)
		{
			zuDualColorSelector1.SetColor(col);
		}
		
		public void SetOtherColor(Color col)
		{
			zuDualColorSelector1.SetOtherColor(col);
		}
	
	}
}
