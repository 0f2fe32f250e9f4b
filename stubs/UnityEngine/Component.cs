// Stand-in for UnityEngine.Component (Unity engine): written for this project, not Unity's code.

namespace UnityEngine
{
    /// <summary>A part of a GameObject; every query goes to its GameObject.</summary>
    public class Component : Object
    {
        private GameObject owner;

        internal virtual void Attach(GameObject go)
        {
            this.owner = go;
        }

        public GameObject gameObject
        {
            get { return this.owner; }
        }

        public Transform transform
        {
            get { return this.owner.transform; }
        }

        public string tag
        {
            get { return this.owner.tag; }
            set { this.owner.tag = value; }
        }

        internal override string GetObjectName()
        {
            return this.owner.name;
        }

        internal override void SetObjectName(string value)
        {
            this.owner.name = value;
        }

        public bool CompareTag(string tag)
        {
            return this.owner.CompareTag(tag);
        }

        /// <summary>
        /// Because this forwards to the GameObject, on a placeholder object it may add a filled
        /// component, where Unity returns null.
        /// </summary>
        public T GetComponent<T>()
        {
            return this.owner.GetComponent<T>();
        }



        public T GetComponentInChildren<T>()
        {
            return this.owner.GetComponentInChildren<T>();
        }


        public T[] GetComponentsInChildren<T>()
        {
            return this.owner.GetComponentsInChildren<T>();
        }



        internal override void DestroyNow()
        {
            Lifecycle.DestroyComponent(this);
        }
    }
}
