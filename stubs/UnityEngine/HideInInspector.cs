// Stand-in for UnityEngine.HideInInspector (Unity engine): written for this project, not Unity's code.
using System;

namespace UnityEngine
{
    /// <summary>Inspector hint; no effect here.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {

    }
}
