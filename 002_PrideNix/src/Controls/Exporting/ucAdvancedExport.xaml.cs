using System.Windows;
using System.Windows.Controls;

namespace PrideNix.Controls.Exporting {
  /// <summary>
  /// Interaction logic for ucAdvancedExport.xaml
  /// </summary>
  public partial class ucAdvancedExport : UserControl {
    /// <summary>
    /// Only builds the layout; nothing is filled or wired here.
    /// </summary>
    public ucAdvancedExport() {
      InitializeComponent();
    }
  }
}
