// Stand-in for UnityEngine.ContextMenu (Unity engine): written for this project, not Unity's code.
using System;

namespace UnityEngine
{
    /// <summary>Editor context-menu command; no effect here.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenu : Attribute
    {
        public readonly string menuItem;

        public ContextMenu(string itemName)
        {
            this.menuItem = itemName;
        }
    }
}
