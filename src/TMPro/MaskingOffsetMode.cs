/*
 * Masking offset given either as a percentage or in pixels.
 */
using UnityEngine;

namespace TMPro
{
    public enum MaskingOffsetMode { Percentage, Pixel };
}
