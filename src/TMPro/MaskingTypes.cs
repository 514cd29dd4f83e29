/*
 * Masking modes: off, hard or soft, numbered zero to two.
 */
using UnityEngine;

namespace TMPro
{
    public enum MaskingTypes { MaskOff = 0, MaskHard = 1, MaskSoft = 2 };
}
