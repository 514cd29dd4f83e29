/*
 * Text element kinds: either a character or a sprite.
 */
namespace TMPro
{

    public enum TMP_TextElementType { Character, Sprite }
}
