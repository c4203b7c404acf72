// Stands in for the WPF_Explorer_Tree sample's TreeViewInfoItem (not to be had): what a folder
// node of an explorer tree carries in its Tag.
namespace WPF_Explorer_Tree
{
    public class TreeViewInfoItem
    {
        public string fullPath;

        /// <summary>hasProjectFiles is taken as callers pass it; nothing reads it back, so it is not kept.</summary>
        public TreeViewInfoItem(string fullPath, bool hasProjectFiles)
        {
            this.fullPath = fullPath;
        }
    }
}
