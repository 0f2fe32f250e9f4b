// Stand-in for UnityEngine.Events.UnityEvent<T0> (Unity engine): written for this project, not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>A list of one-argument listeners called in the order they were added.</summary>
    [Serializable]
    public class UnityEvent<T0>
    {
        [NonSerialized]
        private List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            this.listeners.Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            this.listeners.Remove(call);
        }

        public void RemoveAllListeners()
        {
            this.listeners.Clear();
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in this.listeners.ToArray())
            {
                call(arg0);
            }
        }
    }
}
