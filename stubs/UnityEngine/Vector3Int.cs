// Stand-in for UnityEngine.Vector3Int (Unity engine): written for this project, not Unity's code.
using System;

namespace UnityEngine
{
    /// <summary>An integer 3D vector with value equality and hashing (used as a dictionary key).</summary>
    [Serializable]
    public struct Vector3Int : IEquatable<Vector3Int>
    {
        public int x;

        public int y;

        public int z;

        public Vector3Int(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3Int zero
        {
            get { return new Vector3Int(0, 0, 0); }
        }


        public static Vector3Int Max(Vector3Int a, Vector3Int b)
        {
            return new Vector3Int(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z));
        }

        public static Vector3Int Min(Vector3Int a, Vector3Int b)
        {
            return new Vector3Int(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z));
        }

        public static Vector3Int operator +(Vector3Int a, Vector3Int b)
        {
            return new Vector3Int(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3Int operator -(Vector3Int a, Vector3Int b)
        {
            return new Vector3Int(a.x - b.x, a.y - b.y, a.z - b.z);
        }


        public static bool operator ==(Vector3Int a, Vector3Int b)
        {
            return a.x == b.x && a.y == b.y && a.z == b.z;
        }

        public static bool operator !=(Vector3Int a, Vector3Int b)
        {
            return !(a == b);
        }


        public bool Equals(Vector3Int other)
        {
            return this == other;
        }

        public override bool Equals(object other)
        {
            return other is Vector3Int && this == (Vector3Int)other;
        }

        public override int GetHashCode()
        {
            // Hash values come from System.HashCode, which uses a new random seed in each process,
            // so they differ from run to run, unlike Unity's fixed formula. Equal vectors still
            // hash alike within one run.
            return HashCode.Combine(this.x, this.y, this.z);
        }

        public override string ToString()
        {
            return "(" + this.x + ", " + this.y + ", " + this.z + ")";
        }
    }
}
