// Stand-in for UnityEngine.Transform (Unity engine): written for this project, not Unity's code.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Position and scale relative to the parent (rotation is only stored), and the child list; enumerates its children.</summary>
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();

        private Transform parentTransform;

        public Vector3 localPosition { get; set; }

        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Vector3 localScale { get; set; } = Vector3.one;

        internal Transform()
        {
        }

        public Transform parent
        {
            get { return this.parentTransform; }
            set { this.SetParent(value, true); }
        }

        public int childCount
        {
            get { return this.children.Count; }
        }

        public Transform GetChild(int index)
        {
            return this.children[index];
        }

        public void SetAsLastSibling()
        {
            if (this.parentTransform != null)
            {
                this.parentTransform.children.Remove(this);
                this.parentTransform.children.Add(this);
            }
        }

        /// <summary>The child with the name, or the descendant at the path "a/b".</summary>
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                t = t.children.Find(child => child.name == part);
                if (t == null)
                {
                    return null;
                }
            }
            return t;
        }

        public void SetParent(Transform p)
        {
            this.SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if ((object)p == this.parentTransform)
            {
                return;
            }
            Vector3 pos = this.position;
            Vector3 scale = this.lossyScale;
            bool was = this.gameObject.activeInHierarchy;
            if (this.parentTransform != null)
            {
                this.parentTransform.children.Remove(this);
            }
            this.parentTransform = p;
            if (p != null)
            {
                p.children.Add(this);
            }
            // Only position and scale keep their world values here; localRotation is left as it
            // was, unlike Unity, which also keeps the world rotation.
            if (worldPositionStays)
            {
                this.position = pos;
                this.localScale = Divide(scale, p == null ? Vector3.one : p.lossyScale);
            }
            Lifecycle.HierarchyChanged(this.gameObject, was);
        }

        internal void AttachSilently(Transform p)
        {
            this.parentTransform = p;
            p.children.Add(this);
        }

        private static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0f ? a.x : a.x / b.x, b.y == 0f ? a.y : a.y / b.y, b.z == 0f ? a.z : a.z / b.z);
        }

        public Vector3 position
        {
            // World position is the parent's position plus the parent's lossy scale times
            // localPosition, and rotation plays no part, unlike Unity, which also turns
            // localPosition by the parent's rotation; so a child at local (1, 0, 0) under a parent
            // at the origin with scale one, turned 90 degrees, stays at (1, 0, 0) here.
            get { return this.parentTransform == null ? this.localPosition : this.parentTransform.position + Vector3.Scale(this.parentTransform.lossyScale, this.localPosition); }
            set { this.localPosition = this.parentTransform == null ? value : Divide(value - this.parentTransform.position, this.parentTransform.lossyScale); }
        }

        public Vector3 lossyScale
        {
            get { return this.parentTransform == null ? this.localScale : Vector3.Scale(this.parentTransform.lossyScale, this.localScale); }
        }

        public IEnumerator GetEnumerator()
        {
            return new List<Transform>(this.children).GetEnumerator();
        }

        internal virtual void CopyFrom(Transform other)
        {
            this.localPosition = other.localPosition;
            this.localRotation = other.localRotation;
            this.localScale = other.localScale;
        }
    }
}
