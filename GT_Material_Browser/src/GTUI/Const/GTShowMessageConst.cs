/*
 * Enum whose None value is zero, so an unset value reads as None.
 */
namespace GTUI.Const
{
    public enum GTShowMessageConst
    {
        None = 0,
        Default = 1
    }
}
