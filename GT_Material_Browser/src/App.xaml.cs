using System.Windows;
using GTUI;
using GTUI.i18n;
using GTUI.ViewModel;

namespace GT_Material_Browser
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The language and theme of the last run are applied before the main window opens.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            GTLangUtil.SwitchLanguage(GTGlobals.Config.Get(GTAppConsts.LangConfigKey));
            GTAbstractMainViewModel.ChangeTheme(GTGlobals.Config.Get(GTAppConsts.ThemeConfigKey));
            base.OnStartup(e);
        }
    }
}
