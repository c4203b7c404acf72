/*
 * Shows the brush controls for the current drawing or chroma tool and sends the user's changes
 * back to the project. A load call first records which tool is current, clearing the other kind,
 * and only reads the project's settings once the control is loaded and a project exists.
 * LoadCurrentBrushSettings then replays the recorded tool, so a call made before loading still
 * takes effect later. Slider and shape-button handlers write each change straight to the project.
 */
namespace PrideNix.Controls.CapturedImageTabs
{
	#region Using Directives

	using System;
	using System.Windows.Controls;

    using ZuGraphics;

    #endregion


    public partial class ZuBrushSettings : UserControl
	{
		/// <summary>
		/// Stays true until the constructor ends, so the slider handlers ignore value changes
		/// raised while the ranges are being set.
		/// </summary>
		bool                  loading = true;
		/// <summary>
		/// Only one of these two tool fields is valid at a time; each load method sets its own
		/// field and resets the other to INVALID.
		/// </summary>
		ZuiOSLib.PrideNixProject.ChromaTools curChromaTool;
		/// <summary>
		/// Source image handed out by the project for the magic rubber; this control disposes the
		/// previous one before asking for a new one.
		/// </summary>
		ZuImage               magicRubberSourceImg;
		ZuiOSLib.PrideNixProject.DrawingTools curDrawingTool;
		public Action         MagicRubberSourceClicked;

        #region Constructors

        /// <summary>
        /// Passing false hides the shape buttons and the magic-rubber source button.
        /// </summary>
        public ZuBrushSettings(bool extended)
        {
            InitializeComponent();
            // Fuzziness runs from 0 to 1 and width from 1 to 75; values from the project outside
            // these ranges are clamped by the sliders.
            sliderBrushFuzzy.Minimum = 0;
            sliderBrushFuzzy.Maximum = 1.0;
            sliderBrushWidth.Minimum = 1;
            sliderBrushWidth.Maximum = 75;

            if (!extended)
            {
                btnCircle.Visibility            = System.Windows.Visibility.Collapsed;
                btnSquare.Visibility            = System.Windows.Visibility.Collapsed;
                btnTriangle.Visibility          = System.Windows.Visibility.Collapsed;
                btnMagicRubberSource.Visibility = System.Windows.Visibility.Collapsed;
            }

            loading = false;
        }

        #endregion


        /// <summary>
        /// Reapplies whichever tool was last recorded; ZuChromaDrawingTools calls this from the
        /// Loaded event to finish a load that returned early.
        /// </summary>
        public void LoadCurrentBrushSettings()
        {
            if (curDrawingTool != ZuiOSLib.PrideNixProject.DrawingTools.INVALID)
                LoadCurrentDrawingBrushSettingsSettings(curDrawingTool);
            if (curChromaTool != ZuiOSLib.PrideNixProject.ChromaTools.INVALID)
                LoadCurrentChromaBrushSettingsSettings(curChromaTool);
        }

