/*
 * Shows a title over a background picture inside a clipped black grid, with a bitmap layer under a
 * canvas that holds a crosshair for the zoom centre and a canvas of text box images. Callers drive
 * a frame counter through ResetTicker and IncTicker, and its bounds depend on DisplayMode.
 * PlaybackFinished fires when the counter wraps in DisplaySingle mode. Refresh lays out the title
 * for the current tick. It either fetches fresh text box images from the title or reuses the
 * cached ones, and then moves and fades the whole canvas with the effect transform and opacity.
 * With FilmAsBackground on, a project composite frame is rendered into BackgroundImage, and that
 * setter disposes the image it replaces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Effects;
using ZuGraphics;
using ZuiOSLib;

namespace PrideNix.Controls.TitlesTabs
{
    class ZuTitlePreview : Grid
    {
        /// <summary>
        /// WPF element that shows BackgroundImage; its Stretch is set once in the constructor from
        /// the project's resize mode.
        /// </summary>
        Image bkgImage;
        
        /// <summary>
        /// Layer drawn above bkgImage; Refresh adds the crosshair and the text box canvas to it the
        /// first time it runs with a title.
        /// </summary>
        public Canvas Contents;
        
        /// <summary>
        /// Invoked from IncTicker only when the counter wraps while previewMode is DisplaySingle; a
        /// null value means nobody is told.
        /// </summary>
        public Action PlaybackFinished;
        
        /// <summary>
        /// In Refresh, Editing always rebuilds text box images and applies no effect transform, and
        /// StaticDisplay leaves the canvas transform untouched when cached images are reused.
        /// </summary>
        public enum TitlePreviewMode
        {
            Editing,
            DisplayLoop,
            DisplaySingle,
            StaticDisplay
        }
        
        bool filmAsBackground;
        
        TitlePreviewMode previewMode;
        
        public enum TitleDisplayMode
        {
            Entrance,
            Exit,
            All
        }
        /// <summary>
        /// Selects the part of the title that plays: All runs ticks 0 to Duration, Entrance runs 0
        /// to FadeInFrameCount, and Exit runs from Duration - FadeOutFrameCount to Duration.
        /// </summary>
        public TitleDisplayMode DisplayMode = TitleDisplayMode.All;
        
        public ZuTitlePreview()
        {
            // Clipping keeps moved or zoomed text box images from drawing outside the preview.
            this.ClipToBounds = true;
            
            this.Background = Brushes.Black;
            
            Contents = new Canvas();
            
            bkgImage = new Image();
            bkgImage.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            
            // With no project, or a mode not listed, the Image keeps the WPF default stretch.
            if (PrideNixProject.theProject != null)
            {
                switch (PrideNixProject.theProject.ImageResizeMode)
                {
                    case ZuGraphics.ZuImageTools.ResizeImageMode.Cropped:
                        bkgImage.Stretch = Stretch.UniformToFill;
                        break;
                    
                    case ZuGraphics.ZuImageTools.ResizeImageMode.Stretched:
                        bkgImage.Stretch = Stretch.Fill;
                        break;
                    
                    case ZuGraphics.ZuImageTools.ResizeImageMode.PillarBox:
                        bkgImage.Stretch = Stretch.Uniform;
                        break;
                    
                }
            }
            
            // Added before Contents, so the background draws underneath the title layer.
            Children.Add(bkgImage);
            Children.Add(Contents);
            
        }
        
        /// <summary>
        /// Rescales the title to the new width and drops the cached text box images so that the
        /// following Refresh rebuilds them at the new size.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            if (theTitle != null)
                theTitle.SetScale((int)sizeInfo.NewSize.Width);
            
            base.OnRenderSizeChanged(sizeInfo);
            
            tbImags = null;
            
            Refresh();
        }
        
        List<PointF> tmpMous = new List<PointF>();
        
        /// <summary>
        /// The setter calls Refresh, which renders a background frame at once if none is set yet.
        /// </summary>
        public bool FilmAsBackground
        {
            get { return filmAsBackground; }
            set
            {
                filmAsBackground = value;
                
                Refresh();
            }
        }
        
        /// <summary>
        /// Unlike FilmAsBackground, setting this does not refresh; the new mode takes effect on the
        /// next Refresh or IncTicker.
        /// </summary>
        public TitlePreviewMode PreviewMode
        {
            get { return previewMode; }
            set
            {
                previewMode = value;
            }
        }
        
        public bool UseCustomTitle = false;
        public ZuTitle _titleForAnimations;
        
        /// <summary>
        /// Returns the editor's shared title when a shared helper exists and UseCustomTitle is
        /// false, otherwise _titleForAnimations. The setter stores a value only when the getter
        /// would read that field, so assignments have no visible effect while the shared title is
        /// in use.
        /// </summary>
        public ZuTitle theTitle
        {
            get { return (ZuTitleEditorHelper.SharedHelper != null && UseCustomTitle == false)? ZuTitleEditorHelper.SharedHelper.TheTitle : _titleForAnimations; }
            set { if (ZuTitleEditorHelper.SharedHelper == null || UseCustomTitle == true) _titleForAnimations = value; }
        }
        
        ZuImage backgroundImage;
        
        /// <summary>
        /// Setting this disposes the previous image when it is valid, so an image handed in must
        /// not be used elsewhere after it is replaced.
        /// </summary>
        public ZuImage BackgroundImage
        {
            get { return backgroundImage; }
            set
            {
                if (backgroundImage != null && backgroundImage.isValid)
                    backgroundImage.Dispose();
                
                backgroundImage = value;
                
                if (backgroundImage != null)
                {
                    bkgImage.Source = backgroundImage.Img;
                } else
                {
                    bkgImage.Source = null;
                }
            }
        }
        
        int ticker;
        public int Ticker
        {
            get { return ticker; }
        }
        
        /// <summary>
        /// Moves the counter to the start of the selected part: 0 for All and Entrance, and
        /// Duration - FadeOutFrameCount for Exit. For example, a Duration of 150 with a
        /// FadeOutFrameCount of 30 gives 120.
        /// </summary>
        public void ResetTicker()
        {
            if (theTitle == null)
            {
                ticker = 0;
                return;
            }
            
            switch (DisplayMode)
            {
                case TitleDisplayMode.All:
                    ticker = 0;
                    break;
                
                case TitleDisplayMode.Entrance:
                    ticker = 0;
                    break;
                
                case TitleDisplayMode.Exit:
                    ticker = theTitle.Duration - theTitle.FadeOutFrameCount;
                    break;
            }
        }
        
        /// <summary>
        /// Advances one frame and returns the new tick. Once the tick passes the end of the
        /// selected part it goes back to that part's start. For example, in Entrance with a
        /// FadeInFrameCount of 25, ticks 1 to 25 are shown and 26 becomes 0.
        /// </summary>
        public int IncTicker()
        {
            ticker++;

            Boolean stoppedPlayback = false;

            if (theTitle != null)
            {
                switch (DisplayMode)
                {
                    case TitleDisplayMode.All:
                        if (ticker > theTitle.Duration)
                        {
                            ticker = 0;
                            stoppedPlayback = true;
                        }
                        break;

                    case TitleDisplayMode.Entrance:
                        if (ticker > theTitle.FadeInFrameCount)
                        {
                            ticker = 0;
                            stoppedPlayback = true;
                        }
                        break;

                    case TitleDisplayMode.Exit:
                        if (ticker > theTitle.Duration)
                        {
                            ticker = theTitle.Duration - theTitle.FadeOutFrameCount;
                            stoppedPlayback = true;
                        }
                        break;
                }
            }
            
            // In any other preview mode the wrap restarts the counter without notifying anyone.
            if (stoppedPlayback == true && previewMode == TitlePreviewMode.DisplaySingle && PlaybackFinished != null)
                PlaybackFinished();
            
            
            // Renders the project frame at StartFrame + ticker on every step, passing true as the
            // last argument, and stores the result before the context is disposed.
            if (FilmAsBackground)
            {
                var frame = theTitle.StartFrame + ticker;
                
                var sz = PrideNixProject.theProject.PreviewFrameSize;
                var ctx = ZuGraphicsContext.ForImage((int)sz.Width, (int)sz.Height);
                PrideNixProject.theProject.DrawCompositeFrame(ctx, sz, frame, null, ZuTitleEditorHelper.SharedHelper.OriginalTitle, true);
                
                BackgroundImage = ctx.UnderLyingImage;

                ctx.Dispose();
            }
            
            return ticker;
        }
        
        /// <summary>
        /// Crosshair marking the zoom centre; it is created once and then only shown, hidden or
        /// moved.
        /// </summary>
        Image zoomCenter;
        Canvas textBoxCanvas;
        /// <summary>
        /// Text box images from the title, keyed by Guid; a null value makes Refresh fetch them
        /// again.
        /// </summary>
        Dictionary<Guid, ZuTitle.TextBoxImageSet> tbImags;
        
        /// <summary>
        /// Does nothing until a title is available. It places the crosshair, updates the text box
        /// layer for the current tick and, if needed, fills in a missing film background.
        /// </summary>
        public void Refresh()
        {
            if (theTitle == null)
                return;

            if (zoomCenter == null)
            {
                zoomCenter = new Image();
                zoomCenter.Source = LocalizeTools.CrossHair.Img;
                Contents.Children.Add(zoomCenter);
                
                zoomCenter.Width = 20;
                zoomCenter.Height = 20;
            }
            
            // The crosshair shows only for zoom effects of the part being played: the entrance
            // effect in All mode and the exit effect in Exit mode. It is always hidden in Entrance
            // mode.
            if ((DisplayMode == TitleDisplayMode.All
                && (theTitle.EntranceEffect == ZuTitle.TitleEffects.ZoomIn
                    || theTitle.EntranceEffect == ZuTitle.TitleEffects.ZoomOut
                    || theTitle.EntranceEffect == ZuTitle.TitleEffects.TrackingZoomIn
                    || theTitle.EntranceEffect == ZuTitle.TitleEffects.TrackingZoomOut))
                || (DisplayMode == TitleDisplayMode.Exit
                    && (theTitle.ExitEffect == ZuTitle.TitleEffects.ZoomIn
                        || theTitle.ExitEffect == ZuTitle.TitleEffects.ZoomOut
                        || theTitle.ExitEffect == ZuTitle.TitleEffects.TrackingZoomIn
                       || theTitle.ExitEffect == ZuTitle.TitleEffects.TrackingZoomOut)))
            {
                zoomCenter.Visibility = Visibility.Visible;
                
                PointF zoomCenterPt = new PointF(0.5, 0.5);
                
                if (DisplayMode == TitleDisplayMode.All)
                {
                    zoomCenterPt = theTitle.EntranceZoomCenterPoint;
                } else
                {
                    zoomCenterPt = theTitle.ExitZoomCenterPoint;
                }
                
                // The zoom centre is a fraction of the control size. For example, (0.5, 0.5) in a
                // 640x360 preview puts the 20x20 crosshair at left 310 and top 170, centred on the
                // midpoint.
                Canvas.SetLeft(zoomCenter, this.RenderSize.Width * zoomCenterPt.X - zoomCenter.Width / 2.0);
                Canvas.SetTop(zoomCenter, this.RenderSize.Height * zoomCenterPt.Y - zoomCenter.Height / 2.0);
            } else
            {
                if (zoomCenter != null)
                {
                    zoomCenter.Visibility = Visibility.Hidden;
                }
            }
            
            if (textBoxCanvas == null)
            {
                textBoxCanvas = new Canvas();
                
                // With equal z-index, this canvas draws above the crosshair because it is added to
                // Contents after it.
                Panel.SetZIndex(textBoxCanvas, 0);
                
                Contents.Children.Add(textBoxCanvas);
            }
            
            var doVectorTextboxes = false;
            
            // Fresh images are fetched when the text scrolls or types out, when no cache exists,
            // and always while editing. Otherwise the cached images stay and only the canvas
            // transform and opacity change.
            doVectorTextboxes = theTitle.UsesScrolling
                    || theTitle.UsesTypeOut
                    || tbImags == null;
            
            if (PreviewMode == TitlePreviewMode.Editing)
            {
                doVectorTextboxes = true;
            }
            
            if (doVectorTextboxes)
            {
                // Reset here; outside Editing the effect transform and opacity are applied again
                // below, so editing shows the canvas unmoved and opaque.
                textBoxCanvas.RenderTransform = null;
                textBoxCanvas.Opacity = 1.0;
                
                if (theTitle == null)
                    return;
                
                tbImags = theTitle.GetUIElementTexboxes(this.PreviewMode == TitlePreviewMode.Editing, ticker, this.RenderSize);
                
                var toRemove = new List<Image>();
                
                // A child that matches no image in the new sets ends with retain true, and those
                // are the children removed. Removal runs after the loop because the collection
                // cannot change while it is being enumerated.
                foreach (Image img in textBoxCanvas.Children)
                {
                    bool retain = true;
                    
                    foreach (ZuTitle.TextBoxImageSet imgSet in tbImags.Values)
                    {
                        if (imgSet.GrabLinesImage == img || imgSet.TextImage == img || imgSet.SpeechBubbleImage == img)
                        {
                            retain = false;
                        }
                    }
                    
                    if (retain)
                    {
                        toRemove.Add(img);
                    }
                }
                
                foreach (Image img in toRemove)
                {
                    textBoxCanvas.Children.Remove(img);
                }
                
                // Add order sets drawing order within a text box: speech bubble at the bottom,
                // then text, then grab lines on top. The Contains checks keep an image already on
                // the canvas from being added again, which WPF rejects.
                foreach (ZuTitle.TextBoxImageSet imgSet in tbImags.Values)
                {
                    if (imgSet.SpeechBubbleImage != null && !textBoxCanvas.Children.Contains(imgSet.SpeechBubbleImage))
                    {
                        textBoxCanvas.Children.Add(imgSet.SpeechBubbleImage);
                    }
                    
                    if (!textBoxCanvas.Children.Contains(imgSet.TextImage))
                    {
                        textBoxCanvas.Children.Add(imgSet.TextImage);
                    }
                    
                    if (imgSet.GrabLinesImage != null && !textBoxCanvas.Children.Contains(imgSet.GrabLinesImage))
                    {
                        textBoxCanvas.Children.Add(imgSet.GrabLinesImage);
                    }
                }
                
                if (this.PreviewMode != TitlePreviewMode.Editing)
                {
                    double overlayAlpha = 1.0;
                    textBoxCanvas.RenderTransform = theTitle.GetEffectMatrixAtTick(ticker, this.RenderSize, ref overlayAlpha).BaseTrans;
                    textBoxCanvas.Opacity = overlayAlpha;
                }
                
            } else
            {
                // Cached path: grab lines are hidden, and only the whole canvas is moved and
                // faded.
                foreach (ZuTitle.TextBoxImageSet imgSet in tbImags.Values)
                {
                    if (imgSet.GrabLinesImage != null)
                        imgSet.GrabLinesImage.Visibility = Visibility.Hidden;
                }
                
                {
                    double overlayAlpha = 1.0;
                    // StaticDisplay keeps whatever transform and opacity the canvas last had.
                    if (this.PreviewMode != TitlePreviewMode.StaticDisplay)
                    {
                        textBoxCanvas.RenderTransform = theTitle.GetEffectMatrixAtTick(ticker, this.RenderSize, ref overlayAlpha).BaseTrans;
                        
                        textBoxCanvas.Opacity = overlayAlpha;
                    }
                }
            }
            
            // Renders a background only when none is set, so turning FilmAsBackground on shows a
            // frame before playback starts. Unlike the call in IncTicker, this call omits the
            // final true argument.
            if (FilmAsBackground && BackgroundImage == null)
            {
                var frame = theTitle.StartFrame + ticker;
                
                var sz = PrideNixProject.theProject.PreviewFrameSize;
                var ctx = ZuGraphicsContext.ForImage((int)sz.Width, (int)sz.Height);
                PrideNixProject.theProject.DrawCompositeFrame(ctx, sz, frame, null, ZuTitleEditorHelper.SharedHelper.OriginalTitle);
                
                BackgroundImage = ctx.UnderLyingImage;

                ctx.Dispose();
            }
        }
        
        /// <summary>
        /// Empties the text box canvas and asks the title to drop its text box elements; the
        /// crosshair stays in Contents.
        /// </summary>
        public void ClearTitles()
        {
            if (textBoxCanvas != null)
                textBoxCanvas.Children.Clear();

            if (theTitle != null)
                theTitle.ClearUIElementTextboxes();
        }
    }
}
