// Stands in for the Windows API Code Pack's CommonOpenFileDialog (not served here): hands on to
// the framework's folder dialog (IsFolderPicker) or its open-file dialog.
using System;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        Ok,
        Cancel
    }

    public class CommonOpenFileDialog : IDisposable
    {
        public bool IsFolderPicker { get; set; }
        public string InitialDirectory { get; set; }

        /// <summary>The chosen folder or file after ShowDialog returned Ok.</summary>
        public string FileName { get; private set; }

        public CommonFileDialogResult ShowDialog()
        {
            if (IsFolderPicker)
            {
                using (var d = new System.Windows.Forms.FolderBrowserDialog { SelectedPath = InitialDirectory ?? "" })
                {
                    if (d.ShowDialog() != System.Windows.Forms.DialogResult.OK) return CommonFileDialogResult.Cancel;
                    FileName = d.SelectedPath;
                    return CommonFileDialogResult.Ok;
                }
            }
            var f = new Microsoft.Win32.OpenFileDialog { InitialDirectory = InitialDirectory ?? "" };
            if (f.ShowDialog() != true) return CommonFileDialogResult.Cancel;
            FileName = f.FileName;
            return CommonFileDialogResult.Ok;
        }

        public void Dispose() { }
    }
}
