// Stand-in for UnityEngine.Object (Unity engine): written for this project, not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Base of every engine object: name, "destroyed equals null", Instantiate and Destroy.</summary>
    public class Object
    {
        private string objectName = "";

        internal bool isDestroyed;

        internal bool isDestroyPending;

        public string name
        {
            get { return this.GetObjectName(); }
            set { this.SetObjectName(value); }
        }

        /// <summary>
        /// The name of a destroyed object still comes back here, unlike Unity, which throws on
        /// reading it.
        /// </summary>
        internal virtual string GetObjectName()
        {
            return this.objectName;
        }

        internal virtual void SetObjectName(string value)
        {
            this.objectName = value;
        }

        public override string ToString()
        {
            return this.name + " (" + this.GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object))
            {
                return false;
            }
            return this == (Object)other;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        private static bool IsNull(Object o)
        {
            return (object)o == null || o.isDestroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            // Two distinct destroyed objects compare equal in this stub, unlike Unity, where a
            // destroyed object equals only null or itself.
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent);
        }




        /// <summary>Destroys the object at the end of the current frame.</summary>
        public static void Destroy(Object obj)
        {
            if (IsNull(obj) || obj.isDestroyPending)
            {
                return;
            }
            obj.isDestroyPending = true;
            StandIn.QueueDestroy(obj);
        }


        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj))
            {
                return;
            }
            obj.DestroyNow();
        }

        internal virtual void DestroyNow()
        {
            this.isDestroyed = true;
        }
    }
}
