/*
 * Caret position values: none, left or right, numbered zero to two.
 */
namespace TMPro
{
    public enum CaretPosition { None = 0, Left = 1, Right = 2 };
}
