/*
 * Serializable pair holding a regular and an italic font asset.
 */
namespace TMPro
{
    [System.Serializable]
    public struct TMP_FontWeights
    {

        public TMP_FontAsset regularTypeface;
        public TMP_FontAsset italicTypeface;
    }
}
