/*
 * A color swatch button that tints itself with its AttireColorData's color, reports clicks through
 * OnButtonClick, plays the shared button sound and toggles its on image when selected.
 */
using UnityEngine;
using UnityEngine.UI;

using JalraTra.Core.Common;

[RequireComponent(typeof(Button))]
public class ColorButton : MonoBehaviour
{
    public delegate void CharacterColorButtonDelegate(ColorButton characterColorButton);
    public event CharacterColorButtonDelegate OnButtonClick;

    public Image ColorImage;
    public GameObject OnImage;

    public AttireColorData Data { get; private set; }

    public void SetData(AttireColorData attireColorData)
    {
        Data = attireColorData;

        ColorImage.color = Data.AttireColor;
    }

    public void HandleButtonClick()
    {
        if(OnButtonClick != null)
        {
            OnButtonClick(this);
        }

        // The sound plays even when no handler is subscribed.
        Singleton<SFXController>.Instance.PlayButtonSound();
    }

    public void SetSelected(bool selected)
    {
        OnImage.SetActive(selected);
    }
}
