/*
 * Card that shows one project summary. Setup stores the summary and fills the title, frame count,
 * short modified date and thumbnail, then makes the card visible. Passing null empties those
 * fields. FullPathToProjectFile exposes the stored summary's project path. It returns null before
 * any Setup call or after a null one.
 */
using System.Windows;
using System.Windows.Controls;
using ZuiOSLib;

namespace PrideNix.Controls
{
    /// <summary>
    /// Interaction logic for ZuProjectSummaryDisplay.xaml
    /// </summary>
    public partial class ZuProjectSummaryDisplay : UserControl
    {
        private PrideNixProject.PrideNixProjectSummary thisSummary;

        public ZuProjectSummaryDisplay()
        {
            InitializeComponent();
        }

        public string FullPathToProjectFile
        {
            get { 
                if (thisSummary != null)
                    return thisSummary.ProjectFileFullPathAndFilename;
                return null;
            }
        }

        public void Setup(PrideNixProject.PrideNixProjectSummary projectSummary)
        {
            thisSummary = projectSummary;
            // The null branch clears the fields but leaves Visibility unchanged.
            if (thisSummary != null)
            {
                lblProjectTitle.Content = thisSummary.Displayname;
                lblFrameCount.Content = thisSummary.FrameCount.ToString();
                // ToShortDateString formats with the current culture's short date pattern.
                lblDateModified.Content = thisSummary.DateModified.ToShortDateString();
                // When the image cannot be loaded (null), any previous thumbnail stays in place.
                ZuGraphics.ZuImage img = ZuGraphics.ZuImage.FromFile(thisSummary.ThumbnailFileFullPathAndFilename);
                if (img != null)
                    imgProjectThumbnail.Source = img.Img;
                
                Visibility = Visibility.Visible;
                imgProjectThumbnail.ToolTip = thisSummary.ProjectFileFullPathAndFilename;
            }
            else
            {
                lblProjectTitle.Content = null;
                lblFrameCount.Content = null;
                lblDateModified.Content = null;
                imgProjectThumbnail.Source = null;
            }
        }
    }
}
