/*
 * Starts a DOTween rotation of this object toward EndValue in Start, using the inspector's
 * duration, rotate mode, speed-based flag, loop count, loop type and ease, and kills that tween
 * when the object is destroyed.
 */
using UnityEngine;
using DG.Tweening;

public class DORotate : MonoBehaviour
{
    public Vector3 EndValue = Vector3.zero;

    public float Duration;

    public RotateMode RotateMode;

    public bool SpeedBased;

    public int Loops = 1;

    public LoopType LoopType;

    public Ease Ease = Ease.Linear;

    private Tweener _RotationTween;

    private void Start()
    {
        _RotationTween = gameObject.transform.DORotate(EndValue, Duration, RotateMode).SetSpeedBased(SpeedBased).SetLoops(Loops, LoopType).SetEase(Ease);
    }

    private void OnDestroy()
    {
        if (_RotationTween != null)
        {
            DOTween.Kill(_RotationTween);
        }
    }
}
