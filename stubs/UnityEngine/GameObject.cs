// Stand-in for UnityEngine.GameObject (Unity engine): written for this project, not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A node of the scene: its components (the first is its Transform), active state, tag and layer.</summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        internal bool isPrefab;

        /// <summary>A blank object made by SceneFiller (or its copy): GetComponent adds a filled component it lacks.</summary>
        internal bool isPlaceholder;

        private bool active = true;

        private string objectTag = "Untagged";

        public int layer { get; set; }

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0)
        {
            foreach (Type type in components)
            {
                if (type != typeof(Transform) && type != typeof(RectTransform))
                {
                    this.AddComponent(type);
                }
            }
        }

        internal GameObject(string name, bool rect)
        {
            this.name = name;
            StandIn.Register(this);
            Transform t = rect ? new RectTransform() : new Transform();
            t.Attach(this);
            this.components.Add(t);
        }

        public Transform transform
        {
            get { return (Transform)this.components[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return this.active; }
        }

        public bool activeInHierarchy
        {
            get
            {
                Transform parent = this.transform.parent;
                if (parent == null)
                {
                    return this.active && !this.isPrefab;
                }
                return this.active && parent.gameObject.activeInHierarchy;
            }
        }

        public string tag
        {
            get { return this.objectTag; }
            // Any string is accepted here; Unity throws when the tag is not defined in the
            // project.
            set { this.objectTag = value; }
        }

        public bool CompareTag(string tag)
        {
            return this.objectTag == tag;
        }

        public void SetActive(bool value)
        {
            if (this.active == value)
            {
                return;
            }
            bool was = this.activeInHierarchy;
            this.active = value;
            Lifecycle.HierarchyChanged(this, was);
        }

        internal void SetActiveSilently(bool value)
        {
            this.active = value;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)this.AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform) || componentType == typeof(Transform))
            {
                return this.transform;
            }
            foreach (RequireComponent required in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                Type needed = required.m_Type0;
                if (needed != null && !needed.IsAbstract && this.GetComponent(needed) == null)
                {
                    this.AddComponent(needed);
                }
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.Attach(this);
            this.components.Add(c);
            Lifecycle.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in this.components)
            {
                if (c is T found && !c.isDestroyed)
                {
                    return found;
                }
            }
            // On a placeholder, a missing component is created through SceneFiller instead of
            // giving null as Unity does.
            return this.isPlaceholder ? (T)(object)SceneFiller.AddFilled(this, typeof(T)) : default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in this.components)
            {
                if (type.IsInstanceOfType(c) && !c.isDestroyed)
                {
                    return c;
                }
            }
            return this.isPlaceholder ? SceneFiller.AddFilled(this, type) : null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            this.CollectComponents(list, false, true);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            List<T> list = new List<T>();
            this.CollectComponents(list, true, false);
            // If nothing is found on an active object or child, a placeholder falls back to
            // GetComponent and so may create the component.
            return list.Count > 0 ? list[0] : this.isPlaceholder ? this.GetComponent<T>() : default(T);
        }


        public T[] GetComponentsInChildren<T>()
        {
            List<T> list = new List<T>();
            this.CollectComponents(list, true, false);
            return list.ToArray();
        }



        internal void CollectComponents<T>(List<T> list, bool children, bool includeInactive)
        {
            if (!includeInactive && !this.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in this.components)
            {
                if (c is T found && !c.isDestroyed)
                {
                    list.Add(found);
                }
            }
            if (children)
            {
                foreach (Transform child in this.transform.children)
                {
                    child.gameObject.CollectComponents(list, true, includeInactive);
                }
            }
        }

        /// <summary>Active objects with the tag, in creation order.</summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // Unity throws for a tag that is not defined; here such a tag just gives an empty
            // array.
            List<GameObject> found = new List<GameObject>();
            foreach (GameObject go in StandIn.LiveObjects())
            {
                if (go.objectTag == tag && go.activeInHierarchy)
                {
                    found.Add(go);
                }
            }
            return found.ToArray();
        }


        /// <summary>The first active object with the name, in creation order.</summary>
        public static GameObject Find(string name)
        {
            // Only whole names are compared, so a path such as "Parent/Child", which Unity's Find
            // accepts, matches nothing here.
            foreach (GameObject go in StandIn.LiveObjects())
            {
                if (go.activeInHierarchy && go.name == name)
                {
                    return go;
                }
            }
            return null;
        }

        internal override void DestroyNow()
        {
            Lifecycle.DestroyGameObject(this);
        }
    }
}
