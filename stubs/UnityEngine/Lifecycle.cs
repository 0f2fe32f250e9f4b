// Part of the UnityEngine stand-in (not Unity's code): calls the script messages (Awake, OnEnable, Start, ...) by name, as the engine does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Dispatches lifecycle messages on activation, enabling, adding and destroying.</summary>
    internal static class Lifecycle
    {
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        internal static MethodInfo Find(Type type, string message)
        {
            Dictionary<string, MethodInfo> byName;
            if (!methods.TryGetValue(type, out byName))
            {
                byName = new Dictionary<string, MethodInfo>();
                methods[type] = byName;
            }
            MethodInfo found;
            if (!byName.TryGetValue(message, out found))
            {
                // Only parameterless methods are matched, so a message declared with parameters is
                // never found or called here, whereas Unity passes arguments to such messages.
                for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                {
                    found = t.GetMethod(message, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                }
                byName[message] = found;
            }
            return found;
        }

        internal static bool Has(Object target, string message)
        {
            return Find(target.GetType(), message) != null;
        }

        /// <summary>Calls the message if the script declares it; an exception is logged, as the engine does.</summary>
        internal static void Send(Object target, string message)
        {
            MethodInfo method = Find(target.GetType(), message);
            if (method == null)
            {
                return;
            }
            object result;
            try
            {
                result = method.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                StandIn.Fail(e.InnerException ?? e);
                return;
            }
            // Any message returning an IEnumerator is started as a coroutine here, Awake included,
            // whereas Unity documents that Awake cannot act as a coroutine.
            IEnumerator routine = result as IEnumerator;
            MonoBehaviour mb = target as MonoBehaviour;
            if (routine != null && mb != null)
            {
                mb.StartCoroutine(routine);
            }
        }

        internal static void ComponentAdded(Component c)
        {
            StandIn.Track(c);
            if (c.gameObject.activeInHierarchy)
            {
                ActivateComponent(c);
            }
        }

        internal static void HierarchyChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (was == now)
            {
                return;
            }
            if (now)
            {
                Activate(go);
            }
            else
            {
                Deactivate(go);
            }
        }

        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    return;
                }
                ActivateComponent(c);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf && go.activeInHierarchy)
                {
                    Activate(child.gameObject);
                }
            }
        }

        private static void ActivateComponent(Component c)
        {
            if (c.isDestroyed)
            {
                return;
            }
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && !mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
            }
            Behaviour b = c as Behaviour;
            if (b != null && b.enabled && !b.enableNotified && !b.isDestroyed && b.gameObject.activeInHierarchy)
            {
                NotifyEnable(b);
            }
        }

        private static void NotifyEnable(Behaviour b)
        {
            b.enableNotified = true;
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb != null)
            {
                Send(mb, "OnEnable");
                StandIn.QueueStart(mb);
            }
        }

        private static void NotifyDisable(Behaviour b)
        {
            if (!b.enableNotified)
            {
                return;
            }
            b.enableNotified = false;
            if (b is MonoBehaviour)
            {
                Send(b, "OnDisable");
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (b != null)
                {
                    NotifyDisable(b);
                }
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                {
                    Scheduler.StopAll(mb);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    Deactivate(child.gameObject);
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.isDestroyed || !b.gameObject.activeInHierarchy)
            {
                return;
            }
            if (b.enabled)
            {
                NotifyEnable(b);
            }
            else
            {
                NotifyDisable(b);
            }
        }

        internal static void DestroyComponent(Component c)
        {
            if (c.isDestroyed)
            {
                return;
            }
            if (c is Transform)
            {
                Debug.LogError("Destroying the Transform component is not permitted; destroy the GameObject instead.");
                return;
            }
            Behaviour b = c as Behaviour;
            if (b != null)
            {
                NotifyDisable(b);
            }
            Finish(c);
            c.gameObject.components.Remove(c);
        }

        internal static void DestroyGameObject(GameObject go)
        {
            if (go.isDestroyed)
            {
                return;
            }
            if (go.activeInHierarchy)
            {
                Deactivate(go);
            }
            Transform parent = go.transform.parent;
            if (parent != null)
            {
                parent.children.Remove(go.transform);
            }
            DestroyTree(go);
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray())
            {
                DestroyTree(child.gameObject);
            }
            foreach (Component c in go.components.ToArray())
            {
                Finish(c);
            }
            go.isDestroyed = true;
            StandIn.Unregister(go);
        }

        private static void Finish(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                Scheduler.StopAll(mb);
                if (mb.awoken)
                {
                    Send(mb, "OnDestroy");
                }
            }
            c.isDestroyed = true;
            StandIn.Untrack(c);
        }
    }
}
