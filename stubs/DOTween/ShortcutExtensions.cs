// Stand-in for DOTween (DG.Tweening): a small working replacement. This file holds the shortcut
// tweens on engine objects (transforms, camera, renderers, UI, text, material floats) and
// DOKill. Each tween's target is the object it is called on, so DOTween.Kill(that object) and
// DOKill find it. Punches and shakes oscillate and end exactly at their start value.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        internal static Tweener Float(object target, Func<float> get, Action<float> set, float endValue, float duration)
        {
            return new Tweener(target, () => new Vector3(get(), 0f, 0f), v => set(v.x), new Vector3(endValue, 0f, 0f), duration);
        }

        internal static Tweener Snap(Tweener t, bool snapping)
        {
            t._Snapping = snapping;
            return t;
        }

        public static Tweener DOFloat(this Material target, float endValue, string property, float duration)
        {
            return Float(target, () => target.GetFloatInternal(property), v => target.SetFloatInternal(property, v), endValue, duration);
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Snap(new Tweener(target, () => target.localPosition, v => target.localPosition = v, endValue, duration), snapping);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Snap(Float(target, () => target.localPosition.y, y => { Vector3 p = target.localPosition; p.y = y; target.localPosition = p; }, endValue, duration), snapping);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Snap(new Tweener(target, () => target.position, v => target.position = v, endValue, duration), snapping);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Snap(Float(target, () => target.position.x, x => { Vector3 p = target.position; p.x = x; target.position = p; }, endValue, duration), snapping);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Snap(Float(target, () => target.position.y, y => { Vector3 p = target.position; p.y = y; target.position = p; }, endValue, duration), snapping);
        }

        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration)
        {
            return Float(target, () => target.orthographicSize, v => target.orthographicSize = v, endValue, duration);
        }

        /// <summary>Swings the scale toward start + punch and back, vibrato times, fading to the start.</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            Func<float, Vector3> path = f =>
            {
                double s = Math.Sin(Math.PI * f * (vibrato + 1));
                if (s < 0) s *= elasticity;
                return punch * (float)(s * (1.0 - f));
            };
            return new Tweener(target, () => target.localScale, v => target.localScale = v, Vector3.zero, duration, path);
        }

        /// <summary>To Euler angles, each axis the shortest way round.</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            // The mode argument is never read, so every rotation takes the shortest way on each
            // axis. DOTween also honours FastBeyond360, WorldAxisAdd and LocalAxisAdd.
            Tweener t = new Tweener(target, () => target.rotation.eulerAngles, v => target.rotation = Quaternion.Euler(v), endValue, duration);
            t._Fast = true;
            return t;
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return Float(target, () => target.localScale.y, y => { Vector3 s = target.localScale; s.y = y; target.localScale = s; }, endValue, duration);
        }

        /// <summary>Shakes the camera's local position in its plane.</summary>
        public static Tweener DOShakePosition(this Camera target, float duration, float strength = 3f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            Transform tr = target.transform;
            return new Tweener(target, () => tr.localPosition, v => tr.localPosition = v, Vector3.zero, duration, Shake(duration, strength, vibrato, randomness, fadeOut, false));
        }

        /// <summary>Shakes the local position in the x-y plane.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            return Snap(new Tweener(target, () => target.localPosition, v => target.localPosition = v, Vector3.zero, duration, Shake(duration, strength, vibrato, randomness, fadeOut, false)), snapping);
        }

        /// <summary>Shakes the rotation about z, as offsets on the rotation read at start-up.</summary>
        public static Tweener DOShakeRotation(this Transform target, float duration, float strength = 90f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            Quaternion start = Quaternion.identity;
            Func<Vector3> get = () => { start = target.rotation; return Vector3.zero; };
            return new Tweener(target, get, v => target.rotation = start * Quaternion.Euler(v), Vector3.zero, duration, Shake(duration, strength, vibrato, randomness, fadeOut, true));
        }

        /// <summary>
        /// A path through vibrato-per-second random points, each turned about half a turn from the
        /// last (give or take randomness degrees), shrinking to zero when fading out, ending at zero.
        /// </summary>
        static Func<float, Vector3> Shake(float duration, float strength, int vibrato, float randomness, bool fadeOut, bool aboutZ)
        {
            int n = Math.Max(2, (int)Math.Round(vibrato * duration));
            Vector3[] points = new Vector3[n + 1];
            double angle = DOTween.Random.NextDouble() * 360.0;
            for (int i = 1; i < n; i++)
            {
                float size = fadeOut ? strength * (n - i) / n : strength;
                double rad = angle * Math.PI / 180.0;
                points[i] = aboutZ ? new Vector3(0f, 0f, size * (float)Math.Cos(rad)) : new Vector3(size * (float)Math.Cos(rad), size * (float)Math.Sin(rad), 0f);
                angle += 180.0 + (DOTween.Random.NextDouble() * 2.0 - 1.0) * randomness;
            }
            return f =>
            {
                float x = Math.Min(Math.Max(f, 0f), 1f) * n;
                int i = Math.Min((int)x, n - 1);
                return points[i] + (points[i + 1] - points[i]) * (x - i);
            };
        }
    }

    public static class ShortcutExtensions43
    {
        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return ShortcutExtensions.Float(target, () => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue, duration);
        }
    }

    public static class ShortcutExtensions46
    {
        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            Tweener t = ShortcutExtensions.Float(target, () => target.anchoredPosition.y, y => { Vector2 p = target.anchoredPosition; p.y = y; target.anchoredPosition = p; }, endValue, duration);
            return ShortcutExtensions.Snap(t, snapping);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return ShortcutExtensions.Float(target, () => target.alpha, a => target.alpha = a, endValue, duration);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return ShortcutExtensions.Float(target, () => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue, duration);
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return DOFade((Graphic)target, endValue, duration);
        }
    }

    public static class ShortcutExtensionsTMPText
    {
        public static Tweener DOFade(this TMP_Text target, float endValue, float duration)
        {
            return ShortcutExtensions46.DOFade((Graphic)target, endValue, duration);
        }
    }
}
