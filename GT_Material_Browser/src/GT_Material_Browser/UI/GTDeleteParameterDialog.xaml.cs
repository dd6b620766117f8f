// ReSharper disable once CheckNamespace
namespace GT_Material_Browser.UI
{
  /// <summary>
  ///   Interaction logic for GTDeleteParameterDialog.xaml
  /// </summary>
  public partial class GTDeleteParameterDialog
  {
    /// <summary>
    /// Only builds the controls from the XAML; the list is filled and read elsewhere.
    /// </summary>
    public GTDeleteParameterDialog()
    {
      InitializeComponent();
    }
  }
}
