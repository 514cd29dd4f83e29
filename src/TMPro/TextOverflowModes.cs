namespace TMPro
{
    /// <summary>
    /// Other overflow modes include Linked Text which allows text to overflow and continue into a linked text object.
    /// </summary>
    public enum TextOverflowModes
    {
        /// <summary>
        /// The values are explicit, so reordering members keeps each mode's number.
        /// </summary>
        Overflow = 0, Ellipsis = 1, Masking = 2, Truncate = 3, ScrollRect = 4, Page = 5
    }
}
