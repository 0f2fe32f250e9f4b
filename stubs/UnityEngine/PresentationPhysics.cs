// Stand-in for Unity's 2D physics queries (Collider2D, Physics2D.OverlapPoint) and LayerMask; a plain stand-in, not Unity.
// There are no shapes: a collider covers the points within half a unit of its object's position.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly Dictionary<string, int> layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }
        };

        /// <summary>Unity's built-in layers keep their numbers; any other name gets the next user layer from 8 on first use.</summary>
        public static int NameToLayer(string layerName)
        {
            int layer;
            if (!layers.TryGetValue(layerName, out layer))
            {
                layer = 8 + layers.Count - 5;
                layers[layerName] = layer;
            }
            return layer;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string layerName in layerNames)
            {
                mask |= 1 << NameToLayer(layerName);
            }
            return mask;
        }
    }

    public class Collider2D : Behaviour
    {
        internal static readonly List<Collider2D> colliders = new List<Collider2D>();

        public Collider2D()
        {
            colliders.Add(this);
        }
    }

    public static class Physics2D
    {
        private const float Reach = 0.5f;

        /// <summary>The nearest enabled collider on an active object in the mask's layers within reach of the point, else null.</summary>
        public static Collider2D OverlapPoint(Vector2 point, int layerMask = -1)
        {
            Collider2D.colliders.RemoveAll(c => c == null);
            Collider2D found = null;
            float best = 0f;
            foreach (Collider2D c in Collider2D.colliders)
            {
                if (!c.enabled || !c.gameObject.activeInHierarchy || (layerMask & (1 << c.gameObject.layer)) == 0)
                {
                    continue;
                }
                Vector3 p = c.transform.position;
                float dx = p.x - point.x;
                float dy = p.y - point.y;
                float distance = (float)System.Math.Sqrt(dx * dx + dy * dy);
                if (distance <= Reach && (found == null || distance < best))
                {
                    best = distance;
                    found = c;
                }
            }
            return found;
        }
    }
}
