/*
 * Toolbar for the four chroma tools (chroma rubber, replacer, magic rubber and selection) that
 * keeps at most one of them selected. Choosing a tool tells the project and shows the matching
 * settings view in triangleTopCtrl, whose index is 0 for the rubber, 1 for the replacer, 2 for the
 * magic rubber or its source picker, and 3 for selection. Project playback and frame events are
 * marshalled through the Dispatcher to EnableControls, which enables the buttons only when a
 * loaded, unlocked captured frame is shown. Clicking a selected tool again, or losing the
 * conditions for editing, deselects everything and clears the settings view.
 */
namespace PrideNix.Controls.CapturedImageTabs
{
	#region Using Directives

	using System;
    using System.Windows;
    using System.Windows.Controls;

    using ZuiOSLib;
	using static ZuiOSLib.PrideNixProject;

	#endregion
	

	public partial class ZuChromaDrawingTools : System.Windows.Controls.UserControl
	{
		bool                  canBeSeen = true;
	    /// <summary>
	    /// Selection tool restored when the selection button is clicked without using its pop-over;
	    /// updated by ShowSelectionSettings.
	    /// </summary>
	    ChromaTools           lastSelectedSelectionTool = ChromaTools.RectSelect;
		ZuSelectFrameOnTimeline viewImageHolder;
		ZuSelectionToolSettings _vcSelectionToolSettings;
		ZuBrushSettings       _vcBrushSettings;

        #region Constructors

        public ZuChromaDrawingTools()
        {
            InitializeComponent();
            ZuHelpOverlay.SetupToolTips((Grid)Content);
            // The handlers are attached each time the project raises SetProjectDelegates, so they
            // are bound to whichever project theProject refers to at that point.
            PrideNixProject.SetProjectDelegates += (sender, e) => 
            { 
                theProject.PlayBackStarted += () =>
                {
                    // Dispatcher.Invoke runs the update on the control's thread, so handlers
                    // raised from another thread can touch the buttons.
                    Dispatcher.Invoke((Action)delegate {
                        EnableControls();
                    });
                };
                theProject.CurrentFrameChanged += () =>
                { 
                    this.Dispatcher.Invoke((Action)delegate {
                        if (IsVisible)
                            EnableControls();
                    });
                };
                theProject.PlayBackStopped += () =>
                {
                    this.Dispatcher.Invoke((Action)delegate
                    {
                        if (IsVisible)
                        {
                            EnableControls();
                            // When playback stops on a full-resolution frame, drawing on the film
                            // view is set up again.
                            if (canBeSeen && !theProject.ShouldDisplayLowResImages)
                                theProject.UserInitDrawingOnFilmView();
                        }
                    }); 
                };
            };
            ZuSelectionTypes sliSelectionTypes      = new ZuSelectionTypes();
            btnChromaSelection.PopOverContents      = sliSelectionTypes;
            // Maps the chosen selection mode to a chroma tool; a mode not listed leaves the tool
            // as INVALID.
            sliSelectionTypes.ButtonPressed += delegate(System.Windows.Media.Imaging.BitmapSource img, DrawingSelectionMode selectionMode)
            {
                btnChromaSelection.HidePopOut();
                ChromaTools tool = ChromaTools.INVALID;
                switch (selectionMode)
                {
                    case DrawingSelectionMode.Polygon:
                        tool = ChromaTools.LassoSelect;
                        break;
                    case DrawingSelectionMode.Rect:
                        tool = ChromaTools.RectSelect;
                        break;
                    case DrawingSelectionMode.MagicWand:
                        tool = ChromaTools.MagicWandSelect;
                        break;
                }
                theProject.UserSelectChromaTool(tool);
                ((Image)btnChromaSelection.Content).Source = img;
                btnChromaRubber.Selected      = false;
                btnReplacer.Selected = false;
                btnMagicRubber.Selected       = false;
                btnChromaSelection.Selected   = true;
                ShowSelectionSettings(tool);
            };

            // Unloading deselects the tool, so the project does not keep a chroma tool active
            // while this toolbar is off screen.
            this.Loaded   += new RoutedEventHandler(ZuChromaDrawingTools_Loaded);
            this.Unloaded += new RoutedEventHandler(ZuChromaDrawingTools_Unloaded);
        }

        private void ZuChromaDrawingTools_Unloaded(object sender, RoutedEventArgs e)
        {
            DeselectTool();
        }

