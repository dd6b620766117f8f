using System.Linq;
using GT_Material_Browser.Enum;
using GTUI.ViewModel;

namespace GT_Material_Browser.Daten
{
    /// <summary>
    /// A reference of a material file to another file (bend table, cross hatch, appearance or
    /// texture) and whether that file was found.
    /// </summary>
    public class GTReference : GTBindableBaseNoValidation
    {
        private GTRefStatus _refStatus;

        public GTReference(string name, string value, GTReferenceType refType)
        {
            Name = name;
            Value = value;
            RefType = refType;
        }

        public string Name { get; }

        public virtual GTRefStatus RefStatus
        {
            get => _refStatus;
            set => SetProperty(ref _refStatus, value);
        }

        public GTReferenceType RefType { get; }

        public string Value { get; }

        protected override void ChangeSetting(string propertyName)
        {
        }
    }

    /// <summary>
    /// A reference to an appearance of the global DMT file, with the textures that appearance
    /// uses.
    /// </summary>
    public class GTDmtReference : GTReference
    {
        public GTDmtReference(string name, string value, GTReferenceType refType) : base(name, value, refType)
        {
            TextureRefs.CollectionChanged += (sender, e) => OnPropertyChanged(nameof(RefStatus));
            TextureRefs.ItemPropertyChanged += (sender, e) => OnPropertyChanged(nameof(RefStatus));
        }

        /// <summary>
        /// With textures the status says how many of them were found: All, Partly or None.
        /// </summary>
        public override GTRefStatus RefStatus
        {
            get
            {
                if (!TextureRefs.Any())
                    return base.RefStatus;

                var found = TextureRefs.Count(x => x.RefStatus == GTRefStatus.All);
                return found == TextureRefs.Count ? GTRefStatus.All : found == 0 ? GTRefStatus.None : GTRefStatus.Partly;
            }
            set => base.RefStatus = value;
        }

        public TrulyObservableCollection<GTReference> TextureRefs { get; } = new TrulyObservableCollection<GTReference>();
    }
}
