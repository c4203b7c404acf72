using System;
using System.Windows;
using System.Windows.Controls;
using ZuiOSLib;

namespace PrideNix.Controls
{
    /// <summary>
    /// Shows that a project folder is being copied between its network and local places. With
    /// autoClose, the window holding it closes with a true result once the copy has finished.
    /// </summary>
    public class ZuSyncStatusCtrl : UserControl
    {
        readonly ZuFileCopier syncer;
        readonly bool autoClose;

        public ZuSyncStatusCtrl(ZuFileCopier syncer, bool autoClose)
        {
            this.syncer = syncer;
            this.autoClose = autoClose;
            Width = 420;
            Height = 80;
            var panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(new TextBlock { Text = syncer.SourcePath + " -> " + syncer.DestinationPath, TextTrimming = TextTrimming.CharacterEllipsis });
            panel.Children.Add(new ProgressBar { Height = 16, IsIndeterminate = true, Margin = new Thickness(0, 8, 0, 0) });
            Content = panel;
            syncer.SyncFinished += (s, e) => Dispatcher.BeginInvoke(new Action(Finished));
            // The sync may already be over before the control is shown.
            Loaded += (s, e) => { if (!syncer.IsSyncing) Finished(); };
        }

        void Finished()
        {
            Window w = Window.GetWindow(this);
            if (!autoClose || w == null || !w.IsVisible)
                return;
            // A modal window closes through its result; one opened with Show() just closes.
            try { w.DialogResult = true; }
            catch (InvalidOperationException) { w.Close(); }
        }
    }
}
