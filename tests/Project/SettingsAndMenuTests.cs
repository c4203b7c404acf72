/*
 * Exercises the settings file, the main menu, shortcut keys, background task reporting and the
 * error log mail through ZuiOSLib's static state. The settings test points the static settings
 * path at a temp file and restores it in finally. The menu test swaps each Action field of the
 * controller for a recorder by reflection and clicks every leaf. The key tests go through PressKey
 * as the window's key handler does, and the task tests drive a reporting task from a worker thread
 * made by RunTask.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using Xunit;
using ZuiOSLib;

namespace Tests.Project
{
	/// <summary>Settings pages, main menu, shortcut keys, background tasks and the error log mail.</summary>
	[Collection("Core")]
	public class SettingsAndMenuTests
	{
		[Fact]
		public void SavedSettingsLoadWithTheirValues()
		{
			string saved = InterfaceSettings.SettingsFilePath;
			// Load on a file that is not there yet gives defaults, where the frame ratio is 0.75.
			InterfaceSettings.SettingsFilePath = Path.Combine(ProjectJobTests.TempFolder(), "settings.bin");
			try
			{
				InterfaceSettings s = InterfaceSettings.Load();
				Assert.Equal(0.75, s.ProjectFrameRatio);
				s.SetAspectRatio(16, 9);
				// The call with a zero width leaves the ratio at the 9/16 set by the line above,
				// as the reloaded value shows.
				s.SetAspectRatio(0, 9);
				s.AutosaveProjectAtInterval = true;
				s.AutosaveFrequencyMins = 2;
				s.LiveVideoMode = InterfaceSettings.DisplayLiveVideoMode.Off;
				s.GreenPlackBackButtonAction = new PlayButtonAction { PlackbackAction = PlayAction.PlayPreview, PreviewFrames = 12 };
				s.LoopPlayback = true;
				s.PauseBeforeLoopSeconds = 3;
				s.SaveToLocation = "/films";
				s.PreviewFrameSize = new Size(426, 240);
				s.ShortCutKeys = new ZuShortCutKeysList { new ZuShortCutKey(44, true, false, ShortCutKeyActions.Capture, ShortCutKeyModes.Standard) };
				s.Save();

				// Load builds a new instance and makes it the shared TheInterfaceSettings, so the
				// saved object is not the one returned.
				InterfaceSettings loaded = InterfaceSettings.Load();
				Assert.NotSame(s, loaded);
				Assert.Same(loaded, InterfaceSettings.TheInterfaceSettings);
				Assert.Equal(9.0 / 16, loaded.ProjectFrameRatio);
				Assert.True(loaded.AutosaveProjectAtInterval);
				Assert.Equal(2, loaded.AutosaveFrequencyMins);
				Assert.False(loaded.LiveVideoEnabled);
				Assert.Equal(PlayAction.PlayPreview, loaded.GreenPlackBackButtonAction.PlackbackAction);
				Assert.Equal(12, loaded.GreenPlackBackButtonAction.PreviewFrames);
				Assert.True(loaded.LoopPlayback);
				Assert.Equal(3, loaded.PauseBeforeLoopSeconds);
				Assert.Equal("/films", loaded.SaveToLocation);
				Assert.Equal(new Size(426, 240), loaded.PreviewFrameSize);
				Assert.Equal("Shift+A", loaded.ShortCutKeys.KeyForAction(ShortCutKeyActions.Capture));

				// A file that cannot be read as settings makes Load fall back to defaults instead
				// of throwing.
				File.WriteAllText(InterfaceSettings.SettingsFilePath, "damaged");
				Assert.Equal(0.75, InterfaceSettings.Load().ProjectFrameRatio);
			}
			finally
			{
				InterfaceSettings.SettingsFilePath = saved;
			}
		}

		/// <summary>
		/// Flattens the menu tree depth first: an item with SubItems is not yielded itself, only
		/// its descendants, and separators are dropped.
		/// </summary>
		static IEnumerable<ZuMenuItem> Leaves(IEnumerable<ZuMenuItem> items)
		{
			foreach (ZuMenuItem item in items)
			{
				if (item.SubItems != null)
					foreach (ZuMenuItem sub in Leaves(item.SubItems))
						yield return sub;
				else if (!item.IsSeparator)
					yield return item;
			}
		}

		[Fact]
		public void EachMenuEntryCallsItsCallback()
		{
			PrideNixProject p = ProjectJobTests.NewFilm(ProjectJobTests.TempFolder(), "Menu", Color.Red);
			var controller = new ZuMainMenuController();
			var called = new List<string>();
			List<FieldInfo> callbacks = new List<FieldInfo>();
			// Each public field of type Action is a menu callback; each is replaced by a lambda
			// recording its field name, and because f is declared by the foreach each lambda
			// captures its own field.
			foreach (FieldInfo f in typeof(ZuMainMenuController).GetFields())
				if (f.FieldType == typeof(Action))
				{
					callbacks.Add(f);
					f.SetValue(controller, (Action)(() => called.Add(f.Name)));
				}
			// Sorting both lists and comparing them means each of the 23 callbacks is called
			// exactly once across all the leaves.
			Assert.Equal(23, callbacks.Count);
			controller.Setup();

			List<ZuMenuItem> file = controller.MenuItems[0].SubItems;
			Assert.Equal(LC.gs("Exit"), file[file.Count - 1].DisplayText);
			foreach (ZuMenuItem item in Leaves(controller.MenuItems))
			{
				Assert.True(item.IsEnabled == null || item.IsEnabled());
				item.OnClickAction();
			}
			called.Sort();
			List<string> names = callbacks.ConvertAll(f => f.Name);
			names.Sort();
			Assert.Equal(names, called);
			// The clicks only reach the recorders, so the open project is not made dirty.
			Assert.False(p.IsDirty);

			PrideNixProject.Close();
			// Once the project is closed, Save Project As must be absent or disabled.
			Assert.DoesNotContain(Leaves(controller.MenuItems), i => i.DisplayText == LC.gs("_Save_Project_As") && i.IsEnabled());
		}

		const int KeyRight = 25, KeyS = 62;

		/// <summary>As MainWindow.Window_PreviewKeyUp: the key's first letter, its number, the modifiers.</summary>
		static bool PressKey(PrideNixProject p, string keyName, int key, bool ctrl = false)
		{
			// Only the key name's lowered first letter is passed, so "Space" and "S" both give 's'
			// and the key number tells them apart; shift is always false here.
			ZuShortCutKey sk = p.TheInterfaceSettings.ShortCutKeys.FindKey(keyName.ToLower()[0], key, false, ctrl, p.CurrentShortCutKeyMode);
			if (sk != null)
				p.CarryOutKeyDownAction(sk);
			return sk != null;
		}

		[Fact]
		public void ShortcutKeyCarriesOutItsActionAndAReassignedOneTheNew()
		{
			PrideNixProject p = ProjectJobTests.NewFilm(ProjectJobTests.TempFolder(), "Keys", Color.Red, Color.Green, Color.Blue);
			p.GotoFirstFrame();
			Assert.True(PressKey(p, "Right", KeyRight));
			Assert.Equal(1, p.CurrentFrameIndex);
			Assert.Equal("Right", p.TheInterfaceSettings.ShortCutKeys.KeyForAction(ShortCutKeyActions.StepForward));

			// as ZuConfigureShortcutKeys: a working copy, the captured key put in, OK replaces the list
			var keys = new ObservableCollection<ZuShortCutKey>(p.TheInterfaceSettings.ShortCutKeys.ToArray());
			var captured = new ZuShortCutKey(KeyRight, false, false, ShortCutKeyActions.StepBackward, ShortCutKeyModes.Standard);
			Assert.NotNull(keys.FindKey(captured.characterCode, captured.KeyCode, captured.shift, captured.CtrlOrCommand, captured.ShortCutKeyMode));
			// The row of the existing Right key is replaced, so the list keeps its length and
			// Right now means StepBackward, taking frame 1 back to 0 below.
			int row = keys.IndexOf(keys.FindKey('r', KeyRight, false, false, ShortCutKeyModes.Standard));
			keys[row] = captured;
			p.TheInterfaceSettings.ShortCutKeys = new ZuShortCutKeysList(keys);

			Assert.True(PressKey(p, "Right", KeyRight));
			Assert.Equal(0, p.CurrentFrameIndex);
		}

		[Fact]
		public void KeysAreTellTheirModifiersAndKeyNumberFromTheLetter()
		{
			PrideNixProject p = ProjectJobTests.NewFilm(ProjectJobTests.TempFolder(), "Keys2", Color.Red);
			int saved = 0;
			// The counter is the handler for the new project dialog, which the Ctrl+N press below
			// opens.
			p.OpenNewProjectDialog = () => saved++;
			// "S" alone is no shortcut; Space ('s' too, by its name) is Capture, Ctrl+S saves.
			Assert.False(PressKey(p, "S", KeyS));
			int captures = 0;
			// The handler adds the hold count it is handed, so one Space press adds 1.
			p.RequestFrameCaptured += hold => captures += hold;
			Assert.True(PressKey(p, "Space", 18));
			Assert.Equal(1, captures);
			p.makeDirty();
			Assert.True(PressKey(p, "S", KeyS, true));
			Assert.False(p.IsDirty);
			Assert.True(PressKey(p, "N", 57, true));
			Assert.Equal(1, saved);
		}

		[Fact]
		public void ReportingTaskReportsProgressAndCompletion()
		{
			ZuBackgroundTaskReporter reporter = ZuBackgroundTaskReporter.TheTaskReporter;
			ZuBackgroundTaskReporter.ReportingTask task = reporter.AddNewTask("Exporting");
			var progress = new List<int>();
			ZuBackgroundTaskReporter.BackgroundTaskEventArgs last = null;
			// The reporter is shared by all tests, so these handlers keep only this task's events
			// and are removed again in finally.
			EventHandler<ZuBackgroundTaskReporter.BackgroundTaskEventArgs> onProgress = (s, e) => { if (s == task) progress.Add(e.ProgressPercentage); };
			EventHandler<ZuBackgroundTaskReporter.BackgroundTaskEventArgs> onComplete = (s, e) => { if (s == task) last = e; };
			reporter.MostRecentBackgroundTaskProgressChanged += onProgress;
			reporter.MostRecentBackgroundTaskComplete += onComplete;
			try
			{
				Assert.Contains(task, reporter.GetTasksList());
				RunTask(task, 5, null).Join();
				// With 5 steps the worker reports i*100/5 for i from 0 to 4, giving 0, 20, 40, 60,
				// 80; it reports no 100 itself.
				Assert.Equal(new[] { 0, 20, 40, 60, 80 }, progress);
				Assert.Equal(ZuBackgroundTaskReporter.TaskStatus.Complete, last.Status);
				Assert.Equal("Exporting", last.ShortMessage);
				Assert.DoesNotContain(task, reporter.GetTasksList());
			}
			finally
			{
				reporter.MostRecentBackgroundTaskProgressChanged -= onProgress;
				reporter.MostRecentBackgroundTaskComplete -= onComplete;
			}
		}

		[Fact]
		public void CancelledTaskStops()
		{
			ZuBackgroundTaskReporter.ReportingTask task = ZuBackgroundTaskReporter.TheTaskReporter.AddNewTask("Importing");
			bool cancelled = false, complete = false;
			task.OnTaskCancelled += (s, e) => cancelled = true;
			task.OnTaskComplete += (s, e) => complete = true;
			var halfway = new ManualResetEventSlim();
			// With a halfway event the worker sleeps 10 ms a step, so 1000 steps take seconds and
			// the cancel lands mid-run after step 10.
			Thread worker = RunTask(task, 1000, halfway);
			Assert.True(halfway.Wait(30000));
			task.CancelTask();
			Assert.True(worker.Join(30000));
			Assert.True(cancelled);
			// TaskComplete still runs after the loop stops on cancellation, so both events fire
			// while progress stays under 100.
			Assert.True(complete);
			Assert.True(task.Progress < 100);
		}

		/// <summary>A worker as the core's tasks run: it reports each step and stops once cancelled.</summary>
		static Thread RunTask(ZuBackgroundTaskReporter.ReportingTask task, int steps, ManualResetEventSlim halfway)
		{
			Thread t = new Thread(() =>
			{
				task.TaskStarted();
				// IsCancelled is checked before each step, so a cancel stops the loop at the next
				// step.
				for (int i = 0; i < steps && !task.IsCancelled; i++)
				{
					task.TaskProgressChanged(i * 100 / steps);
					if (halfway != null && i == 10)
						halfway.Set();
					Thread.Sleep(halfway != null ? 10 : 0);
				}
				task.TaskComplete();
			});
			t.Start();
			return t;
		}

		[Fact]
		public void ErrorLogIsMailedToTheOutboxWithTheLog()
		{
			ZuiOSLib.ErrorLog.LogError(new InvalidOperationException("mail test"), "test", "one", "two");
			// Returns the path of the written mail file, which finally deletes; the mail must hold
			// the sender, the message, the logged exception and its context strings.
			string mail = ZuiOSLib.ErrorLog.EmailLogFile(true, "Ann", "ann@example.com", "It stopped");
			try
			{
				string text = File.ReadAllText(mail);
				Assert.Contains("From: Ann <ann@example.com>", text);
				Assert.Contains("It stopped", text);
				Assert.Contains("mail test", text);
				Assert.Contains("test [one, two]", text);
				Assert.Contains("mail test", ZuiOSLib.ErrorLog.CreateErrorLog(new Exception("mail test"), null));
			}
			finally
			{
				File.Delete(mail);
			}
		}
	}
}
