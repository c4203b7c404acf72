/*
 * Keeps a shared list of background tasks and relays their progress to the views. A worker gets a
 * ReportingTask from AddNewTask, which adds it to the list. Its TaskStarted, TaskProgressChanged
 * and TaskComplete calls raise the task's own event first and then the matching reporter-wide
 * event, so a view subscribed once to TheTaskReporter hears each of them. Every read or change of
 * the list locks the list itself.
 */
using System;
using System.Collections.Generic;

namespace ZuiOSLib
{
	/// <summary>
	/// Keeps the long tasks that run in the background, and tells the views how the most recent
	/// one is doing. A task's worker reports through its ReportingTask and stops once it is
	/// cancelled.
	/// </summary>
	public class ZuBackgroundTaskReporter
	{
		public enum TaskStatus { Started, Running, Complete }

		public class BackgroundTaskEventArgs : EventArgs
		{
			public string ShortMessage { get; set; }
			public string LongMessage { get; set; }
			public int ProgressPercentage { get; set; }
			public TaskStatus Status { get; set; }
			/// <summary>
			/// Read under the list lock when the args are built, so a completing task is already
			/// left out and the last one to finish reports 0.
			/// </summary>
			public int CurrentNumberOfRunningTasks { get; set; }
		}

		public class ReportingTask
		{
			readonly ZuBackgroundTaskReporter reporter;

			internal ReportingTask(ZuBackgroundTaskReporter reporter, string defaultShortMessage, string defaultLongMessage)
			{
				this.reporter = reporter;
				DefaultShortMessage = defaultShortMessage;
				DefaultLongMessage = defaultLongMessage;
			}

			public string DefaultShortMessage { get; private set; }
			public string DefaultLongMessage { get; private set; }
			public int Progress { get; private set; }
			/// <summary>
			/// Only a flag: nothing here stops the worker, which must poll it and still call
			/// TaskComplete to leave the list.
			/// </summary>
			public bool IsCancelled { get; private set; }

			public event EventHandler<BackgroundTaskEventArgs> OnTaskStarted;
			public event EventHandler<BackgroundTaskEventArgs> OnTaskProgressChanged;
			public event EventHandler<BackgroundTaskEventArgs> OnTaskComplete;
			public event EventHandler<BackgroundTaskEventArgs> OnTaskCancelled;

			public void TaskStarted(string longMessage = null)
			{
				Progress = 0;
				// Reset so a started event always reports 0, even for a task started again.
				Raise(OnTaskStarted, reporter.MostRecentBackgroundTaskStarted, TaskStatus.Started, null, longMessage);
			}

			public void TaskProgressChanged(int progress, string shortMessage = null, string longMessage = null)
			{
				Progress = progress;
				Raise(OnTaskProgressChanged, reporter.MostRecentBackgroundTaskProgressChanged, TaskStatus.Running, shortMessage, longMessage);
			}

			/// <summary>The worker calls this when it ends, finished or cancelled.</summary>
			public void TaskComplete()
			{
				lock (reporter.tasks)
					reporter.tasks.Remove(this);
				// Removal comes before Raise, so the count this event carries no longer includes
				// this task.
				Raise(OnTaskComplete, reporter.MostRecentBackgroundTaskComplete, TaskStatus.Complete, null, null);
			}

			/// <summary>Asks the worker to stop; it sees IsCancelled or OnTaskCancelled.</summary>
			public void CancelTask()
			{
				IsCancelled = true;
				// No reporter-wide event is passed, so only this task's own subscribers hear of
				// the cancel, with status still Running.
				Raise(OnTaskCancelled, null, TaskStatus.Running, null, null);
			}

			void Raise(EventHandler<BackgroundTaskEventArgs> own, EventHandler<BackgroundTaskEventArgs> mostRecent, TaskStatus status, string shortMessage, string longMessage)
			{
				BackgroundTaskEventArgs args;
				// Null messages fall back to the defaults: TaskProgressChanged(40) carries
				// DefaultShortMessage with ProgressPercentage 40. Handlers run after the lock is
				// released.
				lock (reporter.tasks)
					args = new BackgroundTaskEventArgs
					{
						ShortMessage = shortMessage != null ? shortMessage : DefaultShortMessage,
						LongMessage = longMessage != null ? longMessage : DefaultLongMessage,
						ProgressPercentage = Progress,
						Status = status,
						CurrentNumberOfRunningTasks = reporter.tasks.Count
					};
				if (own != null)
					own(this, args);
				if (mostRecent != null)
					mostRecent(this, args);
			}
		}

		public static ZuBackgroundTaskReporter TheTaskReporter { get; } = new ZuBackgroundTaskReporter();

		readonly List<ReportingTask> tasks = new List<ReportingTask>();

		public event EventHandler<BackgroundTaskEventArgs> MostRecentBackgroundTaskStarted;
		public event EventHandler<BackgroundTaskEventArgs> MostRecentBackgroundTaskProgressChanged;
		public event EventHandler<BackgroundTaskEventArgs> MostRecentBackgroundTaskComplete;

		public ReportingTask AddNewTask(string defaultShortMessage, string defaultLongMessage = null)
		{
			ReportingTask task = new ReportingTask(this, defaultShortMessage, defaultLongMessage);
			lock (tasks)
				tasks.Add(task);
			return task;
		}

		/// <summary>The running tasks, oldest first.</summary>
		public List<ReportingTask> GetTasksList()
		{
			lock (tasks)
				return new List<ReportingTask>(tasks);
		}
	}
}
