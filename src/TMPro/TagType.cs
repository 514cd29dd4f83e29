/*
 * Tag value types use separate bit values: none, numerical, string, color.
 */
namespace TMPro
{
    public enum TagType
    {
        None = 0x0,
        NumericalValue = 0x1,
        StringValue = 0x2,
        ColorValue = 0x4,
    }
}
