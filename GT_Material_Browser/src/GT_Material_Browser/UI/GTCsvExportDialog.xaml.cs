using System.Windows.Controls;

// ReSharper disable once CheckNamespace
namespace GT_Material_Browser.UI
{
  /// <summary>
  ///   Interaction logic for GTCsvExportDialog.xaml
  /// </summary>
  public partial class GTCsvExportDialog : UserControl
  {
    /// <summary>
    /// Only builds the controls from the XAML; the separator text and both buttons are read and
    /// wired elsewhere.
    /// </summary>
    public GTCsvExportDialog() => InitializeComponent();
  }
}
