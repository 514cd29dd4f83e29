namespace TMPro
{
    /// <summary>
    /// Describes one page. The indices point into the text's characters, and the three floats are
    /// page-wide extremes used for vertical layout.
    /// </summary>
    public struct TMP_PageInfo
    {
        public int firstCharacterIndex;    // The index of the first character of the page.
        public int lastCharacterIndex;      // The index of the last character of the page.
        public float ascender;                   // The maximum ascender value for the page.
        public float baseLine;                  // The maximum baseline value for the page.
        public float descender;                  // The maximum descender value for the page.
    }
}
