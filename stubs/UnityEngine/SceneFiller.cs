// Part of the UnityEngine stand-in (not Unity's code): loads a scene as the engine reads a scene file, for a game whose
// scene, prefab and art files are absent. Every serialized field the host left unset gets a blank placeholder.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>Fills unset serialized fields as a scene file would hold them, with blanks that are never data: a
    /// component gets the scene's one object of that type, else a new one on its own GameObject (engine components,
    /// game widgets that the code holds several of, and the parts of such widgets always get a new one); a GameObject a live
    /// part of the scene or of its holder's prefab (a panel, a backdrop), but a field named as a prefab, and any GameObject
    /// of an asset, a blank prefab; either gets the component the code asks it for; a ScriptableObject the scene's one asset of
    /// that type, else a new one; sprites, clips and the like blank ones; strings ""; lists and arrays empty, but the
    /// empty slots of an array of engine components that the code sized (digit views) each a new one; a
    /// [Serializable] class a new instance, filled the same way. An abstract engine component (e.g. a Graphic) gets its
    /// nearest concrete one; other abstract and interface fields stay null.
    /// Then the scene wakes: every object is active before the first Awake, and Awake runs in creation order.</summary>
    internal static class SceneFiller
    {
        private const int MaxDepth = 10;

        /// <summary>The assets the loaded scenes hold; the latest of a type is "the scene's one".</summary>
        private static readonly List<ScriptableObject> assets = new List<ScriptableObject>();

        /// <summary>The root objects of the scene being loaded, asleep until WakeScene.</summary>
        private static readonly List<GameObject> loading = new List<GameObject>();

        private static readonly List<ScriptableObject> loadingAssets = new List<ScriptableObject>();

        private static readonly Dictionary<Assembly, HashSet<Type>> plural = new Dictionary<Assembly, HashSet<Type>>();

        /// <summary>Where a placeholder component goes: a child of the part it belongs to, of a placeholder prefab or of its
        /// instance (parent), else a root of the loading scene (inScene), or a prefab of its own (neither, for assets).</summary>
        private sealed class Where
        {
            internal bool inScene;
            /// <summary>Filling a data asset the host or a test loaded: its links to other assets are data, and an unset one stays None.</summary>
            internal bool inData;
            internal GameObject parent;
            internal List<Component> holders = new List<Component>();
        }

        internal static GameObject NewSceneObject(string name, Type[] components)
        {
            GameObject go = Holder(name, new Where { inScene = true });
            foreach (Type type in components)
            {
                go.AddComponent(type);
            }
            return go;
        }

        internal static void AddAsset(ScriptableObject asset)
        {
            assets.Add(asset);
            loadingAssets.Add(asset);
        }

        /// <summary>Fields that a data file sets to None: the filler leaves them empty.</summary>
        private static readonly ConditionalWeakTable<object, HashSet<string>> none = new ConditionalWeakTable<object, HashSet<string>>();

        internal static void KeepNone(object target, string field)
        {
            none.GetOrCreateValue(target).Add(field);
        }

        internal static void AddDataAsset(ScriptableObject asset)
        {
            loadingAssets.Add(asset);
        }

        internal static GameObject Part(GameObject parent, string name)
        {
            GameObject go = Holder(name, new Where { parent = parent });
            go.isPrefab = parent == null;
            return go;
        }

        internal static void FillPrefab(GameObject prefab)
        {
            foreach (Component c in Components(prefab))
            {
                Where where = new Where { parent = c.gameObject };
                where.holders.Add(c);
                FillFields(c, where, 0);
            }
        }

        internal static void WakeScene()
        {
            foreach (GameObject root in loading.ToArray())
            {
                foreach (Component c in Components(root))
                {
                    Where where = new Where { inScene = true, parent = c.gameObject };
                    where.holders.Add(c);
                    FillFields(c, where, 0);
                }
            }
            foreach (ScriptableObject asset in loadingAssets)
            {
                FillFields(asset, new Where { inData = true }, 0);
            }
            GameObject[] roots = loading.ToArray();
            loading.Clear();
            loadingAssets.Clear();
            foreach (GameObject root in roots)
            {
                root.isPrefab = false;
            }
            foreach (GameObject root in roots)
            {
                if (!root.isDestroyed && root.activeInHierarchy)
                {
                    Lifecycle.Activate(root);
                }
            }
        }

        /// <summary>Adds a filled component to a placeholder object, prefab or instance, unless an object above it holds
        /// one of the type (see Inside); it wakes after it is filled.</summary>
        internal static Component AddFilled(GameObject go, Type type)
        {
            if (type.IsAbstract && typeof(Component).IsAssignableFrom(type) && type.Assembly == typeof(Object).Assembly)
            {
                type = Concrete(type);
            }
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface || IsEngineBase(type) || Inside(go, type))
            {
                return null;
            }
            bool was = go.activeSelf;
            go.SetActiveSilently(false);
            Component c = go.AddComponent(type);
            Where where = new Where { parent = go };
            where.holders.Add(c);
            FillFields(c, where, 0);
            go.SetActiveSilently(was);
            if (go.activeInHierarchy)
            {
                Lifecycle.Activate(go);
            }
            return c;
        }

        /// <summary>Whether an object above the placeholder holds a component of the type: the parts of a T are not Ts,
        /// so a T's filled part (a SpriteNumber's digit) asked for a T has none, and a walk asking each object for one ends.</summary>
        private static bool Inside(GameObject go, Type type)
        {
            for (Transform up = go.transform.parent; up != null; up = up.parent)
            {
                foreach (Component c in up.gameObject.components)
                {
                    if (type.IsInstanceOfType(c) && !c.isDestroyed)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        internal static void Clear()
        {
            assets.Clear();
            loading.Clear();
            loadingAssets.Clear();
        }

        private static bool IsEngineBase(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);
        }

        /// <summary>Serialized as the engine does: public or [SerializeField], not static, readonly, const or [NonSerialized].</summary>
        private static bool IsSerialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && (f.Attributes & FieldAttributes.NotSerialized) == 0 && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));
        }

        /// <summary>A [Serializable] class or struct of the game or the engine stand-in (not of the .NET library).</summary>
        private static bool IsPlain(Type t)
        {
            string ns = t.Namespace ?? "";
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsPrimitive && !t.IsEnum && !typeof(Delegate).IsAssignableFrom(t)
                && !ns.StartsWith("System") && !ns.StartsWith("Newtonsoft") && !ns.StartsWith("Microsoft");
        }

        /// <summary>Fills the fields of the game's own classes; the engine stand-in's classes keep their own defaults.</summary>
        private static void FillFields(object target, Where where, int depth)
        {
            where = UnderRootGroup(target, where, depth);
            for (Type t = target.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    HashSet<string> keptNone;
                    if (!IsSerialized(f) || (none.TryGetValue(target, out keptNone) && keptNone.Contains(f.Name)))
                    {
                        continue;
                    }
                    object value = f.GetValue(target);
                    object filled = Placeholder(f.FieldType, value, f.Name, where, depth);
                    if (!ReferenceEquals(filled, value) || f.FieldType.IsValueType)
                    {
                        f.SetValue(target, filled);
                    }
                }
            }
        }

        /// <summary>A screen's root canvas group (a field named so) holds the screen's other parts, so that hiding or fading
        /// the group hides them: it is filled first, and the other parts go under its object.</summary>
        private static Where UnderRootGroup(object target, Where where, int depth)
        {
            FieldInfo root = target is Component ? target.GetType().GetField("rootCanvasGroup", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) : null;
            if (root == null || root.FieldType != typeof(CanvasGroup) || !IsSerialized(root))
            {
                return where;
            }
            CanvasGroup group = (CanvasGroup)root.GetValue(target);
            if (group == null)
            {
                // Parts that a data file gave the screen before it was filled move under the group too.
                Transform[] parts = ((Component)target).transform.children.ToArray();
                group = (CanvasGroup)Placeholder(root.FieldType, null, root.Name, where, depth);
                root.SetValue(target, group);
                foreach (Transform part in parts)
                {
                    part.parent.children.Remove(part);
                    part.AttachSilently(group.transform);
                }
            }
            return new Where { inScene = where.inScene, inData = where.inData, parent = group.gameObject, holders = where.holders };
        }

        private static object Placeholder(Type type, object value, string name, Where where, int depth)
        {
            if (value != null)
            {
                Type valueType = value.GetType();
                Type element = valueType.IsArray && valueType.GetArrayRank() == 1 ? valueType.GetElementType() : null;
                if (element != null && typeof(Component).IsAssignableFrom(element) && element.Assembly == typeof(Object).Assembly)
                {
                    Array array = (Array)value;
                    for (int i = 0; i < array.Length; i++)
                    {
                        if (array.GetValue(i) == null)
                        {
                            array.SetValue(Placeholder(element, null, name, where, depth + 1), i);
                        }
                    }
                    return value;
                }
                if (!(value is Object) && IsPlain(valueType) && depth < MaxDepth)
                {
                    FillFields(value, where, depth + 1);
                }
                return value;
            }
            if (type == typeof(string))
            {
                return "";
            }
            if (type.IsArray)
            {
                return type.GetArrayRank() == 1 ? Array.CreateInstance(type.GetElementType(), 0) : null;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Activator.CreateInstance(type);
            }
            if (type.IsAbstract && typeof(Component).IsAssignableFrom(type) && type.Assembly == typeof(Object).Assembly)
            {
                type = Concrete(type);
            }
            if (type == null || type.IsAbstract || type.IsInterface || IsEngineBase(type))
            {
                return null;
            }
            if (type == typeof(GameObject) && name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) < 0)
            {
                return Holder(name, where);
            }
            if (type == typeof(GameObject))
            {
                GameObject prefab = new GameObject(name, true);
                prefab.isPrefab = true;
                prefab.isPlaceholder = true;
                return prefab;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                return ComponentFor(type, name, where);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                return where.inData ? null : AssetFor(type);
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                Object blank = (Object)New(type);
                blank.name = name;
                return blank;
            }
            if (IsPlain(type) && depth < MaxDepth)
            {
                object instance = New(type);
                FillFields(instance, where, depth + 1);
                return instance;
            }
            return null;
        }

        /// <summary>For an abstract engine component (a Graphic, say), which a scene always fills with some concrete
        /// one: the nearest concrete engine type deriving from it, the first by name.</summary>
        private static Type Concrete(Type type)
        {
            Type best = null;
            int bestDistance = int.MaxValue;
            foreach (Type t in type.Assembly.GetTypes())
            {
                if (t.IsAbstract || !t.IsPublic || !type.IsAssignableFrom(t))
                {
                    continue;
                }
                int distance = 0;
                for (Type b = t; b != type; b = b.BaseType)
                {
                    distance++;
                }
                if (distance < bestDistance || (distance == bestDistance && string.CompareOrdinal(t.FullName, best.FullName) < 0))
                {
                    best = t;
                    bestDistance = distance;
                }
            }
            return best;
        }

        private static Component ComponentFor(Type type, string name, Where where)
        {
            if (type == typeof(Transform) || type == typeof(RectTransform))
            {
                return Holder(name, where).transform;
            }
            bool shared = false;
            if (type.Assembly != typeof(Object).Assembly)
            {
                shared = where.inScene && !IsPlural(type);
                foreach (Component holder in where.holders)
                {
                    shared = shared && !IsPlural(holder.GetType());
                }
                Component found = shared ? OneInScene(type) : null;
                for (int i = where.holders.Count - 1; found == null && i >= 0; i--)
                {
                    if (type.IsInstanceOfType(where.holders[i]))
                    {
                        found = where.holders[i];
                    }
                }
                if (found != null)
                {
                    return found;
                }
            }
            // The scene's one component of a type is an object of the scene's own; a widget is a part of its holder.
            Component c = Holder(name, shared && IsManager(type) ? new Where { inScene = true } : where).AddComponent(type);
            if (type.Assembly != typeof(Object).Assembly)
            {
                // The parts of a part are its children, as a widget's button and label are.
                Where inside = new Where { inScene = where.inScene, inData = where.inData, parent = c.gameObject, holders = where.holders };
                where.holders.Add(c);
                FillFields(c, inside, 0);
                where.holders.Remove(c);
            }
            return c;
        }

        /// <summary>The game names its scene-wide parts controllers (and helpers): each an object of the scene of its own,
        /// which every holder reaches; any other shared component is a part of its first holder's object.</summary>
        private static bool IsManager(Type type)
        {
            return type.Name.EndsWith("Controller") || type.Name.EndsWith("Helper");
        }

        /// <summary>A component type the game's code holds several of somewhere (two serialized fields of it in one class, or
        /// an array or list of it): a widget, not one per scene, so each field gets its own.</summary>
        private static bool IsPlural(Type type)
        {
            HashSet<Type> found;
            if (!plural.TryGetValue(type.Assembly, out found))
            {
                found = new HashSet<Type>();
                foreach (Type holder in type.Assembly.GetTypes())
                {
                    HashSet<Type> seen = new HashSet<Type>();
                    foreach (FieldInfo f in holder.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    {
                        Type t = f.FieldType;
                        if (!IsSerialized(f))
                        {
                            continue;
                        }
                        if (t.IsArray)
                        {
                            found.Add(t.GetElementType());
                        }
                        else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                        {
                            found.Add(t.GetGenericArguments()[0]);
                        }
                        else if (!seen.Add(t))
                        {
                            found.Add(t);
                        }
                    }
                }
                plural[type.Assembly] = found;
            }
            return found.Contains(type);
        }

        /// <summary>The loading scene's one component of the type, or null if it has none or several; for a controller that
        /// it lacks, the one of a scene loaded before.</summary>
        private static Component OneInScene(Type type)
        {
            Component one = null;
            foreach (GameObject root in loading)
            {
                foreach (Component c in Components(root))
                {
                    if (type.IsInstanceOfType(c))
                    {
                        if (one != null)
                        {
                            return null;
                        }
                        one = c;
                    }
                }
            }
            if (one == null && IsManager(type))
            {
                // A controller of a scene loaded before: the code sets such a link itself, as a scene file cannot hold it.
                foreach (GameObject go in StandIn.SceneObjects())
                {
                    foreach (Component c in go.components)
                    {
                        if (type.IsInstanceOfType(c) && !c.isDestroyed)
                        {
                            return c;
                        }
                    }
                }
            }
            return one;
        }

        /// <summary>A new GameObject for a placeholder, asleep until its scene or prefab instance wakes. Like a blank
        /// prefab, it gets the components the code asks it for.</summary>
        private static GameObject Holder(string name, Where where)
        {
            GameObject go = new GameObject(name, true);
            go.isPlaceholder = true;
            if (where.parent != null)
            {
                go.transform.AttachSilently(where.parent.transform);
            }
            else if (where.inScene)
            {
                go.isPrefab = true;
                loading.Add(go);
            }
            else
            {
                go.isPrefab = true;
            }
            return go;
        }

        private static List<Component> Components(GameObject root)
        {
            List<Component> list = new List<Component>();
            root.CollectComponents(list, true, true);
            return list;
        }

        private static ScriptableObject AssetFor(Type type)
        {
            for (int i = assets.Count - 1; i >= 0; i--)
            {
                if (assets[i] != null && type.IsInstanceOfType(assets[i]))
                {
                    return assets[i];
                }
            }
            ScriptableObject asset = (ScriptableObject)New(type);
            asset.name = type.Name;
            assets.Add(asset);
            FillFields(asset, new Where(), 0);
            Lifecycle.Send(asset, "Awake");
            Lifecycle.Send(asset, "OnEnable");
            return asset;
        }

        private static object New(Type type)
        {
            return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
        }
    }
}
