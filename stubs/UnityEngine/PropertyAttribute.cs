// Stand-in for UnityEngine.PropertyAttribute (Unity engine): written for this project, not Unity's code.
using System;

namespace UnityEngine
{
    /// <summary>Base of the attributes that change how the inspector draws a field; no effect here.</summary>
    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public abstract class PropertyAttribute : Attribute
    {
        public int order { get; set; }
    }
}
