// Stand-in for MahApps.Metro's icon pack (the library is not served by the package registry): the
// control shows the name of its kind instead of a drawn icon.
using System.Windows.Controls;

namespace MahApps.Metro.IconPacks
{
    public enum PackIconMaterialKind
    {
        HomeOutline,
        FileTree,
        HelpCircle,
        Lifebuoy
    }

    public class PackIconMaterial : ContentControl
    {
        private PackIconMaterialKind _kind;

        public PackIconMaterialKind Kind
        {
            get => _kind;
            set
            {
                _kind = value;
                Content = value.ToString();
            }
        }
    }
}
