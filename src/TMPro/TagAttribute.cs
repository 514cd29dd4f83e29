/*
 * Locates a tag attribute by its start index and length, with a hash.
 */
namespace TMPro
{
    public struct TagAttribute
    {
        public int startIndex;
        public int length;
        public int hashCode;
    }
}
