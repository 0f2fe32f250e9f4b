// Stand-in for UnityEngine.ScriptableObject (Unity engine): written for this project, not Unity's code.
using System;

namespace UnityEngine
{
    /// <summary>A data asset; CreateInstance makes one and sends it Awake and OnEnable.</summary>
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            Lifecycle.Send(so, "Awake");
            Lifecycle.Send(so, "OnEnable");
            return so;
        }

        internal override void DestroyNow()
        {
            if (!this.isDestroyed)
            {
                Lifecycle.Send(this, "OnDisable");
                Lifecycle.Send(this, "OnDestroy");
            }
            base.DestroyNow();
        }
    }
}
