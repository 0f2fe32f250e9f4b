// Stand-in for UnityEngine.RequireComponent (Unity engine): written for this project, not Unity's code.
using System;

namespace UnityEngine
{
    /// <summary>Names a component the script needs; the editor adds it, so nothing is done here.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;

        public RequireComponent(Type requiredComponent)
        {
            this.m_Type0 = requiredComponent;
        }
    }
}
