// Stand-in for UnityEngine.RangeAttribute (Unity engine): written for this project, not Unity's code.
using System;

namespace UnityEngine
{
    /// <summary>Inspector slider limits; not enforced here.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : PropertyAttribute
    {
        public readonly float min;

        public readonly float max;

        public RangeAttribute(float min, float max)
        {
            this.min = min;
            this.max = max;
        }
    }
}
