/*
 * Three enums for name status, reference status and reference kind, each numbered from zero, so
 * Equal, None and NotSupported are their defaults.
 */
using GTUI;

namespace GT_Material_Browser.Enum
{   
    public enum GTMaterialNameStatus
    {
        Equal,
        Different,
        Changed,
    }

    public enum GTRefStatus
    {
        None,
        Partly,
        All,
        Exists
    }

    public enum GTReferenceType
    {
        NotSupported,
        Appearance,
        Hatch,
        Texture,
        BendTable
    }

}
