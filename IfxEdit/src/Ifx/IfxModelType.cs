/*
 * Model kinds a DatFile is sorted by; UNKNOWN marks an undetermined type.
 */
using System.Windows;
using System.Windows.Interop;

namespace IfxEdit.Ifx
{
    public enum IfxModelType
    {
        UNKNOWN,
        SCREW,
        WASHER,
        NUT,
        INSERT,
        PIN
    }
}
