// ReSharper disable once CheckNamespace
namespace GT_Material_Browser.UI
{
  /// <summary>
  ///   Interaction logic for GTAddParameterDialog.xaml
  /// </summary>
  public partial class GTAddParameterDialog
  {
    /// <summary>
    /// Only builds the controls from the XAML; name, type and description are read elsewhere.
    /// </summary>
    public GTAddParameterDialog()
    {
      InitializeComponent();
    }
  }
}
