namespace TMPro
{
    /// <summary>
    /// Structure representing the information about a sprite being rendered.
    /// </summary>
    public struct TMP_SpriteInfo
    {
        /// <summary>
        /// Links a sprite to its character index and vertex index within the text's arrays.
        /// </summary>
        public int spriteIndex;
        public int characterIndex;
        public int vertexIndex;
    }
}
