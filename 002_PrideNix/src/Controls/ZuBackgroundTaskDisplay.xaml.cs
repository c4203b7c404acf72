/*
 * One row of a background-task list: it shows a task's short message and progress, follows the
 * task's started, progress and complete events, and removes itself from its parent StackPanel once
 * the task completes. Each handler marshals onto the UI thread with Dispatcher.Invoke, and
 * pressing the cancel button asks the task to cancel.
 */
using ColorFont;
using NAudio.CoreAudioApi;
using NAudio.Wave;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZuiOSLib;

namespace PrideNix.Controls
    {
    public partial class ZuBackgroundTaskDisplay : UserControl
        {
        ZuBackgroundTaskReporter.ReportingTask thisTask;


        /// <summary>
        /// The label and the bar start from the task's current state, so the row is correct before
        /// the first event arrives.
        /// </summary>
        public ZuBackgroundTaskDisplay(ZuBackgroundTaskReporter.ReportingTask task)
            {
            this.InitializeComponent();
            task.OnTaskStarted += new EventHandler<ZuBackgroundTaskReporter.BackgroundTaskEventArgs>(this.Task_OnTaskStarted);
            task.OnTaskProgressChanged += new EventHandler<ZuBackgroundTaskReporter.BackgroundTaskEventArgs>(this.Task_OnTaskProgressChanged);
            task.OnTaskComplete += new EventHandler<ZuBackgroundTaskReporter.BackgroundTaskEventArgs>(this.Task_OnTaskComplete);
            this.lblTaskInfo.Content = (object)task.DefaultShortMessage;
            this.progressBar.Value = (double)task.Progress;
            this.thisTask = task;
            }

        private void Task_OnTaskComplete(object sender, ZuBackgroundTaskReporter.BackgroundTaskEventArgs e)
            {
            this.Dispatcher.Invoke((Action)(() =>
            {
                // Removal works only inside a StackPanel; under any other parent the row stays
                // where it is.
                if (!(this.Parent is StackPanel))
                    return;
                ((StackPanel)this.Parent).Children.Remove((UIElement)this);
            }));
            }

        private void Task_OnTaskProgressChanged(object sender, ZuBackgroundTaskReporter.BackgroundTaskEventArgs e)
            {
            this.Dispatcher.Invoke((Action)(() =>
            {
                this.lblTaskInfo.Content = (object)e.ShortMessage;
                this.progressBar.Value = (double)e.ProgressPercentage;
            }));
            }

        private void Task_OnTaskStarted(object sender, ZuBackgroundTaskReporter.BackgroundTaskEventArgs e)
            {
            this.Dispatcher.Invoke((Action)(() =>
            {
                this.lblTaskInfo.Content = (object)e.ShortMessage;
                this.progressBar.Value = (double)e.ProgressPercentage;
            }));
            }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
            {
            }

        /// <summary>
        /// Cancel acts on PreviewMouseDown, which fires ahead of the button's own Click; the Click
        /// handler is empty.
        /// </summary>
        private void btnCancel_PreviewMouseDown(object sender, MouseButtonEventArgs e)
            {
            this.thisTask.CancelTask();
            }
        }
    }
