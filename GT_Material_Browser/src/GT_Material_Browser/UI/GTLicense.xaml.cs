/*
 * Shows the license text in a wrapping text box, choosing a German or English file by the current
 * UI culture and reading it from the assembly's packaged Lic folder; if the resource stream is
 * missing, the text is left empty.
 */
using System;
using System.IO;
using System.Windows;
using GTUI.i18n;

// ReSharper disable once CheckNamespace
namespace GT_Material_Browser.UI
{
  /// <summary>
  ///   Interaction logic for GTLicense.xaml
  /// </summary>
  public partial class GTLicense
  {
    public GTLicense()
    {
      InitializeComponent();
      license.TextWrapping = TextWrapping.Wrap;
      license.Text = GetLicTextForCurrentLanguage();
    }

    private static string GetLicTextForCurrentLanguage()
    {
      string cultureName = GTLangUtil.GetCurrentCultureName();
      // Only the language part before the first hyphen is compared, so "de-AT" and "de" both pick
      // the German file, while any other culture, such as "fr-FR", gets the English one.
      string filename = ( cultureName.IndexOf( "-", StringComparison.Ordinal ) > 0
                              ? cultureName.Substring( 0, cultureName.IndexOf( "-", StringComparison.Ordinal ) )
                                           .Equals( "de", StringComparison.OrdinalIgnoreCase )
                              : cultureName.Equals( "de", StringComparison.OrdinalIgnoreCase ) )
                            ? "lic.de.txt"
                            : "lic.en.txt";

      var res = Application.GetResourceStream( new Uri( "/GT_Material_Browser;component/Lic/" + filename,
                                                        UriKind.Relative ) );
      if( res?.Stream == null )
        return string.Empty;

      using( var reader = new StreamReader( res.Stream ) )
        return reader.ReadToEnd();
    }
  }
}
