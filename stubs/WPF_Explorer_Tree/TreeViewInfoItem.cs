// Stands in for the WPF_Explorer_Tree sample's TreeViewInfoItem (not to be had): what a folder
// node of an explorer tree carries in its Tag.
namespace WPF_Explorer_Tree
{
    public class TreeViewInfoItem
    {
        public string fullPath;

        /// <summary>True when the folder itself holds project files (so it is not expanded further).</summary>
        public bool hasProjectFiles;

        public TreeViewInfoItem(string fullPath, bool hasProjectFiles)
        {
            this.fullPath = fullPath;
            this.hasProjectFiles = hasProjectFiles;
        }
    }
}
