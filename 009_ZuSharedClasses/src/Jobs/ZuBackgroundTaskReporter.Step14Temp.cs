// TEMPORARY (Step 14): the smallest ZuBackgroundTaskReporter Step 14 calls, until Step 8's lands on main; delete then.
using System;
using System.Collections.Generic;

namespace ZuiOSLib
{
    public class ZuBackgroundTaskReporter
    {
        public static ZuBackgroundTaskReporter TheTaskReporter { get; } = new ZuBackgroundTaskReporter();
        public ReportingTask AddNewTask(string shortMessage, string longMessage) { return new ReportingTask(); }

        public class BackgroundTaskEventArgs : EventArgs
        {
            public int ProgressPercentage { get; set; }
        }

        public class ReportingTask
        {
            public event EventHandler<BackgroundTaskEventArgs> OnTaskStarted, OnTaskProgressChanged, OnTaskComplete, OnTaskCancelled;
            public void TaskStarted() { OnTaskStarted?.Invoke(this, new BackgroundTaskEventArgs()); }
            public void TaskProgressChanged(int p) { OnTaskProgressChanged?.Invoke(this, new BackgroundTaskEventArgs { ProgressPercentage = p }); }
            public void TaskComplete() { OnTaskComplete?.Invoke(this, new BackgroundTaskEventArgs { ProgressPercentage = 100 }); }
            public void CancelTask() { OnTaskCancelled?.Invoke(this, new BackgroundTaskEventArgs()); }
        }
    }
}
