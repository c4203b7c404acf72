/*
 * Draws a panel background from a cached image built from a custom outline: a rounded top-left
 * corner, a slanted left edge, and top and right edges running past the panel's width. The image
 * is rebuilt on every visibility change using the panel's size at that moment. Painting draws only
 * that image, so nothing appears before the first visibility change.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using IxbeRix;
using ColorPicker;

namespace LorriBex
{
    public class plPlayButtonsHolder : NoFlickerPanel
    {
        private System.ComponentModel.IContainer components;
        ZuImagePathEffects playPanelPathEffects;

        #region Dispose


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code


        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        public plPlayButtonsHolder()
        {
            InitializeComponent();
        }
        private void SetupImage()
        {
            int e = 20;
            // The arc's bounding box is 40 by 40, which gives a corner radius of 20.
            int e2 = 2 * e;

            int w = this.Width;
            int h = this.Height;

            playPanelPathEffects = new ZuImagePathEffects();
            System.Drawing.Drawing2D.GraphicsPath gP = new System.Drawing.Drawing2D.GraphicsPath();

            // The arc runs from (10,20) to (30,0). The path then joins (30,0) to the next line's
            // start.
            gP.AddArc(10, 0, e2, e2, 180, 90);
            gP.AddLine(w + e2, 0, w + e2, h);
            // Closes the shape with a slant from the bottom-left corner (0,h) up to the arc's
            // start at (10,20).
            gP.AddLine(0, h, 10, e);
            gP.CloseFigure();
            playPanelPathEffects.Path = gP;


            playPanelPathEffects.ApplyInterfaceStyle();

            Rectangle gFBounds = ZuImagePathEffects.InterfaceGradientFillBounds;
            // Moves the shared interface gradient 150 pixels up for this panel only.
            gFBounds.Offset(0, -150);
            playPanelPathEffects.GradientFillBounds = gFBounds;


        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (playPanelPathEffects != null)
            {
                e.Graphics.DrawImage(playPanelPathEffects.CombinedImage, 0, 0);
            }

        }
        protected override void OnVisibleChanged(EventArgs e)
        {
            // Each call replaces the previous effects object, so width and height changes made
            // while the panel is visible are not picked up until its visibility changes again.
            SetupImage();
            base.OnVisibleChanged(e);
        }
        #endregion

    }
}
