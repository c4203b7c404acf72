namespace ZuiOSLib
{
    /// <summary>The author details offered again at the next gallery upload.</summary>
    public partial class InterfaceSettings
    {
        public string UploadAuthor { get; set; }
        public string UploadEmail { get; set; }
        public string UploadSchool { get; set; }
    }
}
