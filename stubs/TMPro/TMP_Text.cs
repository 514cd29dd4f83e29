// Stand-in for TextMeshPro's TMP_Text: the base of the text components, holding the text shown
// (and, as a Graphic, its colour). Nothing is laid out or drawn.
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : MaskableGraphic
    {
        string _Text = string.Empty;

        public string text
        {
            get { return _Text; }
            set { _Text = value; }
        }

        public void SetText(string text)
        {
            this.text = text;
        }
    }
}
