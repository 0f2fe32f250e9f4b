// Stand-in for UnityEngine.CreateAssetMenuAttribute (Unity engine): written for this project, not Unity's code.
using System;

namespace UnityEngine
{
    /// <summary>Editor menu entry for a ScriptableObject; no effect here.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }

        public string menuName { get; set; }

        public int order { get; set; }
    }
}
