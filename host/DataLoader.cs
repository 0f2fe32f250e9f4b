using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Survivor.Host
{
    /// <summary>
    /// Unity's asset loading, for the data files that stand in for the scene, prefab and asset files
    /// (001_Survivor/Data): Assets/NAME.json holds an asset's serialized fields, Prefabs/NAME.json a prefab's
    /// components by type name with their fields, Scenes/NAME.json the scene's own objects the same way.
    /// In a field that holds an engine object, a string is a link: to the asset or prefab of that name, or, for a
    /// component, to the component of that type on the same prefab or scene object, or, for art, to a blank one of that
    /// name; a JSON object is a new part (a child object holding a component of the field's type, or a blank child
    /// object) with those field values, and its "$in" names the part listed before it that it lies in. What a file
    /// leaves unset the engine stand-in fills with blank placeholders.
    /// </summary>
    public static class DataLoader
    {
        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        private static readonly Stack<GameObject> owners = new Stack<GameObject>();

        private static Dictionary<string, Type> types;

        private static readonly JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new SerializedFields(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            Converters = { new Links() }
        });

        /// <summary>Forgets what was loaded, as a new start of the program does.</summary>
        public static void Clear()
        {
            loaded.Clear();
        }

        /// <summary>The asset named NAME, read from Assets/NAME.json when that file exists; each is read once, as Unity keeps an asset loaded.</summary>
        public static ScriptableObject Asset(Type type, string name)
        {
            Object found;
            if (loaded.TryGetValue("Assets/" + name, out found))
            {
                return (ScriptableObject)found;
            }
            ScriptableObject asset = ScriptableObject.CreateInstance(type);
            asset.name = name;
            loaded["Assets/" + name] = asset;
            StandIn.DataAsset(asset);
            string path = Path.Combine(Scenes.DataFolder, "Assets", name + ".json");
            if (File.Exists(path))
            {
                Populate(JToken.Parse(File.ReadAllText(path)), asset);
            }
            return asset;
        }

        /// <summary>The prefab named NAME, built from Prefabs/NAME.json, with what it leaves unset filled.</summary>
        public static GameObject Prefab(string name)
        {
            Object found;
            if (loaded.TryGetValue("Prefabs/" + name, out found) && found != null)
            {
                return (GameObject)found;
            }
            GameObject prefab = StandIn.Part(null, name);
            loaded["Prefabs/" + name] = prefab;
            string path = Path.Combine(Scenes.DataFolder, "Prefabs", name + ".json");
            if (File.Exists(path))
            {
                AddComponents(prefab, JObject.Parse(File.ReadAllText(path)));
            }
            StandIn.FillPrefab(prefab);
            return prefab;
        }

        /// <summary>
        /// The scene's own objects from Scenes/NAME.json, one for each component type named there (or the given object that
        /// holds it), asleep until the scene wakes.
        /// </summary>
        public static void SceneObjects(string scene, params GameObject[] made)
        {
            string path = Path.Combine(Scenes.DataFolder, "Scenes", scene + ".json");
            if (!File.Exists(path))
            {
                return;
            }
            foreach (JProperty component in JObject.Parse(File.ReadAllText(path)).Properties())
            {
                Type type = TypeNamed(component.Name);
                GameObject go = Array.Find(made, o => Array.Exists(o.GetComponents<Component>(), type.IsInstanceOfType)) ?? StandIn.SceneObject(component.Name, type);
                AddComponents(go, new JObject(component));
            }
        }

        private static void AddComponents(GameObject go, JObject components)
        {
            foreach (JProperty property in components.Properties())
            {
                Type type = TypeNamed(property.Name);
                Component c = Array.Find(go.GetComponents<Component>(), type.IsInstanceOfType) ?? go.AddComponent(type);
                owners.Push(go);
                try
                {
                    Populate(property.Value, c);
                }
                finally
                {
                    owners.Pop();
                }
            }
        }

        private static void Populate(JToken json, object target)
        {
            KeepNone(json, target);
            using (JsonReader reader = json.CreateReader())
            {
                serializer.Populate(reader, target);
            }
        }

        /// <summary>A field that the file sets to null holds None: the stand-in leaves it empty.</summary>
        private static void KeepNone(JToken json, object target)
        {
            foreach (JProperty property in ((JObject)json).Properties())
            {
                if (property.Value.Type == JTokenType.Null)
                {
                    StandIn.KeepNone(target, property.Name);
                }
            }
        }

        private static Type TypeNamed(string name)
        {
            if (types == null)
            {
                types = new Dictionary<string, Type>();
                foreach (Assembly assembly in new[] { typeof(MainController).Assembly, typeof(GameObject).Assembly })
                {
                    foreach (Type t in assembly.GetTypes())
                    {
                        if (t.IsPublic && !types.ContainsKey(t.Name))
                        {
                            types[t.Name] = t;
                        }
                    }
                }
            }
            Type type;
            if (!types.TryGetValue(name, out type))
            {
                throw new InvalidDataException("[DataLoader] no type named " + name);
            }
            return type;
        }

        /// <summary>Links and parts in the fields that hold engine objects.</summary>
        private sealed class Links : JsonConverter
        {
            /// <summary>The key of a part that names the part of the same object it lies in.</summary>
            private const string In = "$in";

            public override bool CanConvert(Type objectType)
            {
                return typeof(Object).IsAssignableFrom(objectType);
            }

            public override bool CanWrite
            {
                get { return false; }
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Null)
                {
                    return null;
                }
                GameObject owner = owners.Count > 0 ? owners.Peek() : null;
                if (reader.TokenType == JsonToken.String)
                {
                    string name = (string)reader.Value;
                    if (objectType == typeof(GameObject))
                    {
                        return Prefab(name);
                    }
                    if (typeof(ScriptableObject).IsAssignableFrom(objectType))
                    {
                        return Asset(objectType, name);
                    }
                    if (typeof(Component).IsAssignableFrom(objectType))
                    {
                        return SameObject(owner, TypeNamed(name));
                    }
                    // art (a sound, a picture) is not shipped: a blank one of that name
                    Object blank = (Object)Activator.CreateInstance(objectType);
                    blank.name = name;
                    return blank;
                }
                if (!(typeof(Component).IsAssignableFrom(objectType) || objectType == typeof(GameObject)) || owner == null)
                {
                    throw new InvalidDataException("[DataLoader] a " + objectType.Name + " is not a part of an object: " + reader.Path);
                }
                string field = FieldName(reader.Path);
                JObject json = JObject.Load(reader);
                GameObject holder = owner;
                JToken panel;
                if (json.TryGetValue(In, out panel))
                {
                    // layout: the part lies in another part of the object (a panel that the code shows and hides)
                    Transform found = owner.transform.Find((string)panel);
                    if (found == null)
                    {
                        throw new InvalidDataException("[DataLoader] no part " + panel + " is listed before " + field);
                    }
                    holder = found.gameObject;
                    json.Remove(In);
                }
                GameObject part = StandIn.Part(holder, field);
                if (objectType == typeof(GameObject))
                {
                    return part;
                }
                Component c = Array.Find(part.GetComponents<Component>(), objectType.IsInstanceOfType) ?? part.AddComponent(objectType);
                owners.Push(part);
                try
                {
                    KeepNone(json, c);
                    serializer.Populate(json.CreateReader(), c);
                }
                finally
                {
                    owners.Pop();
                }
                return c;
            }

            /// <summary>The component of the type on the object or on a part of it, looked up from the prefab's or scene object's root.</summary>
            private static Component SameObject(GameObject owner, Type type)
            {
                Transform root = owner.transform;
                while (root.parent != null)
                {
                    root = root.parent;
                }
                foreach (Component c in root.gameObject.GetComponentsInChildren<Component>())
                {
                    if (type.IsInstanceOfType(c))
                    {
                        return c;
                    }
                }
                return root.gameObject.GetComponent(type);
            }

            /// <summary>"viewPool.buttons[1]" is a part named "buttons".</summary>
            private static string FieldName(string path)
            {
                string name = path.Substring(path.LastIndexOf('.') + 1);
                int index = name.IndexOf('[');
                return index < 0 ? name : name.Substring(0, index);
            }
        }

        /// <summary>Reads the fields Unity serializes (public or [SerializeField], not static or [NonSerialized]).</summary>
        private sealed class SerializedFields : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                List<MemberInfo> members = new List<MemberInfo>();
                for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    {
                        if ((f.Attributes & FieldAttributes.NotSerialized) == 0 && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                        {
                            members.Add(f);
                        }
                    }
                }
                return members;
            }

            /// <summary>An engine object is read by its fields, even one that lists objects (an ObjectPool); a class with no
            /// constructor that takes nothing is made without one, as the engine makes it.</summary>
            protected override JsonContract CreateContract(Type objectType)
            {
                JsonContract contract = typeof(Object).IsAssignableFrom(objectType) ? this.CreateObjectContract(objectType) : base.CreateContract(objectType);
                JsonObjectContract plain = contract as JsonObjectContract;
                if (plain != null && !objectType.IsValueType && objectType.GetConstructor(Type.EmptyTypes) == null && !objectType.IsAbstract)
                {
                    plain.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);
                    plain.OverrideCreator = null;
                }
                return contract;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                return property;
            }
        }
    }
}
