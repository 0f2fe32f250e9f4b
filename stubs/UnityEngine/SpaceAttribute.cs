// Stand-in for UnityEngine.SpaceAttribute (Unity engine): written for this project, not Unity's code.
using System;

namespace UnityEngine
{
    /// <summary>Inspector spacing; no effect here.</summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class SpaceAttribute : PropertyAttribute
    {
        public readonly float height;

        public SpaceAttribute()
        {
            this.height = 8f;
        }

        public SpaceAttribute(float height)
        {
            this.height = height;
        }
    }
}
