using DG.Tweening;
using UnityEngine;

/// <summary>
/// Popup that plays a scale-up tween on open before raising OnPopupDidOpen, and closes at once
/// without animation.
/// </summary>
public class PopupView : Popup {

    protected override void HandlePopupDidOpen() {
        // Animation
        transform.localScale = new Vector3(0.95f, 0.95f, 1.0f);
        // The view grows from 95 to 100 percent over a quarter second. Did-open listeners fire
        // only when the tween completes.
        transform.DOScale(1.0f, 0.25f).SetEase(Ease.OutBack).OnComplete(() => {
            base.HandlePopupDidOpen();
        });
    }

    protected override void HandlePopupWillClose() {
        InvokePopupWillClose();

        HandlePopupDidClose();
    }
}
