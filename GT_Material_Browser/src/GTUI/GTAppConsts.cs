/*
 * String constants for app names, two config keys, three theme names and a folder name; as const
 * values they are compiled into callers, so a change needs callers rebuilt.
 */
namespace GTUI
{


    /// <summary>
    /// Application wide constants
    /// </summary>
    public static class GTAppConsts
    {
        public const string AppName = "GENIUS TOOLS Material Browser";
        public const string AppAbbreviation = "GTMB";
        public const string AppTitle = "GENIUS TOOLS Material Browser";

        public const string LangConfigKey = "lang";
        public const string ThemeConfigKey = "theme";


        public const string BlueTheme = "BlueTheme";
        public const string LightTheme = "LightTheme";
        public const string DarkTheme = "DarkTheme";

        public const string GlobalizeDir = "i18N";
    }
}
