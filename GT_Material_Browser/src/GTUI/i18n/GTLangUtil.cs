using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;

namespace GTUI.i18n
{
    /// <summary>
    /// Switches the language dictionary (i18N/lang.&lt;code&gt;.xaml) in the application's resources
    /// and translates resource keys.
    /// </summary>
    public static class GTLangUtil
    {
        /// <summary>
        /// Loads the dictionary of "De" or "En" (any case), replaces the one loaded before, sets the
        /// UI culture and stores the language in the config.
        /// </summary>
        public static void SwitchLanguage(string lang)
        {
            var code = lang.ToLower();
            var dictionary = new ResourceDictionary
            {
                Source = new Uri($"/{GTAppConsts.GlobalizeDir}/lang.{code}.xaml", UriKind.Relative)
            };
            var merged = Application.Current.Resources.MergedDictionaries;
            foreach (var old in merged.Where(d => d.Source != null && d.Source.OriginalString.Contains($"/{GTAppConsts.GlobalizeDir}/")).ToList())
                merged.Remove(old);
            merged.Add(dictionary);

            Thread.CurrentThread.CurrentUICulture = new CultureInfo(code);
            GTGlobals.Config.Set(GTAppConsts.LangConfigKey, code);
        }

        /// <summary>
        /// The text of the resource key with the arguments put in, or the key itself when it is no
        /// resource.
        /// </summary>
        public static string GetTranslation(this string key, params object[] args)
        {
            if (key == null || !(Application.Current?.TryFindResource(key) is string text))
                return key;

            return args.Length == 0 ? text : string.Format(text, args);
        }

        public static string GetCurrentCultureName() => CultureInfo.CurrentUICulture.Name;
    }
}
