/*
 * Hosts a caller-supplied UserControl in a titled dialog window with optional OK and Cancel
 * buttons, placed relative to an owner window. Setup wires everything together: it sets button
 * visibility, sizes the window from the control's explicit Width and Height plus padding, and
 * converts the chosen position to 96-DPI units. It also subscribes to owner moves, closing,
 * content size changes and border mouse events. Dragging the title moves the window by mouse
 * deltas, and when resizing is allowed the border path picks edges from innerBorderBounds and
 * resizes while the left button is held. OK and Cancel raise cancelable events and close the
 * window unless a handler sets Cancel.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.ComponentModel;
using System.Windows.Input;
using ZuiOSLib;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;

namespace PrideNix.Dialogs
{
	/// <summary>
	/// Interaction logic for ZuAlertView.xaml
	/// </summary>
	public partial class ZuAlertView : Window
	{
		bool allowUserResize;
		bool animateSizeChanges;
		/// <summary>
		/// The owner's last known top-left corner, used as the baseline for the delta applied on
		/// each owner move.
		/// </summary>
		Point ownerLastLoc;
		bool moveWithParent = true;
		AlertButtons curBtnState;
		/// <summary>
		/// Last mouse position during a title drag, in screen device pixels; it is replaced after
		/// each move, so every step is a small increment.
		/// </summary>
		Point initialLocation;
        private bool mouseDown;
        /// <summary>
        /// Resize frame shrunk by 25 units per side; a pointer outside it selects the edges to
        /// resize.
        /// </summary>
        private Rect innerBorderBounds;
        /// <summary>
        /// Edges being resized; recomputed only while borderPath does not hold the mouse capture,
        /// so a drag keeps the edges chosen at the press.
        /// </summary>
        ResizeState curResizeState;
        /// <summary>
        /// Distance from the press point to the bottom edge, and from the top edge to the press
        /// point, kept so the dragged edge doesn't jump to the pointer.
        /// </summary>
        double BottomOffset, TopOffset;

		public enum DialogPosition
		{
			CenterScreen,
			TopCenter,
			TopLeft,
			TopRight,
			BottomCenter,
		}

		public enum AlertButtons
		{
			None,
			Cancel,
			OK,
			OKandCancel,

		}

		/// <summary>
		/// Flags allow corners to be combined, e.g. Top | Right = 9 selects the upper-right corner.
		/// </summary>
		[Flags]
		public enum ResizeState
		{
			None = 0,
			Top = 1,
			Left = 2,
			Bottom = 4,
			Right = 8,
		}

		public ZuAlertView( string title, UserControl contents, AlertButtons btnState, DialogPosition position, Window owner, bool animateContentSizeChanges = false, bool allowUserResize = false )
		{
			InitializeComponent();
			Setup( title, contents, btnState, position, owner, animateContentSizeChanges, allowUserResize);
		}

		/// <summary>
		/// Uses the application's main window as the owner.
		/// </summary>
		public ZuAlertView( string title, UserControl contents, AlertButtons btnState, DialogPosition position = DialogPosition.CenterScreen, bool animateContentSizeChanges = false, bool allowUserResize = false )
		{
			InitializeComponent();
			Setup( title, contents, btnState, position, Application.Current.MainWindow, animateContentSizeChanges, allowUserResize );
		}

		public bool MoveWithParent
		{
			get { return moveWithParent; }
			set { moveWithParent = value; }
		}

		public void ChangeContents( UserControl contents )
		{
			setContents( contents );
		}

		public UIElement Contents
		{
			get
			{
				return contentBorder.Child;
			}
		}

		/// <summary>
		/// Puts the control into contentBorder and collapses the button row when there are no
		/// buttons, then returns the window size computed from the control.
		/// </summary>
		private Size setContents(UserControl contents)
		{
			if( contents != null )
			{
				contentBorder.Child = contents;

				// if we have no buttons, we don't need the button panel
				if( curBtnState == AlertButtons.None )
					bottomRow.Height = new GridLength( 0 );
			}

			return sizeFromContents( contents );
		}

		/// <summary>
		/// Adds 20 to the width, and 90 to the height with buttons or 70 without. A 300x200 control
		/// with OK gives 320x290; an unset (NaN) dimension stays NaN.
		/// </summary>
		private Size sizeFromContents( UserControl contents )
		{
			Size desiredSize = new Size( contents.Width, contents.Height );
			desiredSize.Width += 20;
			if( curBtnState != AlertButtons.None )
				desiredSize.Height += 90;
			else
				desiredSize.Height += 70;

			return desiredSize;
		}

		/// <summary>
		/// UpdateButtonState must run before setContents, because setContents and sizeFromContents
		/// read curBtnState. InitPosition then uses the returned size, and ownerLastLoc is taken
		/// only after Owner is set.
		/// </summary>
		void Setup(string title, UserControl contents, AlertButtons btnState, DialogPosition position, Window owner, bool aniSizeChanges, bool allowResize)
		{
			Owner = owner;
			btnCancel.Content = LC.gs( "Cancel" ); //cancel btn text needs to be brandable
			lblTitle.Content = title;
			allowUserResize = allowResize;

			if( allowResize )
				borderPath.Visibility = System.Windows.Visibility.Visible;
			else
				borderPath.Visibility = System.Windows.Visibility.Hidden;

			UpdateButtonState( btnState );
			Size desiredSize = setContents( contents );
			InitPosition( position, desiredSize );
			// Baseline for the first Owner_LocationChanged delta.
			ownerLastLoc = new Point( Owner.Left, Owner.Top );
			Owner.LocationChanged += Owner_LocationChanged;
			Closing += ZuAlertView_Closing;
			contents.SizeChanged += Contents_SizeChanged;
			animateSizeChanges = aniSizeChanges;
			borderPath.MouseDown += contentBorder_MouseDown;
			borderPath.MouseMove += contentBorder_MouseMove;
			borderPath.MouseUp += contentBorder_MouseUp;

			// Done after InitPosition, so the initial window size still comes from the control's
			// explicit dimensions; afterwards the control stretches with the window.
			if( allowUserResize )
			{
				// make all interior resizable
				contents.Width = double.NaN;
				contents.Height = double.NaN;
				contents.Margin = new Thickness( 0 );
			}
		}

		void Contents_SizeChanged( object sender, SizeChangedEventArgs e )
		{
			if (animateSizeChanges)
			{
				Size desiredSize = sizeFromContents( (UserControl)sender );
				// An unset explicit Height (NaN) gives no target height, so nothing is animated.
				if( !double.IsNaN( desiredSize.Height ) )
					AnimateHeightChange( desiredSize.Height );
			}
		}

		/// <summary>
		/// Detaches the content, because a WPF element can have only one parent, and stops
		/// following the owner before focus returns to it.
		/// </summary>
		void ZuAlertView_Closing( object sender, CancelEventArgs e )
		{
			ClearContents();
			Owner.LocationChanged -= Owner_LocationChanged;
			Owner.Focus();
		}

		public void ClearContents()
		{
			contentBorder.Child = null;
		}

		/// <summary>
		/// If the owner moves from (100,100) to (130,90), the dialog shifts by (+30,-10). The
		/// baseline is then updated so the next move is measured from there.
		/// </summary>
		void Owner_LocationChanged( object sender, EventArgs e )
		{
			if( moveWithParent )
			{
				double offsetX, offsetY;

				offsetX = Owner.Left - ownerLastLoc.X;
				offsetY = Owner.Top - ownerLastLoc.Y;

				ownerLastLoc = new Point( Owner.Left, Owner.Top );

				Left += offsetX;
				Top += offsetY;
			}
		}

		/// <summary>
		/// Builds a rectangle in owner coordinates for the chosen position, converts its corner to
		/// screen coordinates and then to 96-DPI units, and applies it to Top, Left, Width and
		/// Height.
		/// </summary>
		void InitPosition( DialogPosition position, Size desiredSize )
		{
			float ownerWidth, ownerHeight;
			Rect r = Rect.Empty;

			ownerWidth = (float)Owner.ActualWidth;
			ownerHeight = (float)Owner.ActualHeight;

			// With a 1000x800 owner and a 320x290 dialog: CenterScreen gives (340, 255); TopCenter
			// gives y = 510/4 = 127.5; TopLeft gives x = 680/8 = 85.
			switch( position )
			{
				case DialogPosition.CenterScreen :
					WindowStartupLocation = WindowStartupLocation.CenterScreen;
					r = new Rect( (ownerWidth - desiredSize.Width) / 2, (ownerHeight - desiredSize.Height) / 2, desiredSize.Width, desiredSize.Height );
					break;
				case DialogPosition.TopCenter :
					r = new Rect( ( ownerWidth - desiredSize.Width ) / 2, ( ownerHeight - desiredSize.Height ) / 4, desiredSize.Width, desiredSize.Height );
					break;
				case DialogPosition.TopLeft :
					r = new Rect( ( ownerWidth - desiredSize.Width ) / 8, ( ownerHeight - desiredSize.Height ) / 4, desiredSize.Width, desiredSize.Height );
					break;
				case DialogPosition.TopRight :
					// Mirrors TopLeft: x = 1000 - 85 - 320 = 595, so the right margin is also 85.
					r = new Rect( ownerWidth - ( ( ownerWidth - desiredSize.Width ) / 8 ) - desiredSize.Width, ( ownerHeight - desiredSize.Height ) / 4, desiredSize.Width, desiredSize.Height );
					break;
				case DialogPosition.BottomCenter :
					// Mirrors the top offset from the bottom: y = 800 - 290 - 127.5 = 382.5.
					r = new Rect( ( ownerWidth - desiredSize.Width ) / 2, ownerHeight - desiredSize.Height - ( ownerHeight - desiredSize.Height ) / 4, desiredSize.Width, desiredSize.Height );
					break;
			}

			// adjust for dpi
			Point loc = Owner.PointToScreen(new Point(r.Left, r.Top));
			// PointToScreen returns device pixels, which this scales by 96/DPI. At 144 DPI a point
			// at 600 becomes 400.
			using (System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd( IntPtr.Zero ) )
			{
				loc.X = (int)( loc.X * 96 / g.DpiX );
				loc.Y = (int)( loc.Y * 96 / g.DpiY );
			}

			Top = loc.Y;
			Left = loc.X;
			Width = r.Width;
			Height = r.Height;
		}

		/// <summary>
		/// Changes only button visibility; the window size and the button row height stay as
		/// computed at setup.
		/// </summary>
		public void ChangeButtons( AlertButtons btnState )
		{
			UpdateButtonState( btnState );
		}

		/// <summary>
		/// Records curBtnState, which the content sizing reads, then shows the buttons that match
		/// the state.
		/// </summary>
		private void UpdateButtonState( AlertButtons btnState )
		{
			curBtnState = btnState;
			switch( btnState )
			{
				case AlertButtons.Cancel :
					btnOK.Visibility = Visibility.Collapsed;
					btnCancel.Visibility = Visibility.Visible;
					break;
				case AlertButtons.OK :
					btnCancel.Visibility = Visibility.Collapsed;
					btnOK.Visibility = Visibility.Visible;
					break;
				case AlertButtons.OKandCancel :
					btnCancel.Visibility = Visibility.Visible;
					btnOK.Visibility = Visibility.Visible;
					break;
				case AlertButtons.None :
					btnCancel.Visibility = Visibility.Collapsed;
					btnOK.Visibility = Visibility.Collapsed;
					break;
			}
		}
		
		/// <summary>
		/// This event is raised when the OK button is clicked on the dialog
		/// </summary>
		public event EventHandler<CancelEventArgs> OKBtnClicked;
		/// <summary>
		/// This event is raised when the cancel button is clicked on the dialog
		/// </summary>
		public event EventHandler<CancelEventArgs> CancelBtnClicked;
		/// <summary>
		/// This event is raised when the dialog is hidden
		/// </summary>
		public event EventHandler<CancelEventArgs> OnHidden;

		/// <summary>
		/// Inside the class the event is its backing delegate, so each handler can be removed and
		/// the field assigned null.
		/// </summary>
		public void ClearOKButtonEvents()
		{
			if( OKBtnClicked != null )
			{
				Delegate[] clients = OKBtnClicked.GetInvocationList();
				foreach( Delegate d in clients )
					OKBtnClicked -= (EventHandler<CancelEventArgs>)d;
			}
			OKBtnClicked = null;
		}

		public void ClearCancelButtonEvents()
		{
			if( CancelBtnClicked != null )
			{
				Delegate[] clients = CancelBtnClicked.GetInvocationList();
				foreach( Delegate d in clients )
					CancelBtnClicked -= (EventHandler<CancelEventArgs>)d;
			}
			CancelBtnClicked = null;
		}

		public void ClearOnHiddenEvents()
		{
			if( OnHidden != null )
			{
				Delegate[] clients = OnHidden.GetInvocationList();
				foreach( Delegate d in clients )
					OnHidden -= (EventHandler<CancelEventArgs>)d;
			}
			OnHidden = null;
		}

		/// <summary>
		/// Every handler receives the same args object, and the Cancel value left after all of them
		/// run decides whether the dialog closes.
		/// </summary>
		public void OkButtonClicked()
		{
			CancelEventArgs awk = new CancelEventArgs();
			if( OKBtnClicked != null )
				OKBtnClicked( this, awk );

			if( !awk.Cancel )
				Close();
		}

		/// <summary>
		/// Records the press in screen device pixels and captures the mouse, so moves outside the
		/// title still arrive.
		/// </summary>
		private void titleHolder_MouseDown( object sender, MouseButtonEventArgs e )
		{
			initialLocation = PointToScreen( e.GetPosition( this ) );
			titleHolder.CaptureMouse();
		}

		private void titleHolder_MouseMove( object sender, MouseEventArgs e )
		{
			if( Mouse.LeftButton == MouseButtonState.Pressed )
			{
				UpdatePosition( PointToScreen( e.GetPosition( this ) ) );
			}
		}

		private void titleHolder_MouseUp( object sender, MouseButtonEventArgs e )
		{
			titleHolder.ReleaseMouseCapture();
		}

		/// <summary>
		/// Update the position of the dialog based on the position of the mouse, if it is currently dragging the
		/// dialog. Should only be called internally from the dialog, or from a container that wishes to intercept
		/// the mouse for some reason
		/// </summary>
		/// <param name="mousePos">
		/// The mouse position to base the change on
		/// </param>
		public void UpdatePosition( Point mousePos )
		{
			// Converts both the current and the previous mouse position to 96-DPI units and moves
			// the window by their difference. At 144 DPI, a 30-pixel mouse move shifts the window
			// by 20. The raw position is stored for the next step.
			Point curLoc = new Point( Left, Top );
			Point adjMousePos = mousePos;
			Point adjLoc = initialLocation;

			// adjust for dpi
			using (System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd( IntPtr.Zero ) )
			{
				adjMousePos.X = (int)( adjMousePos.X / g.DpiX * 96 );
				adjMousePos.Y = (int)( adjMousePos.Y / g.DpiY * 96 );
				adjLoc.X = (int)( adjLoc.X / g.DpiX * 96 );
				adjLoc.Y = (int)( adjLoc.Y / g.DpiY * 96 );
			}

			curLoc.X = adjMousePos.X - adjLoc.X;
			curLoc.Y = adjMousePos.Y - adjLoc.Y;

			Top += curLoc.Y;
			Left += curLoc.X;

			initialLocation = mousePos;
		}

		private void btnOK_Click( object sender, RoutedEventArgs e )
		{
			OkButtonClicked();
		}

		private void btnCancel_Click( object sender, RoutedEventArgs e )
		{
			CancelEventArgs awk = new CancelEventArgs();
			if( CancelBtnClicked != null )
        		CancelBtnClicked( this, awk );

			if( !awk.Cancel )
				Close();
		}

		public void AnimateHeightChange( double newHeight )
		{
			AnimateWindowHeight( this, newHeight );
		}

		public void AnimateWidthChange( double newWidth )
		{
			AnimateWindowWidth( this, newWidth );
		}

		/// <summary>
		/// The animation is built in a dispatcher callback, so From reads ActualHeight when it
		/// runs. HoldEnd keeps the final value, which overrides later local Height settings while
		/// the animation is held.
		/// </summary>
		private static void AnimateWindowHeight( Window window, double newHeight )
		{
			window.BeginInit();
			var actualHeight = window.ActualHeight;
			window.Dispatcher.BeginInvoke( new Action( delegate()
			{
				var heightAnimation = new System.Windows.Media.Animation.DoubleAnimation();
				heightAnimation.Duration = new Duration( TimeSpan.FromSeconds( .3 ) );
				heightAnimation.From = window.ActualHeight;
				heightAnimation.To = newHeight;
				heightAnimation.FillBehavior = FillBehavior.HoldEnd;

				window.BeginAnimation( Window.HeightProperty, heightAnimation );
			} ) );

			window.EndInit();
		}

		/// <summary>
		/// Same as the height animation but over 0.4 seconds.
		/// </summary>
		private static void AnimateWindowWidth( Window window, double newWidth )
		{
			window.BeginInit();
			var actualWidth = window.ActualWidth;
			window.Dispatcher.BeginInvoke( new Action( delegate()
			{
				var widthAnimation = new System.Windows.Media.Animation.DoubleAnimation();
				widthAnimation.Duration = new Duration( TimeSpan.FromSeconds( .4 ) );
				widthAnimation.From = window.ActualWidth;
				widthAnimation.To = newWidth;
				widthAnimation.FillBehavior = FillBehavior.HoldEnd;

				window.BeginAnimation( Window.WidthProperty, widthAnimation );
			} ) );

			window.EndInit();
		}

		/// <summary>
		/// For a 400x300 window, the frame is (8,8,384,284) and the inner bounds are
		/// (33,33,334,234). A pointer with x beyond 367 then selects Right.
		/// </summary>
		private void Window_SizeChanged( object sender, SizeChangedEventArgs e )
		{
			resizeRect.Rect = new Rect( 8, 8, e.NewSize.Width - 16, e.NewSize.Height - 16 );
			innerBorderBounds = resizeRect.Bounds;
			innerBorderBounds.Inflate( -25, -25 );
		}

		private void contentBorder_MouseLeave( object sender, MouseEventArgs e )
		{
			Cursor = Cursors.Arrow;
		}

		private void contentBorder_MouseUp( object sender, MouseButtonEventArgs e )
		{
			borderPath.ReleaseMouseCapture();
		}

		private void contentBorder_MouseMove( object sender, MouseEventArgs e )
		{
			Point mousePos = e.GetPosition( this );

			// Edges are recomputed only when not captured; during a drag the pointer can cross the
			// inner bounds without changing the resize mode.
			if( Mouse.Captured != borderPath )
			{
				curResizeState = ResizeState.None;
				if( mousePos.X > innerBorderBounds.Right )
					curResizeState |= ResizeState.Right;
				if( mousePos.X < innerBorderBounds.Left )
					curResizeState |= ResizeState.Left;
				if( mousePos.Y > innerBorderBounds.Top + innerBorderBounds.Height )
					curResizeState |= ResizeState.Bottom;
				if( mousePos.Y < innerBorderBounds.Top )
					curResizeState |= ResizeState.Top;
			}

			if( ( curResizeState & ResizeState.Right ) == ResizeState.Right )
			{
				if( ( curResizeState & ResizeState.Top ) == ResizeState.Top )
					Cursor = Cursors.SizeNESW;
				else if( ( curResizeState & ResizeState.Bottom ) == ResizeState.Bottom )
					Cursor = Cursors.SizeNWSE;
				else
					Cursor = Cursors.SizeWE;
			}
			else if( ( curResizeState & ResizeState.Left ) == ResizeState.Left )
			{
				if( ( curResizeState & ResizeState.Top ) == ResizeState.Top )
					Cursor = Cursors.SizeNWSE;
				else if( ( curResizeState & ResizeState.Bottom ) == ResizeState.Bottom )
					Cursor = Cursors.SizeNESW;
				else
					Cursor = Cursors.SizeWE;
			}
			else if( curResizeState != ResizeState.None )
				Cursor = Cursors.SizeNS;

			// The pointer is converted to 96-DPI screen units, so it compares directly with Left
			// and Top.
			Point pt = PointToScreen( mousePos );
			// convert device pixels to 96-DPI units to match Left and Top
			using (System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd( IntPtr.Zero ) )
			{
				pt.X = pt.X * 96 / g.DpiX;
				pt.Y = pt.Y * 96 / g.DpiY;
			}

			// this is under the assumption that when left button is pressed, borderPath has been captured,
			// but the border could slip away
			if( Mouse.LeftButton == MouseButtonState.Pressed )
			{
				if( ( curResizeState & ResizeState.Right ) == ResizeState.Right )
				{
					// The right edge follows the pointer; the width is the pointer's screen X
					// minus Left.
					double diff = pt.X - Left;
					Width = diff;
				}

				// Moves the left edge to the pointer and shrinks the width by the same amount, so
				// the right edge stays put. Left 100, Width 400, pointer at 120 gives Left 120,
				// Width 380, and the right edge stays at 500. Dispatcher processing is suspended
				// between the two assignments.
				if( ( curResizeState & ResizeState.Left ) == ResizeState.Left )
				{
					// suspend layout until we set everything properly
					double orgLeft = Left;
					double orgWidth = Width;
					using( Dispatcher.DisableProcessing() )
					{
						Left = pt.X;
						Width = orgWidth - ( pt.X - orgLeft );
					}
				}

				// Keeps the press gap: with Height 300 pressed at y 290, the offset is 10, and a
				// pointer 350 below Top gives Height 360.
				if( ( curResizeState & ResizeState.Bottom ) == ResizeState.Bottom )
					Height = pt.Y - Top + BottomOffset;

				// Top 100, Height 300, pressed at y 5 (offset 5): a pointer at screen y 80 gives
				// Top 75 and Height 300 + 20 + 5 = 325, so the bottom stays at 400.
				if( ( curResizeState & ResizeState.Top ) == ResizeState.Top )
				{
					double orgTop = Top;
					double orgHeight = Height;
					using( Dispatcher.DisableProcessing() )
					{
						Top = pt.Y - TopOffset;
						Height = orgHeight - ( pt.Y - orgTop ) + TopOffset;
					}
				}
			}
		}

		/// <summary>
		/// Positions are relative to the window in device-independent units; they set the offsets
		/// that preserve the pointer's distance to the dragged edge.
		/// </summary>
		private void contentBorder_MouseDown( object sender, MouseButtonEventArgs e )
		{
			Point mousePos = e.GetPosition( this );
			BottomOffset = Height - mousePos.Y;
			TopOffset = mousePos.Y;
			borderPath.CaptureMouse();
		}
	}
}
