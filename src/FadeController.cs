/*
 * Fades the Fader image's alpha to 1 or 0 over half a second and reports IsFading while a fade
 * runs. SetUpdate(true) runs the tween on unscaled time, so fades still finish while
 * Time.timeScale is zero.
 */
using DG.Tweening;
using JalraTra.Core.Common;
using UnityEngine;
using UnityEngine.UI;

public class FadeController : Singleton<FadeController>
{
    public Image Fader;

    public FadeController()
    {

    }

    public bool IsFading { get; private set; }

    public void FadeToBlack(TweenCallback callback)
    {
        IsFading = true;

        Fader.DOFade(1.0f, 0.5f).SetUpdate(true).OnComplete(delegate ()
        {
            if (callback != null)
            {
                callback();
            }

            IsFading = false;
        });
    }

    public void FadeFromBlack(TweenCallback callback = null)
    {
        IsFading = true;

        if (callback != null)
        {
            Fader.DOFade(0f, 0.5f).SetUpdate(true).OnComplete(delegate ()
            {
                // The callback runs while IsFading is still true, and IsFading is cleared only
                // after it returns, as in FadeToBlack.
                callback();
                IsFading = false;
            }); 
        }
        else
        {
            Fader.DOFade(0f, 0.5f).SetUpdate(true).OnComplete(delegate ()
            {
                IsFading = false;
            });
        }
    }
}
