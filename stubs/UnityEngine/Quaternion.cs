// Stand-in for UnityEngine.Quaternion (Unity engine): written for this project, not Unity's code.
using System;

namespace UnityEngine
{
    /// <summary>A rotation, only stored (nothing here rotates); value equality.</summary>
    [Serializable]
    public struct Quaternion : IEquatable<Quaternion>
    {
        public float x;

        public float y;

        public float z;

        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity
        {
            get { return new Quaternion(0f, 0f, 0f, 1f); }
        }



        public bool Equals(Quaternion other)
        {
            return this.x.Equals(other.x) && this.y.Equals(other.y) && this.z.Equals(other.z) && this.w.Equals(other.w);
        }

        public override bool Equals(object other)
        {
            return other is Quaternion && this.Equals((Quaternion)other);
        }

        public override int GetHashCode()
        {
            // HashCode.Combine is seeded per process, so unlike Unity's this hash changes from run
            // to run.
            return HashCode.Combine(this.x, this.y, this.z, this.w);
        }
    }
}
