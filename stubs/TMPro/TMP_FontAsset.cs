// Stand-in for TextMeshPro's TMP_FontAsset: a font asset. The fonts are missing art, so it holds
// nothing.
using UnityEngine;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject
    {
    }
}
