using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using GT_Material_Browser.Enum;
using GTUI.ViewModel;

namespace GT_Material_Browser.Daten
{
    /// <summary>
    /// A file or entry that material files can reference, and whether one of them does. The name
    /// is what a combo box writes into the cell.
    /// </summary>
    public class GTSimpleMatRef : GTBindableBaseNoValidation
    {
        private bool _isUsed;

        public GTSimpleMatRef(string name, bool isUsed = false)
        {
            Name = name;
            _isUsed = isUsed;
        }

        public bool IsUsed
        {
            get => _isUsed;
            set => SetProperty(ref _isUsed, value);
        }

        public string Name { get; protected set; }

        public override string ToString() => Name;

        protected override void ChangeSetting(string propertyName)
        {
        }
    }

    /// <summary>
    /// A hatch from a "*NAME, description" line of a .pat file, or the plain name of a *.xch.*
    /// file. Without a description the file name is shown instead.
    /// </summary>
    public class GTCrossHatch : GTSimpleMatRef
    {
        public GTCrossHatch(string line, string fileName) : base(line.TrimStart('*'))
        {
            var comma = Name.IndexOf(',');
            Description = comma < 0 ? fileName : Name.Substring(comma + 1).Trim();
            if (comma >= 0)
                Name = Name.Substring(0, comma);
            Name = Name.Trim();
        }

        public string Description { get; }
    }

    /// <summary>
    /// One appearance of a .dmt file, read from its lines: the name from the "material name" line,
    /// the colour of "ambient_color" (three values from 0 to 1) and the texture files that lines
    /// with "texture" in their key name.
    /// </summary>
    public class GTDmtAppearance : GTSimpleMatRef
    {
        private const string NameKey = "material name";

        /// <summary>
        /// The empty entry, which resets an appearance cell.
        /// </summary>
        public GTDmtAppearance() : base("")
        {
        }

        public GTDmtAppearance(List<string> lines) : base("")
        {
            foreach (var line in lines)
            {
                var words = line.Split(new[] { ' ', '\t', '=' }, System.StringSplitOptions.RemoveEmptyEntries);

                if (line.Contains(NameKey))
                    Name = line.Substring(line.IndexOf(NameKey) + NameKey.Length).Trim(' ', '\t', '=', '"');
                else if (words.Length > 3 && words[0].ToLower() == "ambient_color")
                    AmbientColorBrush = "#" + string.Concat(words.Skip(words.Length - 3).Select(ToHex));
                else if (words.Length > 1 && words[0].ToLower().Contains("texture") && Path.HasExtension(words.Last().Trim('"')))
                    DmtReferences.Add(new GTReference(words[0], Path.GetFileName(words.Last().Trim('"')), GTReferenceType.Texture));
            }
        }

        /// <summary>
        /// The ambient colour as "#RRGGBB", which a binding turns into a brush.
        /// </summary>
        public string AmbientColorBrush { get; } = "Transparent";

        public List<GTReference> DmtReferences { get; } = new List<GTReference>();

        private static string ToHex(string value)
        {
            var d = double.Parse(value, CultureInfo.InvariantCulture);
            return ((int)System.Math.Round(System.Math.Max(0, System.Math.Min(1, d)) * 255)).ToString("X2");
        }
    }
}
