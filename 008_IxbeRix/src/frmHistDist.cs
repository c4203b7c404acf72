/*
 * Plots an integer distribution as a scrollable line graph, one pixel per entry, with a blue
 * horizontal mark at an edge-pixel count and a red vertical mark at the key's tolerance. Data
 * comes in through the constructor or UpdateData, which sets the baseline from the largest value
 * and resizes the graph panel. plGraph_Paint then draws everything from the stored fields.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace IxbeRix
{
    public class frmHistDist : Form
    {
        private System.ComponentModel.IContainer components;

        private Label lblValue;
        private Panel plHolder;
        private Panel plGraph;

        /// <summary>
        /// Values plotted left to right; entry i is drawn at x = iX + i.
        /// </summary>
        private int[] distData;

        /// <summary>
        /// Left margin in pixels; the baseline iY below is recomputed by UpdateData so the largest
        /// value reaches the panel's top.
        /// </summary>
        private int iX = 50;
        private int iY = 560;

        private int edgePixelsCount;

        private int scaleAmount = 1;

        ChromaKey thisKey;

        private double scale = 0.5;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblValue = new System.Windows.Forms.Label();
            this.plHolder = new System.Windows.Forms.Panel();
            this.plGraph = new System.Windows.Forms.Panel();
            this.plHolder.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblValue
            // 
            this.lblValue.AutoSize = true;
            this.lblValue.Location = new System.Drawing.Point(12, 9);
            this.lblValue.Name = "lblValue";
            this.lblValue.Size = new System.Drawing.Size(0, 13);
            this.lblValue.TabIndex = 0;
            // 
            // plHolder
            // 
            this.plHolder.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.plHolder.AutoScroll = true;
            this.plHolder.Controls.Add(this.plGraph);
            this.plHolder.Location = new System.Drawing.Point(12, 9);
            this.plHolder.Name = "plHolder";
            this.plHolder.Size = new System.Drawing.Size(714, 566);
            this.plHolder.TabIndex = 1;
            // 
            // plGraph
            // 
            this.plGraph.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.plGraph.Location = new System.Drawing.Point(3, 3);
            this.plGraph.Name = "plGraph";
            this.plGraph.Size = new System.Drawing.Size(708, 343);
            this.plGraph.TabIndex = 0;
            this.plGraph.Paint += new System.Windows.Forms.PaintEventHandler(this.plGraph_Paint);
            // 
            // frmHistDist
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(738, 587);
            this.Controls.Add(this.plHolder);
            this.Controls.Add(this.lblValue);
            this.Name = "frmHistDist";
            this.Text = "frmHistDist";
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.frmHistogram_Paint);
            this.plHolder.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        public frmHistDist()
        {
            InitializeComponent();
        }
        public frmHistDist(int[] data, int edgepixelsCount, int aveAmount, ChromaKey key)
        {
            InitializeComponent();
            scaleAmount = aveAmount;
            UpdateData(data, edgepixelsCount);
            thisKey = key;
        }

        public void UpdateData(int[] data, int edgepixelsCount)
        {
            edgePixelsCount = edgepixelsCount;
            distData = data;

            for (int i = 0; i < data.Length; i++)
            {
                if (data[i] > maxVal)
                {
                    maxVal = data[i];
                }
            }

            // With maxVal 800, iY is 400 and the panel is 500 high, leaving 100 pixels below the
            // baseline.
            iY = (int)(maxVal * scale);
            plGraph.Height = iY + 100;
            this.Refresh();
        }

        private void SmoothData(int[] data)
        {
            int samples = 10;

            for (int i = 0; i < data.Length; i++)
            {
                double val = 0;
                // Near the end the window shrinks to the remaining entries: for length 12 at i 5
                // it averages data[5..11].
                if (i + samples > data.Length)
                {
                    samples = data.Length - i;
                }
                for (int j = 0; j < samples; j++)
                {
                    val = val + data[i + j];
                }
                data[i] = (int)(val/ samples);
            }
        }
        private int maxVal = 0;

        private void frmHistogram_Paint(object sender, PaintEventArgs e)
        {
        }

        private void frmDistHist_MouseMove(object sender, MouseEventArgs e)
        {
            // Shows the entry index under the cursor by removing the left margin.
            lblValue.Text = (e.X - iX).ToString();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            this.Refresh();
        }

        private void frmDistHist_MouseDown(object sender, MouseEventArgs e)
        {
            this.Refresh();
        }

        private void frmDistHist_KeyUp(object sender, KeyEventArgs e)
        {
            this.Refresh();
        }

        private void plGraph_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            int prevY = 0;

            for (int i = 0; i < distData.Length; i++)
            {
                // prevY starts at 0, so no segment leads into the first entry; a point plotted at
                // y 0 also drops the segment after it.
                if (prevY != 0)
                {
                    g.DrawLine(Pens.Black, iX + i - 1, prevY, iX + i, (int)(iY - distData[i] * scale));
                }

                prevY = (int)(iY - distData[i] * scale);
            }
            g.DrawLine(Pens.Blue, iX, iY - (int)(edgePixelsCount * scale), iX + distData.Length, iY - (int)(edgePixelsCount * scale));

            // Tolerance is divided by scaleAmount with integer division to map it to an entry
            // index: tolerance 300 with scaleAmount 3 draws at x 150.
            g.DrawLine(Pens.Red, iX + thisKey.Tolerance /scaleAmount, iY , iX + thisKey.Tolerance / scaleAmount, 0);


        }
    }
}
