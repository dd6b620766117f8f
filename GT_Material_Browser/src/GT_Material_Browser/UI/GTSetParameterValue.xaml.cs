// ReSharper disable once CheckNamespace
namespace GT_Material_Browser.UI
{
  /// <summary>
  ///   Interaction logic for GTSetParameterValue.xaml
  /// </summary>
  public partial class GTSetParameterValue
  {
    /// <summary>
    /// Only builds the controls from the XAML; the entered value is read elsewhere.
    /// </summary>
    public GTSetParameterValue()
    {
      InitializeComponent();
    }
  }
}
