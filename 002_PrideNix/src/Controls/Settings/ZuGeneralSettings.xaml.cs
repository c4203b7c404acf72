/*
 * Shows the general settings page in a dialog. It loads the shared interface settings into
 * aspect-ratio, frame-size, autosave, playback and display controls, and writes them back when the
 * hosting alert window's OK button is clicked. The constructor fills the fixed lists and calls
 * Init. The Loaded handler then hooks Save and calls LoadSettings, so the values only appear once
 * the control is in a window. Aspect-ratio edits rebuild the two frame-size combos, whose "W x H"
 * captions are parsed back into sizes on save.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using LorriBex;

namespace PrideNix.Controls.Settings
{
    /// <summary>
    /// Interaction logic for ZuGeneralSettings.xaml
    /// </summary>
    public partial class ZuGeneralSettings : UserControl
    {
        /// <summary>
        /// Control height used when the extra options are shown; SIMPLEHEIGHT is used when they are
        /// collapsed.
        /// </summary>
        const int STANDARD_HEIGHT = 500;
        const int SIMPLEHEIGHT = 360;
        /// <summary>
        /// Frame heights offered in the drawing-size combo. Each width is derived from the current
        /// aspect ratio, and index 1 (480) is the fallback selection.
        /// </summary>
        int[] drawingFrameHeights=new int[] { 240, 480, 600, 720, 1080 };
        /// <summary>
        /// Frame heights offered in the preview-size combo; index 1 (240) is the fallback
        /// selection.
        /// </summary>
        int[] previewFrameHeights = new int[] { 160, 240, 480, 600,720 };


        /// <summary>
        /// Only builds the XAML, without filling the lists or hooking Loaded, so a control made
        /// this way never loads or saves settings.
        /// </summary>
        public ZuGeneralSettings()
        {
            InitializeComponent();
        }

        public ZuGeneralSettings(SettingsPages page,bool simpleMode = false)
        {
            InitializeComponent();
            Loaded += ZuGeneralSettings_Loaded;

            // Adds one caption per enum name and casts the loop index to the enum, so combo index
            // i stands for enum value i. LoadSettings and Save rely on that mapping.
            for (int i = 0; i < Enum.GetNames(typeof(ZuiOSLib.InterfaceSettings.DisplayLiveVideoMode)).Length; i++)
            {
                cbShowLiveVideo.Items.Add(ZuiOSLib.InterfaceSettings.LiveVideoModeTostring((ZuiOSLib.InterfaceSettings.DisplayLiveVideoMode)i));
            }
            psGreenButton.Setup(new ZuiOSLib.PlayButtonAction());
            this.VerticalAlignment = VerticalAlignment.Top;
            Init(page, simpleMode);
        }

        public void Init (SettingsPages page,bool simpleMode = false)
        {
            // The SettingsPages value is used directly as the tab index, so the enum order has to
            // follow the tab order.
            tabControl.SelectedIndex = (int)page;
            // Replaces the captions of the first three existing entries in place, so the combo
            // must already hold them. The indices 0, 1 and 2 are the cases handled in
            // UpdateARControls and LoadAspectRatio.
            cbAspectRatio.Items[0] = ZuiOSLib.LC.gs("_Standard_(4_3)");
            cbAspectRatio.Items[1] = ZuiOSLib.LC.gs("_Widescreen_(16_9)");
            cbAspectRatio.Items[2] = ZuiOSLib.LC.gs("Custom");
            cbNonConformingImages.Items.Clear();
            // Items are added in the order Letterbox, PillarBox, Crop, and Save casts the selected
            // index straight back to ResizeImageMode, so this order must match the enum's numeric
            // values.
            cbNonConformingImages.Items.Add(ZuiOSLib.LC.gs(Enum.GetName(typeof(ZuGraphics.ZuImageTools.ResizeImageMode), ZuGraphics.ZuImageTools.ResizeImageMode.Letterbox)));
            cbNonConformingImages.Items.Add(ZuiOSLib.LC.gs(Enum.GetName(typeof(ZuGraphics.ZuImageTools.ResizeImageMode), ZuGraphics.ZuImageTools.ResizeImageMode.PillarBox)));
            cbNonConformingImages.Items.Add(ZuiOSLib.LC.gs(Enum.GetName(typeof(ZuGraphics.ZuImageTools.ResizeImageMode), ZuGraphics.ZuImageTools.ResizeImageMode.Crop)));
            // Simple mode collapses the expander and hides the camera tabs. Hidden, unlike
            // Collapsed, keeps their layout space, and the height is fixed to the smaller
            // constant.
            if (simpleMode)
            {
                expMoreOptions.IsExpanded = false;
                expMoreOptions.Header = ZuiOSLib.LC.gs("_More_options");
                this.Height = SIMPLEHEIGHT;
                camSettings.tabControl.Visibility = Visibility.Hidden;
            }
            else
            {
                expMoreOptions.IsExpanded = true;
                expMoreOptions.Header = ZuiOSLib.LC.gs("_Less_options");
                this.Height = STANDARD_HEIGHT;
                camSettings.tabControl.Visibility = Visibility.Visible;
            }
        }

        private void ZuGeneralSettings_Loaded(object sender, RoutedEventArgs e)
        {
            // add a save function to the OK button
            var alertWindow = Window.GetWindow(this) as Dialogs.ZuAlertView;
            // Save runs on every OK click of the hosting ZuAlertView. The cast result is not
            // checked, so the control must be hosted in that dialog type.
            alertWindow.OKBtnClicked += (object ss, System.ComponentModel.CancelEventArgs ee) => { Save(); };

            LoadSettings();
        }


        /// <summary>
        /// Syncs enabled state and text of the aspect-ratio inputs. Manual mode with a preset
        /// writes 4:3 or 16:9 and locks the boxes. Custom unlocks them and keeps their text.
        /// Auto-detect disables the combo and both boxes.
        /// </summary>
        private void UpdateARControls()
        {
            if(rbManualAspectRatio.IsChecked == true)
            {
                cbAspectRatio.IsEnabled = true;
                switch(cbAspectRatio.SelectedIndex)
                {
                    case 0:
                        // The text is set before the boxes are disabled. If they are still enabled
                        // from Custom, their TextChanged handlers rebuild the lists from the
                        // half-updated values, and cbAspectRatio_SelectionChanged then recomputes
                        // them.
                        tbARWidth.Text = "4";
                        tbARHeight.Text = "3";
                        tbARWidth.IsEnabled = false;
                        tbARHeight.IsEnabled = false;
                        break;
                    case 1:
                        tbARWidth.Text = "16";
                        tbARHeight.Text = "9";
                        tbARWidth.IsEnabled = false;
                        tbARHeight.IsEnabled = false;
                        break;
                    case 2:
                        tbARWidth.IsEnabled = true;
                        tbARHeight.IsEnabled = true;
                        break;
                }
            }
            else
            {
                cbAspectRatio.IsEnabled = false;
                tbARWidth.IsEnabled = false;
                tbARHeight.IsEnabled = false;
            }
        }

        private void cbAspectRatio_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateARControls();
            // The combo is only enabled in manual mode, so in auto-detect mode a selection change
            // leaves the frame lists alone.
            if (cbAspectRatio.IsEnabled)
            {
                UpdateFrameSizes();
            }
        }

        /// <summary>
        /// Read through the project singleton on every access, so it always reflects the current
        /// project's settings object.
        /// </summary>
        ZuiOSLib.InterfaceSettings theInterfaceSettings { get { return ZuiOSLib.PrideNixProject.theProject.TheInterfaceSettings; } }

        /// <summary>
        /// Builds the ratio as height over width from the text boxes; for example 16 and 9 give
        /// 0.5625. The preview list is only rebuilt when the selected preview size does not already
        /// fit that ratio. For example, 320 x 240 under 4:3 gives 320*0.75 = 240 and is kept. The
        /// drawing list is always rebuilt.
        /// </summary>
        private void UpdateFrameSizes()
        {
            double ar = theInterfaceSettings.AspectRatioHeight;
            double.TryParse(tbARHeight.Text, out ar);
            double arW = theInterfaceSettings.AspectRatioWidth;
            double.TryParse(tbARWidth.Text, out arW);
            double ratio = ar / arW;
            ZuGraphics.SizeF currentSize= GetPreviewFrameSizeFromCombo();
            if ((int)(currentSize.Width * ratio) != currentSize.Height)
            {
                LoadPreviewFrameSizes(ratio);
            }
            LoadDrawingFrameSizes(ratio);
        }

        /// <summary>
        /// Fills the preview combo with "W x H" entries. Each width is the height divided by the
        /// ratio and truncated. For example, 240 at 0.5625 gives 426.67, shown as 426 x 240. The
        /// entry whose height matches the stored preview height is selected.
        /// </summary>
        private void LoadPreviewFrameSizes(double ar)
        {
            cbFrameSize.Items.Clear();
            for (int i = 0; i < previewFrameHeights.Length; i++)
            {
                cbFrameSize.Items.Add(((int)(previewFrameHeights[i] / ar)).ToString()+" x "+ previewFrameHeights[i].ToString());
                if (previewFrameHeights[i] == theInterfaceSettings.PreviewFrameSize.Height)
                    cbFrameSize.SelectedIndex = i;
            }
            // Clearing the items drops the selection to -1, so when no height matched, the second
            // entry is chosen.
            if (cbFrameSize.SelectedIndex == -1)
                cbFrameSize.SelectedIndex = 1;
        }

        private void LoadDrawingFrameSizes(double ar)
        {
            cbDrawingFrameSize.Items.Clear();
            for (int i = 0; i < drawingFrameHeights.Length; i++)
            {
                cbDrawingFrameSize.Items.Add(((int)(drawingFrameHeights[i] / ar)).ToString() + " x " + drawingFrameHeights[i].ToString());
                if (drawingFrameHeights[i] == theInterfaceSettings.DrawingFrameSize.Height)
                    cbDrawingFrameSize.SelectedIndex = i;
            }
            if (cbDrawingFrameSize.SelectedIndex == -1)
                cbDrawingFrameSize.SelectedIndex = 1;
        }

        private ZuGraphics.SizeF GetPreviewFrameSizeFromCombo()
        {
            return GetFrameSizeFromComobo(cbFrameSize);
        }

        private ZuGraphics.SizeF GetDrawingFrameSizeFromCombo()
        {
            return GetFrameSizeFromComobo(cbDrawingFrameSize);
        }

        /// <summary>
        /// Splits the caption on 'x' and parses both halves as integers. For example, "426 x 240"
        /// gives 426 by 240. Any parse failure is logged and 320 x 240 is returned instead.
        /// </summary>
        private ZuGraphics.SizeF GetFrameSizeFromComobo (ComboBox cb)
        {
            try
            {
                string ss = cb.SelectedItem.ToString();
                var xx = ss.Split('x');

                int width = int.Parse(xx[0].Trim());
                int height = int.Parse(xx[1].Trim());
                var ret = new ZuGraphics.SizeF(width, height);
                return ret;
            }
            catch (Exception e)
            {
                ZuiOSLib.ErrorLog.LogError(e, "GetPreviewFrameSizeFromCombo: " + cb.SelectedItem.ToString());
                return new ZuGraphics.SizeF(320, 240);
            }

        }


        /// <summary>
        /// Selects the preview entry whose caption equals the size written as "W x H", falling back
        /// to the first entry when none matches.
        /// </summary>
        private void SetComboFromSize(ZuGraphics.SizeF FrmSize)
        {
            string ss = FrmSize.Width + " x " + FrmSize.Height;
            for (int i = 0; i < cbFrameSize.Items.Count; i++)
            {
                if (cbFrameSize.Items[i].ToString() == ss)
                {
                    cbFrameSize.SelectedIndex = i;
                    return;
                }
            }
            cbFrameSize.SelectedIndex = 0;
        }



        /// <summary>
        /// Copies the stored settings into the controls. The frame lists are loaded before the
        /// aspect ratio because LoadAspectRatio may change the combo selection, which rebuilds
        /// them.
        /// </summary>
        private void LoadSettings()
        {
            LoadPreviewFrameSizes(theInterfaceSettings.ProjectFrameRatio);
            LoadDrawingFrameSizes(theInterfaceSettings.ProjectFrameRatio);
            LoadAspectRatio();
            chkAutoSaveAtInterval.IsChecked = theInterfaceSettings.AutosaveProjectAtInterval;
            chkAutoSaveOnChange.IsChecked = theInterfaceSettings.AutoSaveProjectOnChange;
            // The minutes box is only editable while interval autosave is checked; the Checked
            // handlers below keep it that way.
            tbAutoSaveMins.IsEnabled = chkAutoSaveAtInterval.IsChecked.Value;

            tbAutoSaveMins.Text = theInterfaceSettings.AutosaveFrequencyMins.ToString();
            chkDrawPlayCursor.IsChecked = theInterfaceSettings.DrawPlayCursorWhilstPlaying;
            chkAutoScrollTimeline.IsChecked = theInterfaceSettings.ScrollTimelineWhilePlaying;
            if (ZuiOSLib.PrideNixProject.theProject != null)
                colBtnBackgroundColour.SelectedColor = ZuiOSLib.PrideNixProject.theProject.DefaultBackgroundColour.BaseColor;
            cbShowLiveVideo.SelectedIndex = (int)theInterfaceSettings.LiveVideoMode;
            cbNonConformingImages.SelectedIndex = (int)theInterfaceSettings.NonConformingImagesMode;
            psGreenButton.Setup(theInterfaceSettings.GreenPlackBackButtonAction);
            chkLoop.IsChecked = theInterfaceSettings.LoopPlayback;
            tbLoopPause.Value = theInterfaceSettings.PauseBeforeLoopSeconds;
        }

        private void LoadAspectRatio()
        {
            tbARWidth.IsEnabled = false;
            tbARWidth.IsEnabled = false;
            // Only exact 4:3 and 16:9 map to the presets; any other stored pair selects Custom.
            if (theInterfaceSettings.AspectRatioWidth == 4 && theInterfaceSettings.AspectRatioHeight == 3)
                cbAspectRatio.SelectedIndex = 0;
            else if (theInterfaceSettings.AspectRatioWidth == 16 && theInterfaceSettings.AspectRatioHeight == 9)
                cbAspectRatio.SelectedIndex = 1;
            else
            {
                cbAspectRatio.SelectedIndex = 2;
                tbARWidth.IsEnabled = true;
                tbARWidth.IsEnabled = true;
            }
            tbARWidth.Text = theInterfaceSettings.AspectRatioWidth.ToString();
            tbARHeight.Text = theInterfaceSettings.AspectRatioHeight.ToString();

            if (theInterfaceSettings.AspectRatioMode == ZuiOSLib.InterfaceSettings.AspectRatioModes.AutoDetect)
            {
                rbAutoDetectAspectRatio.IsChecked = true;
                rbManualAspectRatio.IsChecked = false;
            }
            else
            {
                rbAutoDetectAspectRatio.IsChecked = false;
                rbManualAspectRatio.IsChecked = true;
            }
            // Radio buttons and texts are set first, so this final call decides the enabled state
            // from the loaded mode and preset.
            UpdateARControls();

        }

        private void UpdateForCustomAR()
        {
            // TextChanged can fire while the control is still being built, before settings are
            // loaded; those early edits are ignored.
            if (!IsLoaded) return;
            double arW = 0;
            double arH = 0;
            // Both boxes must parse, or the lists stay as they are, for example while one box is
            // briefly empty during typing. With 3 and 2 the ratio is 0.667, and a 240 height lists
            // as 360 x 240.
            if (double.TryParse(tbARWidth.Text, out arW) && double.TryParse(tbARHeight.Text, out arH))
            {
                double ratio = arH / arW;
                LoadPreviewFrameSizes(ratio);
                LoadDrawingFrameSizes(ratio);
            }
        }


        public void Save()
        {
            theInterfaceSettings.AutosaveProjectAtInterval = chkAutoSaveAtInterval.IsChecked.Value;
            theInterfaceSettings.AutoSaveProjectOnChange = chkAutoSaveOnChange.IsChecked.Value;
            double auto = 5;
            // Text that does not parse leaves the stored autosave interval unchanged; the initial
            // 5 is always overwritten by TryParse.
            if (!double.TryParse(tbAutoSaveMins.Text, out auto))
                auto = theInterfaceSettings.AutosaveFrequencyMins;
            theInterfaceSettings.AutosaveFrequencyMins = auto;

            theInterfaceSettings.DrawPlayCursorWhilstPlaying = chkDrawPlayCursor.IsChecked.Value;

            theInterfaceSettings.ScrollTimelineWhilePlaying = chkAutoScrollTimeline.IsChecked.Value;
            ZuiOSLib.PrideNixProject.theProject.DefaultBackgroundColour = new ZuGraphics.ZuColor(colBtnBackgroundColour.SelectedColor.Value);

            // Width and height from the boxes are handed to SetAspectRatio; text that does not
            // parse keeps the stored value for that side.
            double ar = theInterfaceSettings.AspectRatioHeight;
            if (!double.TryParse(tbARHeight.Text, out ar))
                ar = theInterfaceSettings.AspectRatioHeight;
            double arW = theInterfaceSettings.AspectRatioWidth;
            if (!double.TryParse(tbARWidth.Text, out arW))
                arW = theInterfaceSettings.AspectRatioWidth;
            theInterfaceSettings.LiveVideoMode = (ZuiOSLib.InterfaceSettings.DisplayLiveVideoMode)cbShowLiveVideo.SelectedIndex;

            var resMode=(ZuGraphics.ZuImageTools.ResizeImageMode)cbNonConformingImages.SelectedIndex;
            var prevSize = GetPreviewFrameSizeFromCombo();
            theInterfaceSettings.PreviewFrameSize = prevSize;
            theInterfaceSettings.NonConformingImagesMode = resMode;
            theInterfaceSettings.SetAspectRatio(arW, ar);
            theInterfaceSettings.DrawingFrameSize= GetDrawingFrameSizeFromCombo();
            if (rbManualAspectRatio.IsChecked == true)
                theInterfaceSettings.AspectRatioMode = ZuiOSLib.InterfaceSettings.AspectRatioModes.Manual;
            else
                theInterfaceSettings.AspectRatioMode = ZuiOSLib.InterfaceSettings.AspectRatioModes.AutoDetect;
            
            theInterfaceSettings.GreenPlackBackButtonAction = psGreenButton.GetSettings();
            theInterfaceSettings.LoopPlayback=chkLoop.IsChecked.Value;
            // An empty loop-pause box leaves the stored pause unchanged.
            if (tbLoopPause.Value.HasValue)
                theInterfaceSettings.PauseBeforeLoopSeconds = tbLoopPause.Value.Value;

            // Runs after every setting above has been written, recomputing derived clip sizes from
            // the project's current film view window size.
            var sz = ZuiOSLib.PrideNixProject.theProject.GetFilmViewWindowSize();
            ZuiOSLib.PrideNixProject.theProject.UpdateDerivedVideoClipSizes((ZuGraphics.Size)sz);
        }

        private void tbARWidth_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only reacts while the box is enabled, that is, in Custom manual mode, so preset text
            // written by UpdateARControls does not trigger a rebuild once the boxes are locked.
            if (tbARWidth.IsEnabled) UpdateForCustomAR();
        }

        private void tbARHeight_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (tbARHeight.IsEnabled) UpdateForCustomAR();
        }

        private void chkAutoSaveAtInterval_Checked(object sender, RoutedEventArgs e)
        {
            tbAutoSaveMins.IsEnabled = chkAutoSaveAtInterval.IsChecked.Value;
        }

        private void chkAutoSaveOnChange_Checked(object sender, RoutedEventArgs e)
        {
            // Reads the interval checkbox, not the on-change one, so only interval autosave
            // governs the minutes box.
            tbAutoSaveMins.IsEnabled = chkAutoSaveAtInterval.IsChecked.Value;
        }

        private void rbManualAspectRatio_Checked(object sender, RoutedEventArgs e)
        {
            UpdateARControls();
        }

        private void rbAutoDetectAspectRatio_Checked(object sender, RoutedEventArgs e)
        {
            UpdateARControls();
        }

        /// <summary>
        /// Mirrors the expanded branch of Init, growing the control and showing the camera tabs.
        /// </summary>
        private void expMoreOptions_Expanded(object sender, RoutedEventArgs e)
        {
            Height = STANDARD_HEIGHT;
            camSettings.tabControl.Visibility = Visibility.Visible;
            expMoreOptions.Header = ZuiOSLib.LC.gs("_Less_options");
        }

        private void expMoreOptions_Collapsed(object sender, RoutedEventArgs e)
        {
            Height = SIMPLEHEIGHT;
            camSettings.tabControl.Visibility = Visibility.Hidden;
            expMoreOptions.Header = ZuiOSLib.LC.gs("_More_options");
        }

        private void tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from combos inside the tabs, so the source check limits
            // this to the tab control itself. Every tab except index 1 forces the extra options
            // open.
            if(e.Source is TabControl && tabControl.SelectedIndex != 1)
            {
                expMoreOptions.IsExpanded = true;
            }
        }
    }
}
