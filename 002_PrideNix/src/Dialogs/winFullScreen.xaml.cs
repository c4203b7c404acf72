/*
 * A full-screen window that hosts film views and forwards its buttons and keys to the shared
 * PrideNixProject.theProject. Playback start and stop events hide and show the control panels, and
 * a left click on the film area toggles them. Escape closes the window. Other released keys are
 * looked up in the project's shortcut table by the key name's first character, the key code,
 * Shift, Ctrl and the current mode, and a match runs its action.
 */
using System;
using System.Windows;
using System.Windows.Input;
using ZuiOSLib;

namespace PrideNix.Dialogs
{
	/// <summary>
	/// Interaction logic for winFullScreen.xaml
	/// </summary>
	public partial class winFullScreen
	{
		/// <summary>
		/// Toggle state flipped by each left press on the film area.
		/// </summary>
		bool ctrlVis = true;

		public winFullScreen()
		{
			InitializeComponent();

			// hide the controls while playback runs
			PrideNixProject.theProject.PlayBackStarted += () => HideControls( false );
			PrideNixProject.theProject.PlayBackStopped += () => HideControls( true );
		}

		protected override void OnPreviewKeyDown( KeyEventArgs e )
		{
			base.OnPreviewKeyDown( e );
		}

		protected override void OnPreviewKeyUp( KeyEventArgs e )
		{
			// Escape is handled first and never reaches the shortcut lookup.
			if( e.Key == Key.Escape )
			{
				Close();
				return;
			}
			if( PrideNixProject.theProject == null )
				return;
			// The character is the first letter of the lowercased key name, e.g. Key.A gives 'a'
			// and Key.D1 gives 'd'.
			ZuShortCutKey sck = PrideNixProject.theProject.TheInterfaceSettings.ShortCutKeys.FindKey( e.Key.ToString().ToLower()[0], (int)e.Key, ( Keyboard.Modifiers & ModifierKeys.Shift ) == ModifierKeys.Shift, ( Keyboard.Modifiers & ModifierKeys.Control ) == ModifierKeys.Control, PrideNixProject.theProject.CurrentShortCutKeyMode );
			if( sck != null )
				PrideNixProject.theProject.CarryOutKeyDownAction( sck );
			base.OnPreviewKeyUp( e );
		}

		private void btnCapture_Click( object sender, RoutedEventArgs e )
		{
			PrideNixProject.theProject.UserCaptureNewImage( 1 );
		}

		private void btnDeleteFrame_Click( object sender, RoutedEventArgs e )
		{
			PrideNixProject.theProject.UserDeleteCurrentFrame();
		}

		private void btnPlay_Click( object sender, RoutedEventArgs e )
		{
			PrideNixProject.theProject.UserTogglePlay( PrideNixProject.PlayButton.Forwards );
		}

		private void btnStepForward_Click( object sender, RoutedEventArgs e )
		{
			PrideNixProject.theProject.UserStepForward();
		}

		private void btnJumpToEnd_Click( object sender, RoutedEventArgs e )
		{
			PrideNixProject.theProject.UserStopAtLastFrame();
		}

		private void btnStepBackwards_Click( object sender, RoutedEventArgs e )
		{
			PrideNixProject.theProject.UserStepBackwards();
		}

		private void btnJumpToStart_Click( object sender, RoutedEventArgs e )
		{
			PrideNixProject.theProject.UserStopAtFirstFrame();
		}

		private void btnExit_Click( object sender, RoutedEventArgs e )
		{
			Close();
		}

		private void Grid_MouseDown( object sender, MouseButtonEventArgs e )
		{
		}

		private void Window_MouseDown( object sender, MouseButtonEventArgs e )
		{
		}

		private void Window_PreviewMouseLeftButtonDown( object sender, MouseButtonEventArgs e )
		{
		}

		/// <summary>
		/// True shows the panels; false uses Hidden, which keeps their layout space.
		/// </summary>
		private void HideControls(bool ctrlVis)
		{
			Visibility v = ctrlVis ? Visibility.Visible : Visibility.Hidden;

			playControls.Visibility = v;
			captureControls.Visibility = v;
			exitControls.Visibility = v;
		}

		public void AddFilmView( PrideNix.Controls.ZuFilmView filmView )
		{
			filmViewHolder.Children.Add( filmView );
		}

		public void RemoveFilmView( PrideNix.Controls.ZuFilmView filmView )
		{
			filmViewHolder.Children.Remove( filmView );
		}

		/// <summary>
		/// The Preview event runs before child elements handle the press.
		/// </summary>
		private void filmViewHolder_PreviewMouseLeftButtonDown( object sender, MouseButtonEventArgs e )
		{
			ctrlVis = !ctrlVis;
			HideControls( ctrlVis );
		}
	}
}
