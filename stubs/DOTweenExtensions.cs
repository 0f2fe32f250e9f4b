// Stand-in for DOTween (DG.Tweening): the settings, callbacks and the shortcut extension methods the
// game calls (DOFade, DOMove, DOAnchorPos, DOJump, DOShakePosition, DOKill ...). It is not DOTween:
// small own code written from the game's calls. Every shortcut records its receiver as the tween's
// target, so DOTween.Kill(target) and DOKill find it.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Unlike DOTween, these settings check neither for a null tween nor for a killed one: a null
    /// tween throws here, where DOTween returns it untouched.
    /// </summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            t.easeCurve = null;
            return t;
        }

        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            t.easeCurve = animCurve;
            return t;
        }

        /// <summary>-1 loops forever.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops < 0 ? -1 : Math.Max(1, loops);
            t.loopType = loopType;
            return t;
        }

        /// <summary>The object that DOTween.Kill(target) finds it by.</summary>
        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            t.target = target;
            return t;
        }

        /// <summary>true: the tween runs on unscaled time, ignoring Time.timeScale.</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.ignoreTimeScale = isIndependentUpdate;
            return t;
        }

        /// <summary>The end value counts from the start value.</summary>
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween
        {
            t.isRelative = isRelative;
            return t;
        }

        /// <summary>Tweens from the given value to the current one; the target jumps there at once.</summary>
        public static T From<T>(this T t, bool isRelative = false) where T : Tweener
        {
            t.DoFrom(isRelative);
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStart = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onKill = action;
            return t;
        }

    }

    /// <summary>Control calls. Like DOTween's, they accept a null tween and then do nothing.</summary>
    public static class TweenExtensions
    {
        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null)
            {
                t.playing = false;
            }
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && t.active)
            {
                t.playing = true;
            }
            return t;
        }

        public static void Restart(this Tween t)
        {
            if (t != null && t.active)
            {
                t.Rewind();
                t.playing = true;
            }
        }

        /// <summary>Kills the tween: OnKill fires, OnComplete does not unless complete is true.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t != null)
            {
                t.DoKill(complete);
            }
        }

        public static bool IsPlaying(this Tween t)
        {
            return t != null && t.active && t.playing && !t.completed;
        }

        public static float Duration(this Tween t, bool includeLoops = true)
        {
            if (t == null)
            {
                return 0f;
            }
            return includeLoops ? t.FullDuration : t.duration;
        }

        /// <summary>Yield it in a coroutine to wait until the tween completes or is killed.</summary>
        public static CustomYieldInstruction WaitForCompletion(this Tween t)
        {
            return t == null ? null : new WaitForTween(t);
        }
    }

    public static class ShortcutExtensions
    {
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        #region Fades

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return TweenValues.Float(target, () => target.alpha, v => target.alpha = v, endValue, duration);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return TweenValues.Float(target, () => target.color.a, v => target.color = WithAlpha(target.color, v), endValue, duration);
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return TweenValues.Float(target, () => target.color.a, v => target.color = WithAlpha(target.color, v), endValue, duration);
        }

        public static Tweener DOFade(this Material target, float endValue, float duration)
        {
            return TweenValues.Float(target, () => target.color.a, v => target.color = WithAlpha(target.color, v), endValue, duration);
        }

        /// <summary>Fades the volume.</summary>
        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            return TweenValues.Float(target, () => target.volume, v => target.volume = v, endValue, duration);
        }

        private static Color WithAlpha(Color color, float alpha)
        {
            color.a = alpha;
            return color;
        }

        #endregion

        #region Values

        public static Tweener DOFloat(this Material target, float endValue, string property, float duration)
        {
            return TweenValues.Float(target, () => target.GetFloat(property), v => target.SetFloat(property, v), endValue, duration);
        }

        public static Tweener DOValue(this Slider target, float endValue, float duration)
        {
            return TweenValues.Float(target, () => target.value, v => target.value = v, endValue, duration);
        }

        /// <summary>Counts the text from one whole number to another.</summary>
        public static Tweener DOCounter(this TMP_Text target, int fromValue, int endValue, float duration)
        {
            // The number is written plainly, so 1500 shows as "1500"; DOTween's DOCounter adds a
            // thousands separator by default.
            return TweenValues.Float(target, () => fromValue, v => target.text = ((int)Math.Round(v)).ToString(), endValue, duration);
        }

        #endregion

        #region Transform

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return TweenValues.Vec3(target, () => target.position, v => target.position = v, endValue, duration);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return TweenValues.Vec3(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return TweenValues.Vec3(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return TweenValues.Float(target, () => target.localScale.y, v =>
            {
                Vector3 scale = target.localScale;
                scale.y = v;
                target.localScale = scale;
            }, endValue, duration);
        }

        /// <summary>Pushes the scale towards scale + punch and springs back to where it was.</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            // elasticity is ignored here; in DOTween it sets how far the scale swings past its
            // start when it springs back.
            return TweenValues.Offset(target, () => target.localScale, v => target.localScale = v,
                x => punch * ((float)Math.Sin(x * Math.Max(1, vibrato) * Math.PI) * (1f - x)), duration);
        }

        /// <summary>
        /// randomness and snapping are ignored in both shake overloads, unlike DOTween, where
        /// randomness spreads the shake directions and snapping rounds the positions to whole
        /// numbers.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            return TweenValues.Offset(target, () => target.localPosition, v => target.localPosition = v,
                TweenValues.Shake(strength, vibrato, fadeOut), duration);
        }

        public static Tweener DOShakePosition(this Camera target, float duration, float strength, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            Transform transform = target.transform;
            return TweenValues.Offset(target, () => transform.localPosition, v => transform.localPosition = v,
                TweenValues.Shake(strength, vibrato, fadeOut), duration);
        }

        /// <summary>Jumps to the end position; like DOTween this returns a Sequence.</summary>
        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            // snapping is ignored here, unlike DOTween, which rounds the positions to whole
            // numbers when it is true.
            return Jump(target, () => target.position, v => target.position = v, endValue, jumpPower, numJumps, duration);
        }

        public static Sequence DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            return Jump(target, () => target.localPosition, v => target.localPosition = v, endValue, jumpPower, numJumps, duration);
        }

        private static Sequence Jump(Transform target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            Sequence sequence = DOTween.Sequence();
            sequence.target = target;
            Tweener jump = TweenValues.Setup(new JumpTweener(getter, setter, endValue, jumpPower, numJumps), target, duration);
            sequence.Append(jump);
            return sequence;
        }

        #endregion

        #region RectTransform

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return TweenValues.Vec2(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            return TweenValues.Float(target, () => target.anchoredPosition.y, v =>
            {
                Vector2 position = target.anchoredPosition;
                position.y = v;
                target.anchoredPosition = position;
            }, endValue, duration);
        }

        public static Tweener DOShakeAnchorPos(this RectTransform target, float duration, float strength, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            return TweenValues.Offset(target,
                () => new Vector3(target.anchoredPosition.x, target.anchoredPosition.y, 0f),
                v => target.anchoredPosition = new Vector2(v.x, v.y),
                TweenValues.Shake(strength, vibrato, fadeOut), duration);
        }

        #endregion
    }
}
