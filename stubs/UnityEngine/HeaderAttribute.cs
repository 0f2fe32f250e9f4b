// Stand-in for UnityEngine.HeaderAttribute (Unity engine): written for this project, not Unity's code.
using System;

namespace UnityEngine
{
    /// <summary>Inspector heading; no effect here.</summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }
}
