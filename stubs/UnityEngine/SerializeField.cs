// Stand-in for UnityEngine.SerializeField (Unity engine): written for this project, not Unity's code.
using System;

namespace UnityEngine
{
    /// <summary>Marks a private field as saved with the object (Instantiate copies it).</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Method)]
    public sealed class SerializeField : Attribute
    {

    }
}
