// Stand-in for TextMeshPro's TextMeshProUGUI component: text shown on a UI canvas.
namespace TMPro
{
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
