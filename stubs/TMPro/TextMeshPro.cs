// Stand-in for TextMeshPro's TextMeshPro component: text shown in the world (not on a canvas).
namespace TMPro
{
    public class TextMeshPro : TMP_Text
    {
    }
}
