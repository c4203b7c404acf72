using System;
using System.Collections.Generic;

namespace ZuiOSLib
{
    /// <summary>The author details offered again at the next gallery upload, and the folders the media browser offers.</summary>
    public partial class InterfaceSettings
    {
        public string UploadAuthor { get; set; }
        public string UploadEmail { get; set; }
        public string UploadSchool { get; set; }
        public List<BrowseLocations> BrowseLocations { get; set; }
    }

    /// <summary>A folder offered in a browse list; a null FullPath is the entry that asks for another folder.</summary>
    [Serializable]
    public class BrowseLocations
    {
        public string FullPath { get; set; }
        public string DisplayName { get; set; }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
