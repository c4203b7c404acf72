// Stands in for the RecentFileList menu sample (not to be had): a menu item whose sub-items are
// the most recently opened files, newest first, kept in the user's settings between runs.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Linq;
using System.Windows.Controls;

namespace Common
{
    public class RecentFileList : MenuItem
    {
        const int MaxNumberOfFiles = 9;

        readonly RecentFilesSettings settings = new RecentFilesSettings();

        public event EventHandler<MenuClickEventArgs> MenuClick;

        public RecentFileList()
        {
            Header = "_Recent Files";
            if (settings.Files != null) RecentFiles.AddRange(settings.Files.Cast<string>().Take(MaxNumberOfFiles));
            Rebuild();
        }

        /// <summary>Newest first. One list for the life of the menu; InsertFile changes it in place.</summary>
        public List<string> RecentFiles { get; } = new List<string>();

        /// <summary>Puts the file at the top (once), drops the oldest beyond MaxNumberOfFiles and saves the list.</summary>
        public void InsertFile(string filepath)
        {
            if (string.IsNullOrEmpty(filepath)) return;
            RecentFiles.RemoveAll(f => string.Equals(f, filepath, StringComparison.OrdinalIgnoreCase));
            RecentFiles.Insert(0, filepath);
            if (RecentFiles.Count > MaxNumberOfFiles) RecentFiles.RemoveRange(MaxNumberOfFiles, RecentFiles.Count - MaxNumberOfFiles);
            var files = new StringCollection();
            files.AddRange(RecentFiles.ToArray());
            settings.Files = files;
            settings.Save();
            Rebuild();
        }

        void Rebuild()
        {
            Items.Clear();
            for (int i = 0; i < RecentFiles.Count; i++)
            {
                string path = RecentFiles[i];
                var item = new MenuItem { Header = "_" + (i + 1) + " " + path.Replace("_", "__"), ToolTip = path };
                item.Click += (s, e) =>
                {
                    if (MenuClick != null) MenuClick(this, new MenuClickEventArgs(path));
                };
                Items.Add(item);
            }
            IsEnabled = RecentFiles.Count > 0;
        }

        sealed class RecentFilesSettings : ApplicationSettingsBase
        {
            [UserScopedSetting]
            public StringCollection Files
            {
                get { return (StringCollection)this["Files"]; }
                set { this["Files"] = value; }
            }
        }
    }

    public class MenuClickEventArgs : EventArgs
    {
        public MenuClickEventArgs(string filepath)
        {
            Filepath = filepath;
        }

        public string Filepath { get; private set; }
    }
}
