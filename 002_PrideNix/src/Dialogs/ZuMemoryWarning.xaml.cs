/*
 * Shows the process's private memory in megabytes, with buttons to refresh that figure, clear the
 * project's in-memory caches, or force a garbage collection that can also compact the large object
 * heap and wait for finalizers. On load the window first does a full clear (caches, compaction,
 * collection) and then shows the resulting figure. Each action re-reads the figure afterwards.
 */
using System;
using System.Diagnostics;
using System.Runtime;
using System.Windows;
using System.Windows.Controls;

namespace PrideNix.Dialogs
{
    /// <summary>
    /// Interaction logic for ZuMemoryWarning.xaml
    /// </summary>
    public partial class ZuMemoryWarning : Window
    {
        public ZuMemoryWarning()
        {
            InitializeComponent();

            Loaded += ZuMemoryWarning_Loaded;
        }

        void ZuMemoryWarning_Loaded(object sender, RoutedEventArgs e)
        {
            fullClear(); 
            refreshBytes();
        }

        void refreshBytes()
        {
            Process proc = Process.GetCurrentProcess();
            proc.Refresh();
            // The first division is integer division on the long and the second is float division,
            // so 3,000,000,000 bytes becomes 2,929,687 and then about 2861.02 MB.
            double mbytes = proc.PrivateMemorySize64 / 1024 / 1024f;
            lblUsedBytes.Content = mbytes;
        }

        private void btnGC_Click(object sender, RoutedEventArgs e)
        {
            // CompactOnce only affects the next blocking full collection, which the GC.Collect
            // call below performs; the runtime then resets the mode to Default.
            if (chkLOH.IsChecked == true)
                System.Runtime.GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce; 
            GC.Collect(); 

            refreshBytes();
            MessageBox.Show("GC Collect Done");

            if (chkWaitForPending.IsChecked == true)
            {
                GC.WaitForPendingFinalizers(); 

                refreshBytes();
                MessageBox.Show("Wait For Pending Finalizers Done"); 
            }
        }

        private void btnRefreshMem_Click(object sender, RoutedEventArgs e)
        {
            refreshBytes(); 
        }

        private void btnClearImageCaches_Click(object sender, RoutedEventArgs e)
        {
            ZuiOSLib.PrideNixProject.theProject.ClearMemoryCaches();
            refreshBytes(); 
        }


        void fullClear()
        {
            Dispatcher.Invoke(() =>
            {
                ZuiOSLib.PrideNixProject.theProject.ClearMemoryCaches();
                GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
                GC.Collect();
            });
        }
    }
}
