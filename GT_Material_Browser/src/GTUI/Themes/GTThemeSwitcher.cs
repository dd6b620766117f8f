/*
 * Swaps the application's theme: each public method applies one named theme by removing every
 * merged dictionary loaded from /GTUI/Themes/, adding that theme's dictionary and saving the name
 * in the config.
 */
using System;
using System.Linq;
using System.Windows;

namespace GTUI.Themes
{
    /// <summary>
    /// Replaces the theme dictionary (GTUI/Themes/&lt;name&gt;.xaml) in the application's resources and
    /// stores the theme in the config.
    /// </summary>
    public static class GTThemeSwitcher
    {
        public static bool BlueTheme() => Apply(GTAppConsts.BlueTheme);

        public static bool DarkTheme() => Apply(GTAppConsts.DarkTheme);

        public static bool LightTheme() => Apply(GTAppConsts.LightTheme);

        private static bool Apply(string name)
        {
            var merged = Application.Current.Resources.MergedDictionaries;
            // ToList copies the matches first, since removing from the live collection while
            // enumerating it would throw.
            foreach (var old in merged.Where(d => d.Source != null && d.Source.OriginalString.StartsWith("/GTUI/Themes/")).ToList())
                merged.Remove(old);
            merged.Add(new ResourceDictionary { Source = new Uri($"/GTUI/Themes/{name}.xaml", UriKind.Relative) });

            GTGlobals.Config.Set(GTAppConsts.ThemeConfigKey, name);
            return true;
        }
    }
}
