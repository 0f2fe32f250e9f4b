/*
 * Adds GameObject helpers: fetch-or-add a component, set a layer on a whole hierarchy, and clone a
 * component's public fields onto another object.
 */
namespace DrabeVan
{
    using System.Reflection;
    using UnityEngine;
    public static class GameObjectExtension
    {
        /// <summary>
        /// Adds a component of type T only when GetComponent finds none, so calling it twice gives
        /// the same instance.
        /// </summary>
        public static T GetOrAddComponent<T>(this GameObject dst) where T : Component
        {
            T component = dst.GetComponent<T>();
            if (null == component)
            {
                component = dst.AddComponent(typeof(T)) as T;
            }
            return component;
        }

        /// <summary>
        /// LayerMask.NameToLayer turns the name into a layer index. The same index is then applied
        /// depth-first to this object and to every descendant.
        /// </summary>
        public static void SetLayersInChildren(this GameObject dst, string name)
        {
            dst.layer = LayerMask.NameToLayer(name);
            foreach (Transform child in dst.transform)
            {
                child.gameObject.SetLayersInChildren(name);
            }
        }

        public static T CopyComponent<T>(this GameObject dst, T original) where T : Component
        {
            System.Type type = original.GetType();
            // The new component uses the runtime type of original, not T, so a subclass stays a
            // subclass.
            Component copy = dst.AddComponent(type);
            // Copied fields can be restricted with BindingFlags
            FieldInfo[] fields = type.GetFields();
            foreach (FieldInfo field in fields)
            {
                // Only fields returned by Type.GetFields, which are public ones, are copied.
                // Properties and private serialized fields keep the defaults of the new component.
                field.SetValue(copy, field.GetValue(original));
            }
            return copy as T;
        }
    }
}
