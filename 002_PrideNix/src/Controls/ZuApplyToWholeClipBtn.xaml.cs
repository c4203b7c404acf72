/*
 * Wraps one button that either starts applying the project's last whole-clip action to the current
 * clip or cancels one already running, switching between a green idle look and a red working look
 * with cancel images. The button is enabled only while a whole-clip action is underway or when the
 * project's LastWholeClipActionDisplayMode equals the mode given through
 * SetWholeClipActionDisplayMode; this same test runs on load, on mode change and on the project's
 * pending/no-action events. Handlers for project events are attached when PrideNixProject raises
 * SetProjectDelegates. Work triggered by project events is pushed onto the control's thread with
 * Dispatcher.Invoke.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using PrideNix.Properties;
using ZuiOSLib;

namespace PrideNix.Controls
{
	/// <summary>
	/// Interaction logic for ZuApplyToWholeClipBtn.xaml
	/// This button's meaning varies depending on the action context.  
	/// It determines the context by studying prideNixProject and it's own member, 
	/// currentDisplayMode
	/// </summary>
	public partial class ZuApplyToWholeClipBtn : UserControl
	{
		/// <summary>
		/// The context this instance stands for; it keeps its default value until
		/// SetWholeClipActionDisplayMode is called.
		/// </summary>
		ZuiOSLib.PrideNixProject.WholeClipActionDisplayMode currentDisplayMode;

		public ZuApplyToWholeClipBtn()
		{
			InitializeComponent();
			btnApplyToWholeClip.Click += BtnApplyToWholeClip_Click;
			// Project-level events are subscribed only inside this handler, so they are attached
			// each time the static SetProjectDelegates event is raised.
			PrideNixProject.SetProjectDelegates += PrideNixProject_SetProjectDelegates;
			this.Loaded += ZuApplyToWholeClipBtn_Loaded;
			btnApplyToWholeClip.IsEnabledChanged += BtnApplyToWholeClip_IsEnabledChanged;

			// For any non-default culture the left image is replaced with the flipped variant
			// supplied by LocalizeTools.
			if (!ZuiOSLib.LocalizeTools.IsDefaultCulture)
				imgApplyToWholeClipLeft.Source = ZuiOSLib.LocalizeTools.GetImage<BitmapImage>("applytowholeclipFlip.png");

		}

		private void BtnApplyToWholeClip_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			UpdateOverDisplay();
		}

		/// <summary>
		/// Shows the left image only when the button is enabled and Visible and the cancel images
		/// are not showing, so it is hidden in working mode. Changes to the button's Visibility
		/// alone do not call this.
		/// </summary>
		private void UpdateOverDisplay()
		{
			if (btnApplyToWholeClip.IsEnabled && btnApplyToWholeClip.Visibility == Visibility.Visible)
			{
				if (multiEditCancelImages.Visibility == System.Windows.Visibility.Visible)
				{
					imgApplyToWholeClipLeft.Visibility = System.Windows.Visibility.Hidden;
				}
				else
				{
					imgApplyToWholeClipLeft.Visibility = Visibility.Visible;
				}
			}
			else
			{
				imgApplyToWholeClipLeft.Visibility = System.Windows.Visibility.Hidden;
			}
		}

		/// <summary>
		/// Example: project's last mode is A, this control's mode is B, nothing running gives
		/// disabled; once any action is underway it is enabled so it can cancel. The null check
		/// covers calls before the button exists.
		/// </summary>
		public void SetWholeClipActionDisplayMode(ZuiOSLib.PrideNixProject.WholeClipActionDisplayMode displayMode)
		{
			currentDisplayMode = displayMode;
			if (btnApplyToWholeClip != null && PrideNixProject.Exists)
			{
				btnApplyToWholeClip.IsEnabled = (PrideNixProject.theProject.WholeClipProcessingActionIsUnderway || PrideNixProject.theProject.LastWholeClipActionDisplayMode == currentDisplayMode);
			}
		   
		}


		/// <summary>
		/// Picks the working or waiting look from whether an action is underway, then applies the
		/// same enable rule as SetWholeClipActionDisplayMode in branch form.
		/// </summary>
		void ZuApplyToWholeClipBtn_Loaded(object sender, RoutedEventArgs e)
		{
			if (PrideNixProject.Exists)
			{
				if (PrideNixProject.theProject.WholeClipProcessingActionIsUnderway)
				{
					DisplayWorkingMode();
				}
				else
				{
					DisplayWaitingForClick();
				}

				if (PrideNixProject.theProject.LastWholeClipActionDisplayMode == currentDisplayMode)
				{
					btnApplyToWholeClip.IsEnabled = true;
				}
				else
				{
					btnApplyToWholeClip.IsEnabled = PrideNixProject.theProject.WholeClipProcessingActionIsUnderway;
				}
			}
		}
   
		void PrideNixProject_SetProjectDelegates(object sender, EventArgs e)
		{
			// Visibility follows DisplayCapturedImageApplyToWholeClipButton only while not
			// playing; frame changes during playback leave it as it was.
			PrideNixProject.theProject.CurrentFrameChanged += () =>
			{
				if (PrideNixProject.theProject.IsPlaying == false)
				{
					this.Dispatcher.Invoke( () =>
					{
						if (PrideNixProject.theProject.DisplayCapturedImageApplyToWholeClipButton == true)
						{
							btnApplyToWholeClip.Visibility = Visibility.Visible;
						}
						else
						{
							btnApplyToWholeClip.Visibility = Visibility.Hidden;
						}

					});
				}
			};
			PrideNixProject.theProject.WholeClipProcessingActionFinished += TheProject_WholeClipProcessingActionFinished;
			PrideNixProject.theProject.PendingWholeClipActionExists += TheProject_PendingWholeClipActionExists;
			PrideNixProject.theProject.NoWholeClipActionExists += TheProject_NoWholeClipActionExists;
		}

		/// <summary>
		/// Recomputes enabling with the shared rule whenever the project reports no whole-clip
		/// action.
		/// </summary>
		private void TheProject_NoWholeClipActionExists(object sender, EventArgs e)
		{
			this.Dispatcher.Invoke(()=>
				{
			btnApplyToWholeClip.IsEnabled = (PrideNixProject.theProject.WholeClipProcessingActionIsUnderway || PrideNixProject.theProject.LastWholeClipActionDisplayMode == currentDisplayMode);
				});
		}

		private void TheProject_PendingWholeClipActionExists(object sender, EventArgs e)
		{
			this.Dispatcher.Invoke(() =>
				{
			btnApplyToWholeClip.IsEnabled = (PrideNixProject.theProject.WholeClipProcessingActionIsUnderway || PrideNixProject.theProject.LastWholeClipActionDisplayMode == currentDisplayMode);
				});
		}


		void TheProject_WholeClipProcessingActionFinished(object sender, EventArgs e)
		{
			this.Dispatcher.Invoke(() =>
			   {
				   DisplayWaitingForClick();
			   });
		}

		/// <summary>
		/// When idle, the working look is shown only if ApplyLastWholeClipActionToCurrentClip
		/// returns true; a false return changes nothing. When running, cancel is requested and the
		/// idle look returns only when WholeClipProcessingActionFinished fires. UpdateOverDisplay
		/// runs last because the cancel images may change without IsEnabled changing.
		/// </summary>
		private void BtnApplyToWholeClip_Click(object sender, RoutedEventArgs e)
		{
			if (PrideNixProject.theProject.WholeClipProcessingActionIsUnderway == false)
			{
				// if the operation succeeded start here
				if (PrideNixProject.theProject.ApplyLastWholeClipActionToCurrentClip())
				{
					imgApplyToWholeClip.Visibility = Visibility.Hidden;
					DisplayWorkingMode();
				}
			}
			else
			{
				PrideNixProject.theProject.CancelWholeClipProcessingAsync();
			}

			UpdateOverDisplay();
			
		}

		void DisplayWaitingForClick()
		{
			colMultiEdit.Color = (Color)(ColorConverter.ConvertFromString("#FF05EA05"));
			multiEditCancelImages.Visibility = Visibility.Hidden;
			imgApplyToWholeClip.Visibility = Visibility.Visible;
			
		}
	
		void DisplayWorkingMode()
		{
			colMultiEdit.Color = Colors.Red;
			imgApplyToWholeClip.Visibility = Visibility.Hidden;
			multiEditCancelImages.Visibility = Visibility.Visible;
		}
	}
}
