/*
 * DontRender is zero; Render sets all eight low bits.
 */
namespace TMPro
{
    public enum TextRenderFlags { DontRender = 0x0, Render = 0xFF }
}
