// ReSharper disable once CheckNamespace
namespace GT_Material_Browser.UI
{
  /// <summary>
  ///   Interaction logic for GTSelectDescriptionDialog.xaml
  /// </summary>
  public partial class GTSelectDescriptionDialog
  {
    /// <summary>
    /// Only builds the controls from the XAML; no selection logic lives in this class.
    /// </summary>
    public GTSelectDescriptionDialog()
    {
      InitializeComponent();
    }
  }
}
