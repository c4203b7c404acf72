/*
 * Runs the drawing toolbar of a tab: six tool buttons (rubber, brush, selection, fill, sprite,
 * shape), two pop-out pickers for selection type and shape, and a settings panel hosted in
 * triTopHolder. A tool click clears every button, marks its own button, tells
 * PrideNixProject.theProject which drawing tool is active, and puts the matching lazily created
 * settings controller into triTopHolder. Clicking a button that is already selected while its
 * pop-out is closed deselects the tool instead. The last chosen shape and selection tool are
 * remembered so those buttons reopen the same tool. The project reads fill tolerance, line width
 * and fill mode back through delegates this control attaches whenever SetProjectDelegates fires.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using LorriBex;
using ZuiOSLib;
using PrideNix.Dialogs;
using PrideNix.Controls.DrawingTab;

namespace PrideNix.Controls
{
    /// <summary>
    /// Interaction logic for IxbeRixTab.xaml
    /// </summary>
    public partial class IxbeRixTab : UserControl
    {
        private CapturedImageTabs.ZuSelectionTypes vcSelectionTypes;
        /// <summary>
        /// Backing fields for the lazily created settings controllers exposed by the properties in
        /// the ShowControllers region; each is built on first access and then reused.
        /// </summary>
        private ZuShapeSettings _vcShapeSettings;
        private CapturedImageTabs.ZuBrushSettings _vcBrushSettings;
        private CapturedImageTabs.ZuSelectionToolSettings _vcSelectionToolSettings;
        private ZuFillSettings _vcFillSettings;

        /// <summary>
        /// Shape used by btnShape_Click until the user picks another one from the shape pop-out.
        /// </summary>
        PrideNixProject.DrawingShapes lastSelectedShape = PrideNixProject.DrawingShapes.Rectangle;
        /// <summary>
        /// Selection tool used by SelectSelectionTool until ShowSelectionSettings records a
        /// different one.
        /// </summary>
        PrideNixProject.DrawingTools lastSelectedSelectionTool = PrideNixProject.DrawingTools.RectangularSelectionTool;

        public IxbeRixTab()
        {
            InitializeComponent();

            wholeClipActionBtn.SetWholeClipActionDisplayMode( PrideNixProject.WholeClipActionDisplayMode.WholeClip);

            // The delegates are attached to whatever theProject is when the event fires. Called
            // off the UI thread, they return fixed defaults (tolerance 50, width 1, NoFill),
            // because the WPF settings controls can only be read on their dispatcher thread.
            PrideNixProject.SetProjectDelegates += (sender, e) =>
            {
                PrideNixProject.theProject.GetFillTolerance += () => this.Dispatcher.CheckAccess() ? vcFillSettings.SliderTolerance : 50;
                PrideNixProject.theProject.GetShapeLineWidth += () => this.Dispatcher.CheckAccess() ? vcShapeSettings.LineWidth : 1;
                PrideNixProject.theProject.GetShapeFillMode += () => this.Dispatcher.CheckAccess() ? vcShapeSettings.SelectedFillMode : DrawingLayer.ShapeFillMode.NoFill;
            };

            vcSelectionTypes = new CapturedImageTabs.ZuSelectionTypes();
            // Maps the picked selection mode to a drawing tool; a mode with no case stays
            // DrawingTools.Other. ShowSelectionSettings runs last and stores the tool as
            // lastSelectedSelectionTool.
            vcSelectionTypes.ButtonPressed += (img, selectionMode) =>
            {
                var tool = PrideNixProject.DrawingTools.Other;
                switch (selectionMode)
                {
                    case DrawingSelectionMode.CircularSelection:
                        tool = PrideNixProject.DrawingTools.CircularSelectionTool;
                        break;
                    case DrawingSelectionMode.RectangularSelection:
                        tool = PrideNixProject.DrawingTools.RectangularSelectionTool;
                        break;
                    case DrawingSelectionMode.AreaSelectionByColor:
                        tool = PrideNixProject.DrawingTools.AutoColorAreaSelectionTool;
                        break;
                }

                PrideNixProject.theProject.UserSelectDrawingTool(tool);
                imgSelection.Source = img;
                btnSelection.HidePopOut();
                DeselectAllButtons();
                btnSelection.Selected = true;
                ShowSelectionSettings(tool);
            };

            btnSelection.PopOverContents = vcSelectionTypes;

            var vcShapeSelector = new ZuShapeSelector();
            // Maps the picked shape to its drawing tool; a shape with no case stays
            // DrawingTools.Other. lastSelectedShape must be set before ShowShapeSettings, which
            // reads it.
            vcShapeSelector.ButtonPressed += (img, shape) =>
            {
                var tool = PrideNixProject.DrawingTools.Other;
                switch (shape)
                {
                    case PrideNixProject.DrawingShapes.Rectangle:
                        tool = PrideNixProject.DrawingTools.Rect;
                        break;
                    case PrideNixProject.DrawingShapes.Oval:
                        tool = PrideNixProject.DrawingTools.Oval;
                        break;
                    case PrideNixProject.DrawingShapes.RightTriangle:
                        tool = PrideNixProject.DrawingTools.RightTriangle;
                        break;
                    case PrideNixProject.DrawingShapes.IsoscelesTriangle:
                        tool = PrideNixProject.DrawingTools.IsoscelesTriangle;
                        break;
                    case PrideNixProject.DrawingShapes.EquilateralTriangle:
                        tool = PrideNixProject.DrawingTools.EquilateralTriangle;
                        break;
                    case PrideNixProject.DrawingShapes.RightIsoscelesTriangle:
                        tool = PrideNixProject.DrawingTools.RightIsoscelesTriangle;
                        break;
                }
                lastSelectedShape = shape;
                PrideNixProject.theProject.UserSelectDrawingTool(tool, shape);
                ShowShapeSettings();
                imgShape.Source = img;
                btnShape.HidePopOut();
                DeselectAllButtons();
                btnShape.Selected = true;
            };

            btnShape.PopOverContents = vcShapeSelector;

            // The cast requires the root content declared in XAML to be a Grid.
            ZuHelpOverlay.SetupToolTips((Grid)this.Content);

            this.Loaded += IxbeRixTab_Loaded;
            this.Unloaded += IxbeRixTab_Unloaded;
		}

		/// <summary>
		/// Clears the active tool in the project when the tab leaves the visual tree, so no drawing
		/// tool stays selected while the tab is hidden.
		/// </summary>
		private void IxbeRixTab_Unloaded(object sender, RoutedEventArgs e)
        {
            DeselectTool();
        }

		private void IxbeRixTab_Loaded(object sender, RoutedEventArgs e)
        {
			EnableControls();
		}

        /// <summary>
        /// Enables every tool button only when the project is not playing, is not showing low-res
        /// images, and the active frame is either absent or has LockedImageAccess set to false;
        /// otherwise it deselects the tool and disables all six buttons.
        /// </summary>
        private void EnableControls()
        {
            // Does nothing before Loaded; the Loaded handler calls this method again once the
            // control is in the tree.
            if (!this.IsLoaded) return;

			if (!PrideNixProject.theProject.IsPlaying && !PrideNixProject.theProject.ShouldDisplayLowResImages)
            {
                if (PrideNixProject.theProject.ActivePlaybackFrame == null || PrideNixProject.theProject.ActivePlaybackFrame.LockedImageAccess == false)
				{
					btnRubber.IsEnabled = true;
					btnBrush.IsEnabled = true;
					btnSelection.IsEnabled = true;
					btnFill.IsEnabled = true;
					btnSprite.IsEnabled = true;
					btnShape.IsEnabled = true;
					return; // successful
				}
			}

			// Deselecting before disabling keeps the project from holding a tool whose button can
			// no longer be clicked.
			DeselectTool();
			btnRubber.IsEnabled = false;
			btnBrush.IsEnabled = false;
			btnSelection.IsEnabled = false;
			btnFill.IsEnabled = false;
			btnSprite.IsEnabled = false;
			btnShape.IsEnabled = false;
		}

		#region ShowControllers

		private ZuShapeSettings vcShapeSettings
		{
            get
            {
                if (_vcShapeSettings == null)
                    _vcShapeSettings = new ZuShapeSettings();
                return _vcShapeSettings;
            }
		}

		/// <summary>
		/// The Loaded handler is removed and then added on every access, so repeated reads of this
		/// property leave exactly one subscription.
		/// </summary>
		private CapturedImageTabs.ZuBrushSettings vcBrushSettings
		{
            get
            {
                if (_vcBrushSettings == null)
                    _vcBrushSettings = new CapturedImageTabs.ZuBrushSettings(false);

                _vcBrushSettings.Loaded -= _vcBrushSettings_Loaded;
                _vcBrushSettings.Loaded += _vcBrushSettings_Loaded;

                return _vcBrushSettings;
            }
		}

        /// <summary>
        /// Reloads the stored brush settings each time the controller enters the visual tree.
        /// </summary>
        void _vcBrushSettings_Loaded(object sender, RoutedEventArgs e)
        {
            _vcBrushSettings.LoadCurrentBrushSettings();
        }

        private CapturedImageTabs.ZuSelectionToolSettings vcSelectionToolSettings
		{
            get
            {
                if (_vcSelectionToolSettings == null)
                    _vcSelectionToolSettings = new CapturedImageTabs.ZuSelectionToolSettings();
                return _vcSelectionToolSettings;

            }
		}

		private ZuFillSettings vcFillSettings
		{
            get
            {
                if (_vcFillSettings == null)
                    _vcFillSettings = new ZuFillSettings();
                return _vcFillSettings;
            }
		}

		#endregion

		#region Actions
		#region Brush

		private void btnBrush_Click(object sender, RoutedEventArgs e)
        {
            // A second click on the selected brush button while its pop-out is closed acts as a
            // toggle and turns the tool off.
            if (btnBrush.Selected && btnBrush.PopOverDisplayed == false)
            {
                DeselectTool();
                return;
            }

            DeselectAllButtons();
            btnBrush.Selected = true;
            PrideNixProject.theProject.UserSelectDrawingTool(PrideNixProject.DrawingTools.Brush);
            ShowBrushSettings(PrideNixProject.DrawingTools.Brush);
        }

        /// <summary>
        /// The same brush controller serves both the brush and the eraser; the tool argument
        /// chooses which set of settings it loads.
        /// </summary>
        private void ShowBrushSettings(PrideNixProject.DrawingTools tool)
        {
            HideShowSettingsControllers(vcBrushSettings);
            vcBrushSettings.LoadCurrentDrawingBrushSettingsSettings(tool);
            triTopHolder.Visibility = Visibility.Visible;
        }

        #endregion

        #region Shape
        private void DeselectAllButtons()
        {
            btnRubber.Selected = false;
            btnBrush.Selected = false;
            btnFill.Selected = false;
            btnShape.Selected = false;
            btnSelection.Selected = false;
            btnSprite.Selected = false;
        }

        /// <summary>
        /// The Exists check lets this run when no project is present, as it can from the Unloaded
        /// handler.
        /// </summary>
        private void DeselectTool()
        {
            DeselectAllButtons();
            if (PrideNixProject.Exists)
                PrideNixProject.theProject.UserDeselectTool();
        }

        private void btnShape_Click(object sender, RoutedEventArgs e)
        {
            if (btnShape.Selected && btnShape.PopOverDisplayed == false)
            {
                DeselectTool();
                return;
            }

            DeselectAllButtons();
            btnShape.Selected = true;
            // This shape-to-tool mapping repeats the one in the shape pop-out handler, so a new
            // shape needs a case in both places.
            var tool = PrideNixProject.DrawingTools.Other;
            switch (lastSelectedShape)
            {
                case PrideNixProject.DrawingShapes.Rectangle:
                    tool = PrideNixProject.DrawingTools.Rect;
                    break;
                case PrideNixProject.DrawingShapes.Oval:
                    tool = PrideNixProject.DrawingTools.Oval;
                    break;
                case PrideNixProject.DrawingShapes.RightTriangle:
                    tool = PrideNixProject.DrawingTools.RightTriangle;
                    break;
                case PrideNixProject.DrawingShapes.IsoscelesTriangle:
                    tool = PrideNixProject.DrawingTools.IsoscelesTriangle;
                    break;
                case PrideNixProject.DrawingShapes.EquilateralTriangle:
                    tool = PrideNixProject.DrawingTools.EquilateralTriangle;
                    break;
                case PrideNixProject.DrawingShapes.RightIsoscelesTriangle:
                    tool = PrideNixProject.DrawingTools.RightIsoscelesTriangle;
                    break;
            }
            PrideNixProject.theProject.UserSelectDrawingTool(tool, lastSelectedShape);
            ShowShapeSettings();
        }

        private void ShowShapeSettings()
        {
            HideShowSettingsControllers(vcShapeSettings);
            // The shape controller is set up with the current shape and the color picker's back
            // and fore colors.
            vcShapeSettings.SetupForShape(lastSelectedShape, simpleColorPicker.BackColor, simpleColorPicker.ForeColor);
            triTopHolder.Visibility = Visibility.Visible;
        }

        #endregion

        /// <summary>
        /// Adds the view to triTopHolder only if it is not already parented there; showing a view
        /// that is already hosted adds nothing.
        /// </summary>
        private void HideShowSettingsControllers(UserControl viewToShow)
        {
            if (viewToShow.Parent != triTopHolder)
            {
                triTopHolder.AddSubView(viewToShow);
            }
        }
        #region Rubber

        private void btnRubber_Click(object sender, RoutedEventArgs e)
        {
            if (btnRubber.Selected && btnRubber.PopOverDisplayed == false)
            {
                DeselectTool();
                return;
            }

            DeselectAllButtons();
            btnRubber.Selected = true;
            PrideNixProject.theProject.UserSelectDrawingTool(PrideNixProject.DrawingTools.Eraser);
            ShowBrushSettings(PrideNixProject.DrawingTools.Eraser);
        }
        #endregion

        #region Selection

        private void btnSelection_Click(object sender, RoutedEventArgs e)
        {
            SelectSelectionTool();
        }

        /// <summary>
        /// forceOn skips the toggle-off branch, so the selection tool ends up active even when its
        /// button is already selected.
        /// </summary>
        private void SelectSelectionTool( bool forceOn = false)
        {
            if (btnSelection.Selected && btnSelection.PopOverDisplayed == false && !forceOn)
            {
                DeselectTool();
                return;
            }

            DeselectAllButtons();
            btnSelection.Selected = true;
            // lastSelectedSelectionTool is passed to both calls unchanged, because
            // ShowSelectionSettings stores back the same value.
            ShowSelectionSettings(lastSelectedSelectionTool);
            PrideNixProject.theProject.UserSelectDrawingTool(lastSelectedSelectionTool);
        }

        private void ShowSelectionSettings(PrideNixProject.DrawingTools tool)
        {
            HideShowSettingsControllers(vcSelectionToolSettings);
            lastSelectedSelectionTool = tool;
            var mode = DrawingSelectionMode.Unknown;
            switch (tool)
            {
                case PrideNixProject.DrawingTools.CircularSelectionTool:
                    mode = DrawingSelectionMode.CircularSelection;
                    break;
                case PrideNixProject.DrawingTools.RectangularSelectionTool:
                    mode = DrawingSelectionMode.RectangularSelection;
                    break;
                case PrideNixProject.DrawingTools.AutoColorAreaSelectionTool:
                    mode = DrawingSelectionMode.AreaSelectionByColor;
                    break;
            }
            vcSelectionToolSettings.LoadCurrentSettings(mode);
            triTopHolder.Visibility = Visibility.Visible;
        }

        #endregion

        #region Fill
        private void btnFill_Click(object sender, RoutedEventArgs e)
        {
            if (btnFill.Selected && btnFill.PopOverDisplayed == false)
            {
                DeselectTool();
                return;
            }

            DeselectAllButtons();
            btnFill.Selected = true;
            ShowFillSettings();
			PrideNixProject.theProject.UserSelectDrawingTool(PrideNixProject.DrawingTools.FillBucket);
        }

        private void ShowFillSettings()
        {
            HideShowSettingsControllers(vcFillSettings);
            triTopHolder.Visibility = Visibility.Visible;
        }

        #endregion

        #region Sprite

        private void btnSprite_Click(object sender, RoutedEventArgs e)
        {
            // Once a sprite file is chosen, the selection tool is forced on and the image is then
            // imported into the project as a selection.
            Import(ZuImportMedia.ImportImageVideoLocations.PrideNixSprites, (filename) =>
            {
                SelectSelectionTool(true);
                PrideNixProject.theProject.UserImportSelectionImage(filename);
            });
        }

        /// <summary>
        /// Opens the media picker in a non-modal ZuAlertView and returns at once; the callback runs
        /// from the window's Closed event, and only when at least one filename was chosen. It
        /// receives the single Filename value, and a null callback is skipped.
        /// </summary>
        private void Import(ZuImportMedia.ImportImageVideoLocations baseLocation, Action<string> fileChosenAction)
		{
			ZuImportMedia ucImportMedia = new ZuImportMedia(baseLocation, false, null);
            var win = new ZuAlertView("", ucImportMedia, ZuAlertView.AlertButtons.None, ZuAlertView.DialogPosition.CenterScreen, false, true);
            win.Closed += (sender, e) =>
            {
                if (ucImportMedia.Filenames != null && ucImportMedia.Filenames.Length > 0)
                {
                    if (fileChosenAction != null)
						fileChosenAction(ucImportMedia.Filename);
                }
            };
            win.Show();
		}

        #endregion
        #endregion

        private void btnApplyToWholeClip_Click( object sender, RoutedEventArgs e)
        {
            PrideNixProject.theProject.ApplyLastWholeClipActionToCurrentClip();
        }

        private void btnCopyToNextFrame_Click(object sender, RoutedEventArgs e)
        {
            PrideNixProject.theProject.UserCopyDrawingLayerToNextFrame();
        }
    }
}
