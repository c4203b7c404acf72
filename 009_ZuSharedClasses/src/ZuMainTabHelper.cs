using System;
using ZuGraphics;

namespace ZuiOSLib
{
	/// <summary>
	/// Layout and behaviour of the main tabs (camera, sound, titles, captured image, drawing): a
	/// column of tabs down the right edge of the frame, scrolled by the view, beside the content
	/// area of the selected tab. Tab positions are in scroll-content coordinates; the view hands
	/// in its scroll offset.
	/// </summary>
	public class ZuMainTabHelper
	{
		public enum TabType { Camera, Sound, Titles, Image, Drawing }

		const double TabWidth = 40, TabHeight = 80, TabGap = 10, TabColumn = 46, IconSize = 32;
		static readonly string[] TabNames = { "CameraTab", "SoundTab", "TitlesTab", "ImageTab", "DrawingTab" };

		readonly RectangleF frame;
		double scrollY;

		public int totalNumTabs = TabNames.Length;
		public int CurrentTabIndex;
		public TabType CurrentTab { get { return (TabType)CurrentTabIndex; } }

		/// <summary>Shows the current tab; true also redraws the selected tab.</summary>
		public Action<bool> UpdateCurrentView;
		/// <summary>Scrolls the tab column to a content offset, animated.</summary>
		public Action<double> ScrollToLocation;
		/// <summary>Run once, in place of snapping, when the scrolling the helper asked for stops.</summary>
		public Action ActionOnTabStoppedScrolling;

		public ZuMainTabHelper(RectangleF frame)
		{
			this.frame = frame;
		}

		/// <summary>The faded band at each end of the view (a fifth of its height), also the padding above and below the tabs.</summary>
		double Fade { get { return frame.Height / 5; } }

		double TabTop(int index) { return Fade + index * (TabHeight + TabGap); }

		double MaxScroll { get { return Math.Max(0, GetTabsScrollContentSize().Height - frame.Height); } }

		public SizeF GetTabsScrollContentSize()
		{
			return new SizeF(frame.Width, 2 * Fade + totalNumTabs * (TabHeight + TabGap) - TabGap);
		}

		/// <summary>The scroll offset the view has, kept within the content; the tabs' view offset from then on.</summary>
		public double DesiredYFromActual(double actualY)
		{
			scrollY = Math.Max(0, Math.Min(MaxScroll, actualY));
			return scrollY;
		}

		/// <summary>Where scrolling that the user let go of settles: the nearest tab step.</summary>
		public double ReactToUserScrollingUnselectedTabs(double currentY)
		{
			double step = TabHeight + TabGap;
			return Math.Max(0, Math.Min(MaxScroll, Math.Round(currentY / step) * step));
		}

		/// <summary>
		/// Icon of a tab in content coordinates: Y is the icon's lower edge (the view puts its top at
		/// Y - Height). Image is null when there is no art of that name.
		/// </summary>
		public void GetTabIconInfo(int index, out RectangleF rect, out ZuImage image, out string imageName)
		{
			rect = new RectangleF(frame.Width - TabColumn + (TabColumn - IconSize) / 2, TabTop(index) + (TabHeight + IconSize) / 2, IconSize, IconSize);
			imageName = TabNames[index];
			image = LocalizeTools.GetImage(imageName + ".png");
		}

		/// <summary>Every tab's outline in content coordinates.</summary>
		public ZuPath GetUnselectedTabsPath()
		{
			ZuPath path = new ZuPath();
			for (int i = 0; i < totalNumTabs; i++)
				path.AddRectangle(new RectangleF(frame.Width - TabColumn, TabTop(i), TabWidth, TabHeight));
			return path;
		}

		/// <summary>
		/// The content area's outline in view coordinates, with the selected tab joined to it where
		/// the tab column has it scrolled (cut at the view's edges).
		/// </summary>
		public ZuPath GetMainTabAreaPath(bool drawSelectedTab)
		{
			double edge = frame.Width - TabColumn;
			ZuPath path = new ZuPath(0, 0);
			path.AddLine(edge, 0);
			double top = Math.Max(0, TabTop(CurrentTabIndex) - scrollY), bottom = Math.Min(frame.Height, TabTop(CurrentTabIndex) + TabHeight - scrollY);
			if (drawSelectedTab && bottom > top)
			{
				path.AddLine(edge, top);
				path.AddLine(edge + TabWidth, top);
				path.AddLine(edge + TabWidth, bottom);
				path.AddLine(edge, bottom);
			}
			path.AddLine(edge, frame.Height);
			path.AddLine(0, frame.Height);
			path.CloseFigure();
			return path;
		}

		/// <summary>
		/// A tap in content coordinates. A tab in clear view is selected at once; one under the fade
		/// is scrolled to the middle of the view first and selected when the scrolling stops.
		/// </summary>
		public void ProcessTap(PointF p, float scrollOffset)
		{
			for (int i = 0; i < totalNumTabs; i++)
			{
				double top = TabTop(i);
				if (i == CurrentTabIndex || p.X < frame.Width - TabColumn || p.X > frame.Width - TabColumn + TabWidth || p.Y < top || p.Y > top + TabHeight)
					continue;
				int tapped = i;
				Action select = () =>
				{
					CurrentTabIndex = tapped;
					if (UpdateCurrentView != null)
						UpdateCurrentView(true);
				};
				double centred = Math.Max(0, Math.Min(MaxScroll, top - (frame.Height - TabHeight) / 2));
				if ((top >= scrollOffset + Fade && top + TabHeight <= scrollOffset + frame.Height - Fade) || Math.Abs(centred - scrollOffset) < 1 || ScrollToLocation == null)
					select();
				else
				{
					ActionOnTabStoppedScrolling = select;
					ScrollToLocation(centred);
				}
				return;
			}
		}
	}
}
