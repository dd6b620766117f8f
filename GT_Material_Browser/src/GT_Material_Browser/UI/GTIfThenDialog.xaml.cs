// ReSharper disable once CheckNamespace
namespace GT_Material_Browser.UI
{
  /// <summary>
  ///   Interaction logic for GTIfThenDialog.xaml
  /// </summary>
  public partial class GTIfThenDialog
  {
    /// <summary>
    /// Only builds the controls from the XAML; both texts are read elsewhere.
    /// </summary>
    public GTIfThenDialog()
    {
      InitializeComponent();
    }
  }
}
