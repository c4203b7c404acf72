using System.Windows.Controls;
using ZuiOSLib;

namespace PrideNix.Controls.TitlesTabs {
  /// <summary>
  /// The list with the background the editor generates itself (the fisheye) as its first entry,
  /// which carries that background's information instead of a sample picture's.
  /// </summary>
  partial class ZuBackgroundImageList {

    AutoGenerateInformation autogenerate;

    public void SetAutogenerate (AutoGenerateInformation info) {
      autogenerate = info;
    }

    /// <summary>Builds the list again, led by the generated background when withAutogenerate is set and there is one.</summary>
    public void RefreshList (bool withAutogenerate) {
      contents.Children.Clear ();
      if (withAutogenerate && autogenerate != null) {
        var info = new ZuTitle.BackgroundImageInfo { Name = LocalizeTools.GetString ("_Fisheye"),
          ThumbnailImage = ZuVideoClip.CreateBackgroundImage (autogenerate, new System.Drawing.Size (120, 80)) };
        AddBackgroundImageEntry (info);
        GetItem (0).AutoGenerateInfo = autogenerate;
        GetItem (0).TheBackgroundImageInfo = null;
      }
      RefreshList ();
    }

    public int NumItems { get { return contents.Children.Count; } }

    internal ZuBackgroundImageEntry GetItem (int index) {
      return (ZuBackgroundImageEntry)contents.Children[index];
    }

    /// <summary>Shows the entry as the chosen one without choosing it again.</summary>
    public void SelectItem (int index) {
      foreach (ZuBackgroundImageEntry p in contents.Children)
        p.Selected = false;
      GetItem (index).Selected = true;
      selectedBackgroundInfo = GetItem (index).TheBackgroundImageInfo;
    }

    internal partial class ZuBackgroundImageEntry {
      internal AutoGenerateInformation AutoGenerateInfo;

      public AutoGenerateInformation GetAutoGenerateInfo () { return AutoGenerateInfo; }
    }
  }
}
