// Stand-in for DOTween (DG.Tweening): the static entry points, enums and delegates. It is not DOTween:
// small own code written from the game's calls. Tweens advance on the engine stand-in's clock
// (UnityEngine.StandIn.Ticked); see DOTweenTween.cs and DOTweenExtensions.cs.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public delegate void TweenCallback<in T>(T value);

    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    public enum Ease
    {
        Linear,
        InSine,
        OutSine,
        InOutSine,
        OutQuad,
        InQuart,
        OutQuart,
        InExpo,
        OutExpo,
        OutBack,
        InOutBack,
    }

    public enum LoopType
    {
        Restart,
        Yoyo,
    }

    public static class DOTween
    {
        /// <summary>Tweens that run on their own (not nested in a sequence), in creation order.</summary>
        private static readonly List<Tween> running = new List<Tween>();
        private static bool hooked;

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        /// <summary>
        /// Kills every running tween whose target is the given object; complete first sends them to
        /// their end. Returns how many were killed.
        /// </summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            int count = 0;
            foreach (Tween tween in running.ToArray())
            {
                if (tween.active && tween.target != null && ReferenceEquals(tween.target, targetOrId))
                {
                    tween.DoKill(complete);
                    count++;
                }
            }
            return count;
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return TweenValues.Float(null, () => getter(), v => setter(v), endValue, duration);
        }

        internal static void Register(Tween tween)
        {
            if (!hooked)
            {
                hooked = true;
                StandIn.Ticked += Tick;
            }
            running.Add(tween);
        }

        internal static void Unregister(Tween tween)
        {
            running.Remove(tween);
        }

        /// <summary>
        /// Advances every playing tween by one frame. Tweens made during this frame wait for the next.
        /// A tween whose target object was destroyed is killed, as DOTween's safe mode does.
        /// </summary>
        private static void Tick(float scaledDelta, float unscaledDelta)
        {
            foreach (Tween tween in running.ToArray())
            {
                if (!tween.active || tween.parent != null)
                {
                    continue;
                }
                UnityEngine.Object targetObject = tween.target as UnityEngine.Object;
                if (!ReferenceEquals(targetObject, null) && targetObject == null)
                {
                    tween.KillNow();
                    continue;
                }
                try
                {
                    tween.Advance(tween.ignoreTimeScale ? unscaledDelta : scaledDelta);
                }
                catch (Exception e)
                {
                    // As DOTween's safe mode: an error inside a tween or its callbacks is reported
                    // and the tween is dropped, the frame goes on.
                    tween.active = false;
                    Unregister(tween);
                    StandIn.Fail(e);
                }
            }
        }

        /// <summary>Drops every tween without callbacks; for StandIn.Reset (not a DOTween API).</summary>
        internal static void Clear()
        {
            foreach (Tween tween in running)
            {
                tween.active = false;
            }
            running.Clear();
        }
    }

    public static class DOVirtual
    {
        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            return TweenValues.Float(null, () => from, v => onVirtualUpdate(v), to, duration);
        }
    }
}