        public void LoadCurrentChromaBrushSettingsSettings(ZuiOSLib.PrideNixProject.ChromaTools tool)
        {
            curChromaTool   = tool;
            curDrawingTool  = ZuiOSLib.PrideNixProject.DrawingTools.INVALID;

            // The tool is already recorded above, so returning here only delays the load until
            // LoadCurrentBrushSettings runs.
            if (!IsLoaded)
                return;

            if (ZuiOSLib.PrideNixProject.theProject == null)
                return;

            if (magicRubberSourceImg != null)
            {
                magicRubberSourceImg.Dispose();
                magicRubberSourceImg = null;
            }
            int           brushWidth;
            double        brushFuzzy;
            ZuBrush.BrushShape brushShape;
            ZuiOSLib.PrideNixProject.theProject.GetBrushSettings(tool, out brushWidth, out brushFuzzy, out brushShape, out magicRubberSourceImg);
            // Any shape other than Square or Triangle falls through to Circle, so exactly one
            // shape button is always selected.
            switch (brushShape)
            {
                default:
                case ZuBrush.BrushShape.Circle:
                    btnCircle.Selected    = true;
                    btnSquare.Selected    = false;
                    btnTriangle.Selected  = false;
                    break;
                case ZuBrush.BrushShape.Square:
                    btnCircle.Selected    = false;
                    btnSquare.Selected    = true;
                    btnTriangle.Selected  = false;
                    break;
                case ZuBrush.BrushShape.Triangle:
                    btnCircle.Selected    = false;
                    btnSquare.Selected    = false;
                    btnTriangle.Selected  = true;
                    break;
            }

            // The source thumbnail is scaled to 86 by 66 for the button image.
            if (tool == ZuiOSLib.PrideNixProject.ChromaTools.MagicRubber)
            {
                btnMagicRubberSource.Visibility = System.Windows.Visibility.Visible;
                if (magicRubberSourceImg != null)
                {
                    ZuImage tmp = ZuImageTools.ResizeImage(magicRubberSourceImg, new ZuGraphics.SizeF(86, 66));
                    imgMagicRubberSource.Source = tmp.Img;
                }
            }
            else
                btnMagicRubberSource.Visibility = System.Windows.Visibility.Collapsed;
            sliderBrushWidth.Value = brushWidth;
            sliderBrushFuzzy.Value = (float)brushFuzzy;
        }

        /// <summary>
        /// Drawing tools only report width and fuzziness, so every shape and source button is
        /// hidden.
        /// </summary>
        public void LoadCurrentDrawingBrushSettingsSettings(ZuiOSLib.PrideNixProject.DrawingTools tool)
        {
            curDrawingTool = tool;
            curChromaTool  = ZuiOSLib.PrideNixProject.ChromaTools.INVALID;

            if (!IsLoaded)
                return;

            if (ZuiOSLib.PrideNixProject.theProject == null)
                return;

            int    brushWidth;
            double brushFuzzy;
            ZuiOSLib.PrideNixProject.theProject.GetBrushSettings(tool, out brushWidth, out brushFuzzy);
            btnCircle.Visibility            = System.Windows.Visibility.Collapsed;
            btnSquare.Visibility            = System.Windows.Visibility.Collapsed;
            btnTriangle.Visibility          = System.Windows.Visibility.Collapsed;
            btnMagicRubberSource.Visibility = System.Windows.Visibility.Collapsed;
            sliderBrushWidth.Value = brushWidth;
            sliderBrushFuzzy.Value = (float)brushFuzzy;
        }

        private void sliderBrushFuzzy_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            if (loading)
                return;
            if (ZuiOSLib.PrideNixProject.theProject != null)
                ZuiOSLib.PrideNixProject.theProject.UserChangeBrushFuzzy(sliderBrushFuzzy.Value);
        }

        private void sliderBrushWidth_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            if (loading)
                return;
            if (ZuiOSLib.PrideNixProject.theProject != null)
                ZuiOSLib.PrideNixProject.theProject.UserChangeBrushSize((int)sliderBrushWidth.Value);
        }

        private void btnCircle_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ZuiOSLib.PrideNixProject.theProject.UserChangeBrushShape(ZuBrush.BrushShape.Circle);
            btnCircle.Selected   = true;
            btnSquare.Selected   = false;
            btnTriangle.Selected = false;
        }

        private void btnSquare_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ZuiOSLib.PrideNixProject.theProject.UserChangeBrushShape(ZuBrush.BrushShape.Square);
            btnSquare.Selected   = true;
            btnCircle.Selected   = false;
            btnTriangle.Selected = false;
        }

        private void btnTriangle_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ZuiOSLib.PrideNixProject.theProject.UserChangeBrushShape(ZuBrush.BrushShape.Triangle);
            btnTriangle.Selected = true;
            btnCircle.Selected   = false;
            btnSquare.Selected   = false;
        }

        /// <summary>
        /// The owning toolbar subscribes here to open the frame picker.
        /// </summary>
        private void btnMagicRubberSource_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (MagicRubberSourceClicked != null)
                MagicRubberSourceClicked();
        }
    }
}
