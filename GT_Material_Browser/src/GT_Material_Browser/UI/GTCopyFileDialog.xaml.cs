// ReSharper disable once CheckNamespace
namespace GT_Material_Browser.UI
{
  /// <summary>
  ///   Interaction logic for GTCopyFileDialog.xaml
  /// </summary>
  public partial class GTCopyFileDialog
  {
    /// <summary>
    /// Only builds the controls from the XAML; the entered name is read elsewhere.
    /// </summary>
    public GTCopyFileDialog()
    {
      InitializeComponent();
    }
  }
}
