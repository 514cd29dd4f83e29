/*
 * Tag units: pixels, font units or percentage, numbered zero to two.
 */
namespace TMPro
{
    public enum TagUnits
    {
        Pixels = 0,
        FontUnits = 1,
        Percentage = 2
    }
}
