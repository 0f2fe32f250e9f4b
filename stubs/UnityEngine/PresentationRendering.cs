// Stand-in for Unity's rendering types (Renderer, SpriteRenderer, Material, property blocks, sorting layers);
// a plain stand-in, not Unity. Nothing is drawn: each type stores what is set on it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly HashSet<string> keywords = new HashSet<string>();

        /// <summary>Stand-in only: a blank material, as UI graphics use by default.</summary>
        internal Material()
        {
        }

        public Material(Material source)
        {
            this.name = source.name;
            this.color = source.color;
            this.floats = new Dictionary<string, float>(source.floats);
            this.keywords = new HashSet<string>(source.keywords);
        }

        public Color color { get; set; } = Color.white;

        public void SetFloat(string name, float value)
        {
            this.floats[name] = value;
        }

        public float GetFloat(string name)
        {
            float value;
            return this.floats.TryGetValue(name, out value) ? value : 0f;
        }

        public void EnableKeyword(string keyword)
        {
            this.keywords.Add(keyword);
        }

        public void DisableKeyword(string keyword)
        {
            this.keywords.Remove(keyword);
        }
    }

    public class MaterialPropertyBlock
    {
        internal Dictionary<string, object> values = new Dictionary<string, object>();

        public void SetInt(string name, int value)
        {
            this.values[name] = value;
        }

        public void SetColor(string name, Color value)
        {
            this.values[name] = value;
        }
    }

    public struct SortingLayer
    {
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        /// <summary>Each layer name gets its own id on first use.</summary>
        public static int NameToID(string name)
        {
            int id;
            if (!ids.TryGetValue(name, out id))
            {
                // Ids count from 1 in order of first use, so Default gets whatever its turn gives,
                // unlike Unity, where the Default sorting layer's id is 0.
                id = ids.Count + 1;
                ids[name] = id;
            }
            return id;
        }
    }

    public class Renderer : Component
    {
        private Dictionary<string, object> properties = new Dictionary<string, object>();

        public bool enabled { get; set; } = true;
        public int sortingLayerID { get; set; }
        public int sortingOrder { get; set; }
        public Material sharedMaterial { get; set; }

        public void GetPropertyBlock(MaterialPropertyBlock properties)
        {
            properties.values = new Dictionary<string, object>(this.properties);
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            // A null block throws here, unlike Unity, which clears the renderer's property
            // overrides.
            this.properties = new Dictionary<string, object>(properties.values);
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
    }
}
