// Stand-in for UnityEngine.AnimationCurve (Unity engine): written for this project, not Unity's code.
using System;

namespace UnityEngine
{
    /// <summary>A curve through keyframes, evaluated by cubic Hermite segments; clamped outside its keys.</summary>
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;

        /// <summary>An empty curve; a scene's serialized curve field is never null.</summary>
        public AnimationCurve() : this(new Keyframe[0])
        {
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys ?? new Keyframe[0];
        }

        public float Evaluate(float time)
        {
            Keyframe[] k = this.keys;
            if (k.Length == 0)
            {
                return 0f;
            }
            if (time <= k[0].time)
            {
                return k[0].value;
            }
            for (int i = 1; i < k.Length; i++)
            {
                if (time <= k[i].time)
                {
                    Keyframe a = k[i - 1];
                    Keyframe b = k[i];
                    float dt = b.time - a.time;
                    if (dt <= 0f)
                    {
                        return b.value;
                    }
                    float t = (time - a.time) / dt;
                    float t2 = t * t;
                    float t3 = t2 * t;
                    return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * a.outTangent * dt
                        + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * b.inTangent * dt;
                }
            }
            return k[k.Length - 1].value;
        }
    }
}
