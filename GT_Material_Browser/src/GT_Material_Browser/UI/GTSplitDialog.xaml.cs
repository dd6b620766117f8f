// ReSharper disable once CheckNamespace
namespace GT_Material_Browser.UI
{
  /// <summary>
  ///   Interaction logic for GTSplitDialog.xaml
  /// </summary>
  public partial class GTSplitDialog
  {
    /// <summary>
    /// Only builds the controls from the XAML; split, parameter list and fallback are handled
    /// elsewhere.
    /// </summary>
    public GTSplitDialog()
    {
      InitializeComponent();
    }
  }
}
