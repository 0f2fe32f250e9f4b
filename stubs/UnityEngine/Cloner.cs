// Part of the UnityEngine stand-in (not Unity's code): the copying behind Object.Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>Deep-copies a GameObject with its children and components, copying the serialized field values and
    /// pointing references to objects inside the copied hierarchy at their copies.</summary>
    internal static class Cloner
    {
        private static readonly object Skip = new object();

        private const int MaxDepth = 10;


        internal static Object Clone(Object original, Transform parent)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceGo = original is Component ? ((Component)original).gameObject : original as GameObject;
            if (sourceGo == null)
            {
                return CloneAsset(original);
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<Component> sources = new List<Component>();
            GameObject root = Shell(sourceGo, map, sources);
            foreach (Component source in sources)
            {
                CopyFields(source, map[source], map, 0);
            }
            if (parent != null)
            {
                root.transform.AttachSilently(parent);
            }
            else
            {
                root.transform.localPosition = sourceGo.transform.position;
            }
            root.name = sourceGo.name + "(Clone)";
            if (root.activeInHierarchy)
            {
                Lifecycle.Activate(root);
            }
            return map[original];
        }

        private static GameObject Shell(GameObject source, Dictionary<Object, Object> map, List<Component> sources)
        {
            GameObject go = new GameObject(source.name, source.transform is RectTransform);
            go.tag = source.tag;
            go.layer = source.layer;
            go.isPlaceholder = source.isPlaceholder;
            go.SetActiveSilently(source.activeSelf);
            go.transform.CopyFrom(source.transform);
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.isDestroyed)
                {
                    continue;
                }
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(go);
                go.components.Add(copy);
                StandIn.Track(copy);
                Behaviour b = c as Behaviour;
                if (b != null)
                {
                    ((Behaviour)copy).SetEnabledSilently(b.enabled);
                }
                map[c] = copy;
                sources.Add(c);
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = Shell(child.gameObject, map, sources);
                childCopy.transform.AttachSilently(go.transform);
            }
            return go;
        }

        private static Object CloneAsset(Object original)
        {
            Object copy = (Object)New(original.GetType());
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            map[original] = copy;
            CopyFields(original, copy, map, 0);
            copy.name = original.name + "(Clone)";
            if (copy is ScriptableObject)
            {
                Lifecycle.Send(copy, "Awake");
                Lifecycle.Send(copy, "OnEnable");
            }
            return copy;
        }

        private static bool IsEngineBase(Type t)
        {
            return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
                || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(RectTransform);
        }

        /// <summary>Fields the engine would serialize: public or [SerializeField], not static, readonly or [NonSerialized].
        /// The engine and TMPro stand-ins' own fields all count, since they hold what their properties store.</summary>
        private static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized)
            {
                return false;
            }
            string ns = f.DeclaringType.Namespace ?? "";
            if (ns.StartsWith("UnityEngine") || ns == "TMPro")
            {
                return true;
            }
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        private static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = source.GetType(); t != null && !IsEngineBase(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!IsSerialized(f))
                    {
                        continue;
                    }
                    object value = CloneValue(f.GetValue(source), map, depth);
                    if (value != Skip)
                    {
                        f.SetValue(target, value);
                    }
                }
            }
        }

        private static object CloneValue(object value, Dictionary<Object, Object> map, int depth)
        {
            // A null field stays null in the copy, while Unity's serializer gives a clone's
            // serializable class, array or list field a new empty value instead.
            if (value == null)
            {
                return null;
            }
            Object obj = value as Object;
            if (obj != null)
            {
                Object mapped;
                return map.TryGetValue(obj, out mapped) ? mapped : obj;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || value is decimal)
            {
                return value;
            }
            if (depth >= MaxDepth)
            {
                return Skip;
            }
            if (type.IsArray)
            {
                Array source = (Array)value;
                Array copy = Array.CreateInstance(type.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    object element = CloneValue(source.GetValue(i), map, depth + 1);
                    if (element == Skip)
                    {
                        return Skip;
                    }
                    copy.SetValue(element, i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    object element = CloneValue(item, map, depth + 1);
                    if (element == Skip)
                    {
                        return Skip;
                    }
                    copy.Add(element);
                }
                return copy;
            }
            if (type.IsValueType)
            {
                if (type.IsDefined(typeof(SerializableAttribute), false) && !(type.Namespace ?? "").StartsWith("UnityEngine"))
                {
                    CopyFields(value, value, map, depth + 1);
                }
                return value;
            }
            if (!type.IsDefined(typeof(SerializableAttribute), false) || typeof(Delegate).IsAssignableFrom(type))
            {
                return Skip;
            }
            object instance = New(type);
            CopyFields(value, instance, map, depth + 1);
            return instance;
        }

        /// <summary>A new instance through the parameterless constructor, or blank where there is none.</summary>
        private static object New(Type type)
        {
            return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
        }
    }
}
