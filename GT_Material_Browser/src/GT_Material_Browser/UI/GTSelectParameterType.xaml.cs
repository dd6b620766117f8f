namespace GT_Material_Browser.UI
{
  /// <summary>
  ///   Interaction logic for GTSelectParameterType.xaml
  /// </summary>
  public partial class GTSelectParameterType
  {
    /// <summary>
    /// Only builds the controls from the XAML; the type list and OK handling live elsewhere.
    /// </summary>
    public GTSelectParameterType()
    {
      InitializeComponent();
    }
  }
}
