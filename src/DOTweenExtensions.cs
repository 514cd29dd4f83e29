/*
 * Runs a callback after a delay by starting a zero-length dummy tween with that delay.
 */
using System;
using DG.Tweening;

public static class DOTweenExtensions {
    public static void Wait(this float time, Action callback) {

        float temp = 0;
        DOTween.To(() => temp, x => temp = x, 0, 0).SetDelay(time).OnComplete(() => { callback(); });
    }
}
