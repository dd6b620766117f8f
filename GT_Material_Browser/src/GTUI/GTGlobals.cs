using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace GTUI
{
    /// <summary>
    /// Application wide objects.
    /// </summary>
    public static class GTGlobals
    {
        /// <summary>
        /// The language and theme of the last run, kept in the user's application data.
        /// </summary>
        public static GTConfig Config { get; } = new GTConfig(Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "galrora", GTAppConsts.AppAbbreviation + ".config"));
    }

    /// <summary>
    /// "key=value" lines in a file, written on every change. Language and theme have defaults.
    /// </summary>
    public class GTConfig
    {
        private readonly string _path;
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>
        {
            { GTAppConsts.LangConfigKey, CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "de" ? "de" : "en" },
            { GTAppConsts.ThemeConfigKey, GTAppConsts.BlueTheme }
        };

        public GTConfig(string path)
        {
            _path = path;
            if (!File.Exists(path))
                return;

            foreach (var line in File.ReadAllLines(path).Where(l => l.Contains("=")))
                _values[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
        }

        public string Get(string key) => _values.TryGetValue(key, out var value) ? value : null;

        public void Set(string key, string value)
        {
            _values[key] = value;
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            File.WriteAllLines(_path, _values.Select(v => v.Key + "=" + v.Value));
        }
    }
}
