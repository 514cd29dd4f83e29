/*
 * Internal tween target: applies a progress fraction and reports duration, time-scale use and
 * validity.
 */
using UnityEngine;

namespace UnityEngine.UI.CoroutineTween
{
    internal interface ITweenValue
    {
        void TweenValue(float floatPercentage);

        bool ignoreTimeScale { get; }
        float duration { get; }
        bool ValidTarget();
    }
}