        #endregion


        private void ZuChromaDrawingTools_Loaded(object sender, RoutedEventArgs e)
        {
            EnableControls();
            theProject.UserInitDrawingOnFilmView();
        }

        /// <summary>
        /// All of these must hold to enable the buttons: not playing, a current frame with a
        /// captured image that is not locked, visible, and not showing low-resolution images;
        /// otherwise the tool is also deselected.
        /// </summary>
        private void EnableControls()
        {
            if (!IsLoaded)
                return;

            if (!theProject.IsPlaying && theProject.ActivePlaybackFrame != null && theProject.ActivePlaybackFrame.HasCapturedImage && !theProject.ActivePlaybackFrame.LockedImageAccess && IsVisible && !theProject.ShouldDisplayLowResImages)
            {
                btnChromaRubber.IsEnabled    = true;
                btnReplacer.IsEnabled = true;
                btnMagicRubber.IsEnabled     = true;
                btnChromaSelection.IsEnabled = true;
            }
            else
            {
                DeselectTool();
                btnChromaRubber.IsEnabled    = false;
                btnReplacer.IsEnabled = false;
                btnMagicRubber.IsEnabled     = false;
                btnChromaSelection.IsEnabled = false;
            }
        }

        private void PrideNixProject_SetProjectDelegates(object sender, EventArgs e)
        {
            theProject.UserChangeBrushSize(50);
        }

        private void HideImageHolder()
        {
        }

        /// <summary>
        /// Clears the settings view as well; the project is only told when it exists, since this
        /// also runs during Unloaded.
        /// </summary>
        private void DeselectTool()
        {
            btnChromaRubber.Selected         = false;
            btnChromaSelection.Selected      = false;
            btnReplacer.Selected             = false;
            btnMagicRubber.Selected          = false;
            triangleTopCtrl.Content          = null;
            if (PrideNixProject.Exists)
                theProject.UserDeselectTool();
        }

        private void btnRubber_Click(object sender, RoutedEventArgs e)
        {
            // The index is set before the toggle check, so it moves even when the click deselects.
            triangleTopCtrl.Indx = 0;
            if (btnChromaRubber.Selected == true)
            {
                DeselectTool();
            }
            else
            {
				btnChromaRubber.Selected       = true;
                btnReplacer.Selected    = false;
                btnMagicRubber.Selected        = false;
                btnChromaSelection.Selected    = false;
				theProject.UserSelectChromaTool(ChromaTools.ChromaRubber);
				ShowBrushSettings(0, ChromaTools.ChromaRubber);
            }
        }

		private void ShowBrushSettings(int indx, ChromaTools tool)
		{
			// The view is added only when it is not already the child, so repeat clicks do not add
			// it again.
			if (vcBrushSettings.Parent != triangleTopCtrl)
				triangleTopCtrl.AddSubView(vcBrushSettings);
            // If the settings view is not loaded yet this only records the tool;
            // vcBrushSettings_Loaded finishes the load.
            vcBrushSettings.LoadCurrentChromaBrushSettingsSettings(tool);
			triangleTopCtrl.Indx = indx;
			triangleTopCtrl.Visibility = System.Windows.Visibility.Visible;
		}

        private void vcBrushSettings_Loaded(object sender, RoutedEventArgs e)
        {
            vcBrushSettings.LoadCurrentBrushSettings();
        }

        private void btnReplacer_Click(object sender, RoutedEventArgs e)
        {
            triangleTopCtrl.Indx = 1;
            if (btnReplacer.Selected == true)
            {
                DeselectTool();
            }
            else
            {
                btnChromaRubber.Selected       = false;
                btnReplacer.Selected    = true;
                btnMagicRubber.Selected        = false;
                btnChromaSelection.Selected    = false;
                theProject.UserSelectChromaTool(ChromaTools.ReplaceChroma);
                ShowBrushSettings(1, ChromaTools.ReplaceChroma);
            }
        }

		ZuSelectionToolSettings vcSelectionToolSettings
		{
			get
			{
				if (_vcSelectionToolSettings == null)
					_vcSelectionToolSettings = new ZuSelectionToolSettings();
				return _vcSelectionToolSettings;
			}
		}

