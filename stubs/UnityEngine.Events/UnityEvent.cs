// Stand-in for UnityEngine.Events.UnityEvent (Unity engine): written for this project, not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>A list of listeners called in the order they were added. Listeners added at run time are not copied by Instantiate.</summary>
    [Serializable]
    public class UnityEvent
    {
        [NonSerialized]
        private List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            this.listeners.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            this.listeners.Remove(call);
        }

        public void RemoveAllListeners()
        {
            this.listeners.Clear();
        }

        public void Invoke()
        {
            foreach (UnityAction call in this.listeners.ToArray())
            {
                call();
            }
        }
    }
}
