using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.DirectX.DirectSound;
using Xunit;
using ZuGraphics;
using ZuiOSLib;
using Tests.Core;

namespace Tests.Start
{
	/// <summary>The program's start up to its first screen, and the main tabs it shows once a project is open.</summary>
	[Collection("Core")]
	public class StartTests
	{
		/// <summary>
		/// The calls App, the splash screen, MainWindow's constructor and Window_Loaded make, in
		/// their order; then the welcome screen's New Project.
		/// </summary>
		[Fact]
		public void StartChecksTheLicenceLoadsSettingsStylesAndBubblesAndJoinsTheNewProject()
		{
			string savedSettings = InterfaceSettings.SettingsFilePath;
			InterfaceSettings.SettingsFilePath = Path.Combine(Tests.Project.ProjectJobTests.TempFolder(), "InterfaceSettings.bin");
			var joined = new List<PrideNixProject>();
			EventHandler join = (s, e) => joined.Add(PrideNixProject.theProject);
			try
			{
				ZuSound.ApplicationDevice = new Device();

				string license = "";
				ZuRegistration.CheckIfRegistered(ref license);
				Assert.Null(license);
				Assert.False(ZuRegistration.Registered);

				InterfaceSettings settings = InterfaceSettings.Load();
				Assert.NotEmpty(TitleTextBox.LoadPresetStyles());
				Assert.NotEmpty(TitleTextBox.LoadSpeechBubbles());
				PrideNixProject.SetProjectDelegates += join;
				var menu = new ZuMainMenuController();
				menu.Setup();
				Assert.NotEmpty(menu.MenuItems);

				// Window_Loaded: unregistered, so the registration screen comes before the welcome screen.
				bool initialRegisteredState = ZuRegistration.Registered;
				Assert.False(initialRegisteredState);

				PrideNixProject p = PrideNixProject.NewProject("film", Tests.Project.ProjectJobTests.TempFolder(), InterfaceSettings.TheInterfaceSettings, ZuColor.Black);
				Assert.Equal(new[] { p }, joined);
				Assert.Same(settings, p.TheInterfaceSettings);
			}
			finally
			{
				PrideNixProject.SetProjectDelegates -= join;
				InterfaceSettings.SettingsFilePath = savedSettings;
			}
		}

		/// <summary>As ZuMainTab hands taps and stopped scrolling to its helper.</summary>
		[Fact]
		public void TabInClearViewIsSelectedAtOnceOneUnderTheFadeAfterScrollingToIt()
		{
			var tabs = new ZuMainTabHelper(new RectangleF(0, 0, 340, 560));
			var views = new List<ZuMainTabHelper.TabType>();
			var scrolls = new List<double>();
			tabs.UpdateCurrentView = setup => views.Add(tabs.CurrentTab);
			tabs.ScrollToLocation = y => scrolls.Add(y);
			RectangleF r; ZuImage icon; string name;

			tabs.GetTabIconInfo(1, out r, out icon, out name);
			tabs.ProcessTap(new PointF(r.Left + 1, r.Top - 1), 0);
			Assert.Equal(new List<ZuMainTabHelper.TabType> { ZuMainTabHelper.TabType.Sound }, views);
			Assert.Empty(scrolls);

			tabs.ProcessTap(new PointF(10, r.Top - 1), 0);
			Assert.Single(views);

			tabs.GetTabIconInfo(4, out r, out icon, out name);
			tabs.ProcessTap(new PointF(r.Left + 1, r.Top - 1), 0);
			Assert.Equal(ZuMainTabHelper.TabType.Sound, tabs.CurrentTab);
			double end = tabs.GetTabsScrollContentSize().Height - 560;
			Assert.Equal(new[] { end }, scrolls);

			tabs.ActionOnTabStoppedScrolling();
			Assert.Equal(new List<ZuMainTabHelper.TabType> { ZuMainTabHelper.TabType.Sound, ZuMainTabHelper.TabType.Drawing }, views);
			Assert.Equal(4, tabs.CurrentTabIndex);
		}

		[Fact]
		public void ScrollingTheTabsSettlesOnATabStepWithinTheContent()
		{
			var tabs = new ZuMainTabHelper(new RectangleF(0, 0, 340, 560));
			double end = tabs.GetTabsScrollContentSize().Height - 560;
			RectangleF first, second; ZuImage icon; string name;
			tabs.GetTabIconInfo(0, out first, out icon, out name);
			tabs.GetTabIconInfo(1, out second, out icon, out name);
			double step = second.Top - first.Top;
			Assert.Equal(0, tabs.ReactToUserScrollingUnselectedTabs(step * 0.4));
			Assert.Equal(step, tabs.ReactToUserScrollingUnselectedTabs(step * 0.6));
			Assert.Equal(end, tabs.ReactToUserScrollingUnselectedTabs(1000));
			Assert.Equal(0, tabs.DesiredYFromActual(-5));
		}

		/// <summary>As the camera (automatic aspect) and the settings page set the ratio; the window and film view re-lay out on the event.</summary>
		[Fact]
		public void SettingTheOpenProjectsAspectRatioTellsTheViews()
		{
			PrideNixProject p = CoreSetup.NewProject();
			int told = 0;
			p.ProjectAspectRatioChanged += () => told++;
			p.TheInterfaceSettings.SetAspectRatio(16, 9);
			p.TheInterfaceSettings.SetAspectRatio(0, 9);
			new InterfaceSettings().SetAspectRatio(4, 3);
			Assert.Equal(1, told);
			Assert.Equal(9.0 / 16, p.TheInterfaceSettings.ProjectFrameRatio);
		}
	}
}