        /// <summary>
        /// Created once, in extended mode, with its source-button callback attached once; the
        /// Loaded handler is removed before being added so repeated reads leave a single
        /// subscription.
        /// </summary>
        ZuBrushSettings vcBrushSettings
        {
            get
            {
                if (_vcBrushSettings == null)
                {
                    _vcBrushSettings = new ZuBrushSettings(true);
                    _vcBrushSettings.MagicRubberSourceClicked += () => this.SelectMagicRubberSourcer();
                }
                _vcBrushSettings.Loaded -= vcBrushSettings_Loaded;
                _vcBrushSettings.Loaded += vcBrushSettings_Loaded;
                return _vcBrushSettings;
            }
        }

        /// <summary>
        /// Shows the frame picker at index 2 and registers the callback before asking the project
        /// to wait, so a chosen frame swaps the brush settings back in and reloads them with the
        /// new source thumbnail.
        /// </summary>
        private void SelectMagicRubberSourcer()
        {
            ShowSelectFrameOnTimeline();
            triangleTopCtrl.Visibility = Visibility.Visible;
            triangleTopCtrl.Indx = 2;

            theProject.MagicRubberFrameSelected = delegate(ZuGraphics.ZuImage obj)
            {
                Dispatcher.Invoke((Action)delegate
                {
                    triangleTopCtrl.AddSubView(vcBrushSettings);
                    vcBrushSettings.LoadCurrentChromaBrushSettingsSettings(ChromaTools.MagicRubber);

                    // viewImageHolder is not null here because ShowSelectFrameOnTimeline created
                    // it before this callback was registered.
                    viewImageHolder.Visibility = Visibility.Collapsed;
                });
            };
            theProject.StartWaitingForMagicRubberSourceSelection();
        }

		private void ShowSelectFrameOnTimeline()
		{
			if (viewImageHolder == null)
				viewImageHolder = new ZuSelectFrameOnTimeline();
			viewImageHolder.Visibility = System.Windows.Visibility.Visible;
			triangleTopCtrl.AddSubView(viewImageHolder);
		}

		private void btnSelection_Click(object sender, RoutedEventArgs e)
        {
            HideImageHolder();
            // A click while the pop-over is open keeps the tool selected; otherwise clicking the
            // selected button deselects it.
            if (btnChromaSelection.Selected == true && !btnChromaSelection.PopOverDisplayed)
            {
                DeselectTool();
            }
            else
            {
                btnReplacer.Selected    = false;
                btnChromaRubber.Selected       = false;
                btnMagicRubber.Selected        = false;
                btnChromaSelection.Selected    = true;
                ShowSelectionSettings(lastSelectedSelectionTool);
                theProject.UserSelectChromaTool(lastSelectedSelectionTool);
            }
        }

		private void ShowSelectionSettings(ChromaTools tool)
		{
			HideImageHolder();
			this.lastSelectedSelectionTool = tool;
			if (vcSelectionToolSettings.Parent != triangleTopCtrl)
				triangleTopCtrl.AddSubView(vcSelectionToolSettings);
			// A tool not listed below keeps the default selection mode.
			DrawingSelectionMode selectionMode = default(DrawingSelectionMode);
			switch (tool)
			{
				case ChromaTools.LassoSelect:
					selectionMode = DrawingSelectionMode.Polygon;
					break;
				case ChromaTools.RectSelect:
					selectionMode = DrawingSelectionMode.Rect;
					break;
				case ChromaTools.MagicWandSelect:
					selectionMode = DrawingSelectionMode.MagicWand;
					break;
			}
			
			vcSelectionToolSettings.LoadCurrentSettings(selectionMode);
			triangleTopCtrl.Indx = 3;
			triangleTopCtrl.Visibility = System.Windows.Visibility.Visible;
		}

		private void btnMagicRubber_Click(object sender, RoutedEventArgs e)
        {
            HideImageHolder();
            if (btnMagicRubber.Selected == true)
            {
                DeselectTool();
            }
            else
            {
                btnChromaRubber.Selected       = false;
                btnReplacer.Selected    = false;
                btnMagicRubber.Selected        = true;
                btnChromaSelection.Selected    = false;
				// Without a loaded source image the user is sent straight to picking a source
				// frame instead of seeing brush settings.
				if (theProject.MagicRubberHasImageLoaded)
					ShowBrushSettings(2, ChromaTools.MagicRubber);
				else
					SelectMagicRubberSourcer();
                theProject.UserSelectChromaTool(ChromaTools.MagicRubber);
            }
        }
	}
}
