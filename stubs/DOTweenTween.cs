// Stand-in for DOTween (DG.Tweening): Tween, Tweener and Sequence. It is not DOTween: small own code
// written from the game's calls. A tween plays on creation unless paused, moves its value over its
// duration on the engine stand-in's clock, fires OnStart when it first runs, OnComplete at its end
// (then it is killed), and OnKill when killed. A sequence places tweens and callbacks on a timeline
// and fires them in timeline order.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal object target;
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease;
        internal AnimationCurve easeCurve;
        internal bool isRelative;
        internal bool ignoreTimeScale;
        internal TweenCallback onStart;
        internal TweenCallback onComplete;
        internal TweenCallback onKill;
        internal Sequence parent;
        internal bool active = true;
        internal bool playing = true;
        internal bool started;
        internal bool completed;
        /// <summary>Time played so far over all loops.</summary>
        internal float position;

        internal Tween(Ease defaultEase)
        {
            this.ease = defaultEase;
            DOTween.Register(this);
        }

        internal float FullDuration
        {
            get { return this.loops < 0 ? float.PositiveInfinity : this.duration * this.loops; }
        }

        /// <summary>Kills the tween: OnKill fires, OnComplete does not unless complete is true.</summary>
        internal void DoKill(bool complete)
        {
            if (!this.active)
            {
                return;
            }
            if (complete && this.loops >= 0)
            {
                this.Goto(this.FullDuration);
            }
            if (this.active)
            {
                this.KillNow();
            }
        }

        internal void KillNow()
        {
            this.active = false;
            this.playing = false;
            DOTween.Unregister(this);
            if (this.onKill != null)
            {
                this.onKill();
            }
            this.KillChildren();
        }

        internal virtual void KillChildren()
        {
        }

        internal void Advance(float deltaTime)
        {
            if (this.active && this.playing && !this.completed)
            {
                this.Goto(this.position + deltaTime);
            }
        }

        /// <summary>Sends the tween to a time over all its loops, firing its callbacks on the way.</summary>
        internal void Goto(float time)
        {
            if (!this.started)
            {
                this.started = true;
                this.Startup();
                if (this.onStart != null)
                {
                    this.onStart();
                }
                if (!this.active)
                {
                    return;
                }
            }
            float full = this.FullDuration;
            time = Math.Max(0f, Math.Min(time, full));
            int fromLoop = this.LoopIndex(this.position);
            int toLoop = this.LoopIndex(time);
            for (int i = fromLoop; i < toLoop && this.active; i++)
            {
                this.RenderLoop(i, this.duration);
                if (this.loopType == LoopType.Restart)
                {
                    this.RewindLoop();
                }
            }
            if (!this.active)
            {
                return;
            }
            this.RenderLoop(toLoop, time - toLoop * this.duration);
            if (this.loops < 0 && this.duration > 0f && toLoop >= 2)
            {
                // Endless loops: keep the time small; an even number of loops keeps the yoyo direction.
                time -= (toLoop - toLoop % 2) * this.duration;
            }
            this.position = time;
            if (this.active && time >= full && !this.completed)
            {
                this.completed = true;
                if (this.onComplete != null)
                {
                    this.onComplete();
                }
                // A completed tween outside a sequence is always killed here, because this stub
                // has no autoKill setting; DOTween kills it on completion only while autoKill is
                // on, which is its default, so a tween set to stay alive after completing still
                // dies in this stub.
                if (this.active && this.parent == null)
                {
                    this.KillNow();
                }
            }
        }

        internal void Rewind()
        {
            this.completed = false;
            this.position = 0f;
            this.RewindLoop();
        }

        /// <summary>Back to the start of a loop: values at their start, callbacks armed again.</summary>
        internal virtual void RewindLoop()
        {
            if (this.started)
            {
                this.Render(0f);
            }
        }

        private int LoopIndex(float time)
        {
            if (this.duration <= 0f)
            {
                return 0;
            }
            int index = (int)(time / this.duration);
            if (this.loops >= 0 && index >= this.loops)
            {
                index = this.loops - 1;
            }
            return index;
        }

        private void RenderLoop(int loop, float timeInLoop)
        {
            bool backward = this.loopType == LoopType.Yoyo && loop % 2 == 1;
            this.Render(backward ? this.duration - timeInLoop : timeInLoop);
        }

        internal virtual void Startup()
        {
        }

        /// <summary>Shows the tween at a time inside one loop.</summary>
        internal abstract void Render(float timeInLoop);

        internal float EaseValue(float x)
        {
            if (this.easeCurve != null)
            {
                // This stub reads the curve at x, the progress from 0 to 1; DOTween scales that
                // progress to the time of the curve's last key. The two agree only for a curve
                // whose keys end at time 1.
                return this.easeCurve.Evaluate(x);
            }
            return Easing.Evaluate(this.ease, x);
        }
    }

    public abstract class Tweener : Tween
    {
        internal Tweener() : base(Ease.OutQuad)
        {
        }

        internal override void Render(float timeInLoop)
        {
            float x = this.duration > 0f ? timeInLoop / this.duration : 1f;
            this.Apply(this.EaseValue(x), x);
        }

        /// <summary>Sets the target's value for an eased progress (linear progress alongside).</summary>
        internal abstract void Apply(float eased, float linear);

        /// <summary>Turns a TO tween into a FROM tween and sends the target to the FROM value at once.</summary>
        internal virtual void DoFrom(bool relative)
        {
        }
    }

    public sealed class Sequence : Tween
    {
        private sealed class Item
        {
            public float time;
            public Tween tween;
            public TweenCallback callback;
            public bool fired;
        }

        private readonly List<Item> items = new List<Item>();
        private float lastInsertTime;
        private float renderedTime;

        internal Sequence() : base(Ease.Linear)
        {
        }

        public Sequence Append(Tween t)
        {
            return this.Insert(this.duration, t);
        }

        /// <summary>Starts together with the tween added last.</summary>
        public Sequence Join(Tween t)
        {
            // Only an Insert or an Append of a tween moves lastInsertTime, so a Join that follows
            // AppendCallback, InsertCallback or AppendInterval still starts with the last tween.
            // DOTween joins at the time of the last tween, callback or interval added.
            return this.Insert(this.lastInsertTime, t);
        }

        public Sequence Insert(float atPosition, Tween t)
        {
            if (t == null)
            {
                return this;
            }
            DOTween.Unregister(t);
            t.parent = this;
            t.playing = true;
            this.items.Add(new Item { time = atPosition, tween = t });
            this.lastInsertTime = atPosition;
            this.duration = Math.Max(this.duration, atPosition + t.FullDuration);
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            return this.InsertCallback(this.duration, callback);
        }

        public Sequence InsertCallback(float atPosition, TweenCallback callback)
        {
            this.items.Add(new Item { time = atPosition, callback = callback });
            this.duration = Math.Max(this.duration, atPosition);
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            this.duration += interval;
            return this;
        }

        internal override void Render(float timeInLoop)
        {
            float at = 0f;
            if (this.duration > 0f)
            {
                at = Math.Max(0f, Math.Min(1f, this.EaseValue(timeInLoop / this.duration))) * this.duration;
            }
            if (at >= this.renderedTime)
            {
                this.Forward(this.renderedTime, at);
            }
            else
            {
                this.Backward(at);
            }
            this.renderedTime = at;
        }

        /// <summary>
        /// Moves from one time to a later one, stopping at each start and end on the way so that
        /// callbacks, starts and completions happen in timeline order.
        /// </summary>
        private void Forward(float from, float to)
        {
            List<float> stops = new List<float>();
            foreach (Item item in this.items)
            {
                this.AddStop(stops, item.time, from, to);
                if (item.tween != null)
                {
                    this.AddStop(stops, item.time + item.tween.FullDuration, from, to);
                }
            }
            stops.Add(to);
            stops.Sort();
            foreach (float stop in stops)
            {
                for (int i = 0; i < this.items.Count; i++)
                {
                    if (!this.active)
                    {
                        return;
                    }
                    Item item = this.items[i];
                    if (item.time > stop)
                    {
                        continue;
                    }
                    if (item.callback != null)
                    {
                        if (!item.fired)
                        {
                            item.fired = true;
                            item.callback();
                        }
                    }
                    else if (item.tween.active)
                    {
                        float local = Math.Min(stop - item.time, item.tween.FullDuration);
                        if (!item.tween.started || local != item.tween.position)
                        {
                            item.tween.Goto(local);
                        }
                    }
                }
            }
        }

        private void AddStop(List<float> stops, float time, float from, float to)
        {
            if (time > from && time < to)
            {
                stops.Add(time);
            }
        }

        private void Backward(float to)
        {
            for (int i = this.items.Count - 1; i >= 0; i--)
            {
                Item item = this.items[i];
                if (item.tween != null && item.tween.active && item.tween.started)
                {
                    item.tween.Goto(Math.Max(0f, Math.Min(to - item.time, item.tween.FullDuration)));
                }
            }
        }

        internal override void RewindLoop()
        {
            if (this.started)
            {
                this.Backward(0f);
            }
            this.renderedTime = 0f;
            foreach (Item item in this.items)
            {
                item.fired = false;
                if (item.tween != null && item.tween.active)
                {
                    item.tween.Rewind();
                }
            }
        }

        internal override void KillChildren()
        {
            foreach (Item item in this.items)
            {
                if (item.tween != null && item.tween.active)
                {
                    item.tween.KillNow();
                }
            }
        }
    }

    internal sealed class WaitForTween : CustomYieldInstruction
    {
        private readonly Tween tween;

        public WaitForTween(Tween tween)
        {
            this.tween = tween;
        }

        public override bool keepWaiting
        {
            get { return this.tween.active && !this.tween.completed; }
        }
    }

    /// <summary>Tweens one value from its value at start-up to an end value.</summary>
    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly Func<T> getter;
        private readonly Action<T> setter;
        private readonly Func<T, T, float, T> lerp;
        private readonly Func<T, T, T> add;
        private T startValue;
        private T endValue;
        private bool startFixed;

        public ValueTweener(Func<T> getter, Action<T> setter, Func<T, T, float, T> lerp, Func<T, T, T> add, T endValue)
        {
            this.getter = getter;
            this.setter = setter;
            this.lerp = lerp;
            this.add = add;
            this.endValue = endValue;
        }

        internal override void Startup()
        {
            if (this.startFixed)
            {
                return;
            }
            this.startValue = this.getter();
            if (this.isRelative)
            {
                this.endValue = this.add(this.startValue, this.endValue);
            }
        }

        internal override void Apply(float eased, float linear)
        {
            this.setter(this.lerp(this.startValue, this.endValue, eased));
        }

        internal override void DoFrom(bool relative)
        {
            T current = this.getter();
            this.startValue = relative ? this.add(current, this.endValue) : this.endValue;
            this.endValue = current;
            this.startFixed = true;
            this.setter(this.startValue);
        }
    }

    /// <summary>Moves a Vector3 value around the value it had at start-up and back to it (shake, punch).</summary>
    internal sealed class OffsetTweener : Tweener
    {
        private readonly Func<Vector3> getter;
        private readonly Action<Vector3> setter;
        private readonly Func<float, Vector3> offsetAt;
        private Vector3 baseValue;

        public OffsetTweener(Func<Vector3> getter, Action<Vector3> setter, Func<float, Vector3> offsetAt)
        {
            this.getter = getter;
            this.setter = setter;
            this.offsetAt = offsetAt;
        }

        internal override void Startup()
        {
            this.baseValue = this.getter();
        }

        internal override void Apply(float eased, float linear)
        {
            this.setter(linear >= 1f ? this.baseValue : this.baseValue + this.offsetAt(linear));
        }
    }

    /// <summary>Moves a position to an end point in a number of jumps of a given height.</summary>
    internal sealed class JumpTweener : Tweener
    {
        private readonly Func<Vector3> getter;
        private readonly Action<Vector3> setter;
        private readonly float jumpPower;
        private readonly int numJumps;
        private Vector3 startValue;
        private Vector3 endValue;

        public JumpTweener(Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float jumpPower, int numJumps)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.jumpPower = jumpPower;
            this.numJumps = Math.Max(1, numJumps);
            this.ease = Ease.Linear;
        }

        internal override void Startup()
        {
            this.startValue = this.getter();
            if (this.isRelative)
            {
                this.endValue = this.startValue + this.endValue;
            }
        }

        internal override void Apply(float eased, float linear)
        {
            Vector3 value = TweenValues.Lerp(this.startValue, this.endValue, eased);
            float jump = eased * this.numJumps;
            float part = jump - (float)Math.Floor(jump);
            if (eased < 1f)
            {
                value.y += this.jumpPower * 4f * part * (1f - part);
            }
            this.setter(value);
        }
    }

    /// <summary>Builds the tweens the shortcuts return, and the value arithmetic they need.</summary>
    internal static class TweenValues
    {
        public static Tweener Float(object target, Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            Tweener tweener = new ValueTweener<float>(getter, setter, (a, b, t) => a + (b - a) * t, (a, b) => a + b, endValue);
            return Setup(tweener, target, duration);
        }

        public static Tweener Vec2(object target, Func<Vector2> getter, Action<Vector2> setter, Vector2 endValue, float duration)
        {
            Tweener tweener = new ValueTweener<Vector2>(getter, setter, (a, b, t) => a + (b - a) * t, (a, b) => a + b, endValue);
            return Setup(tweener, target, duration);
        }

        public static Tweener Vec3(object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
        {
            Tweener tweener = new ValueTweener<Vector3>(getter, setter, Lerp, (a, b) => a + b, endValue);
            return Setup(tweener, target, duration);
        }

        public static Tweener Offset(object target, Func<Vector3> getter, Action<Vector3> setter, Func<float, Vector3> offsetAt, float duration)
        {
            return Setup(new OffsetTweener(getter, setter, offsetAt), target, duration);
        }

        /// <summary>Shake offsets in x and y: a new direction at each vibrato step, fading out if asked.</summary>
        public static Func<float, Vector3> Shake(float strength, int vibrato, bool fadeOut)
        {
            return x =>
            {
                // The direction turns by a fixed angle at each vibrato step, so a shake is the
                // same on every run. DOTween picks its shake directions at random.
                double angle = (int)(x * Math.Max(1, vibrato)) * 2.39996;
                float amount = strength * (fadeOut ? 1f - x : 1f);
                return new Vector3((float)Math.Cos(angle) * amount, (float)Math.Sin(angle) * amount, 0f);
            };
        }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return a + (b - a) * t;
        }

        public static Tweener Setup(Tweener tweener, object target, float duration)
        {
            tweener.target = target;
            tweener.duration = duration;
            return tweener;
        }
    }

    internal static class Easing
    {
        private const float Back = 1.70158f;

        public static float Evaluate(Ease ease, float x)
        {
            switch (ease)
            {
                case Ease.InSine:
                    return 1f - (float)Math.Cos(x * Math.PI / 2);
                case Ease.OutSine:
                    return (float)Math.Sin(x * Math.PI / 2);
                case Ease.InOutSine:
                    return (1f - (float)Math.Cos(x * Math.PI)) / 2f;
                case Ease.OutQuad:
                    return 1f - (1f - x) * (1f - x);
                case Ease.InQuart:
                    return x * x * x * x;
                case Ease.OutQuart:
                    return 1f - (float)Math.Pow(1f - x, 4);
                case Ease.InExpo:
                    return x <= 0f ? 0f : (float)Math.Pow(2, 10 * x - 10);
                case Ease.OutExpo:
                    return x >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * x);
                case Ease.OutBack:
                    return 1f + (Back + 1f) * (float)Math.Pow(x - 1f, 3) + Back * (x - 1f) * (x - 1f);
                case Ease.InOutBack:
                    float s = Back * 1.525f;
                    return x < 0.5f
                        ? (2f * x) * (2f * x) * ((s + 1f) * 2f * x - s) / 2f
                        : ((2f * x - 2f) * (2f * x - 2f) * ((s + 1f) * (2f * x - 2f) + s) + 2f) / 2f;
                default:
                    return x;
            }
        }
    }
}
