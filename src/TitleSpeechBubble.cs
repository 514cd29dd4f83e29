using DG.Tweening;
using JalraTra.Core.Common;
using TMPro;
using UnityEngine;

public class TitleSpeechBubble : MonoBehaviour
{
    public string Text { set { TextObject.text = value; } }

    public TextMeshProUGUI TextObject;
    public float CloseTimeout = 5.0f;

    private int _ShowCount;

    /// <summary>
    /// The bubble fades in over 0.5 s. Old tweens are killed first so a running fade-out cannot
    /// finish and hide the bubble again.
    /// </summary>
    public void Show()
    {
        gameObject.SetActive(true);

        //
        // fade in
        //
        GetComponent<CanvasGroup>().DOKill();
        GetComponent<CanvasGroup>().alpha = 0;
        GetComponent<CanvasGroup>().DOFade(1, 0.5f);

        //
        // Hide ourselves after a while
        //
        if (CloseTimeout > 0.0f)
        {
            // Auto-hide is scheduled only when CloseTimeout is positive. Otherwise the bubble
            // stays until Hide is called. A later Show makes this timer's hide stale.
            int showCount = ++_ShowCount;
            CloseTimeout.Wait(() =>
            {
                if (showCount == _ShowCount)
                    Hide();
            });
        }
    }

    public void OKPressed()
    {
        Singleton<SFXController>.Instance.PlayButtonSound();

        Hide();
    }

    public void Hide()
    {
        // Unity's == reports a destroyed object as null, so a late timer call does nothing.
        if (this == null || gameObject == null)
        {
            return;
        }

        GetComponent<CanvasGroup>().alpha = 1;
        GetComponent<CanvasGroup>().DOFade(0, 0.5f).OnComplete(() =>
        {
            // The object may be destroyed during the 0.5 s fade.
            if (this == null || gameObject == null)
            {
                return;
            }

            gameObject.SetActive(false);
        });
    }
}
