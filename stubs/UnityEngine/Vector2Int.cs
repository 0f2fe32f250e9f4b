// Stand-in for UnityEngine.Vector2Int (Unity engine): written for this project, not Unity's code.
using System;

namespace UnityEngine
{
    /// <summary>An integer 2D vector with value equality and hashing (used as a dictionary key).</summary>
    [Serializable]
    public struct Vector2Int : IEquatable<Vector2Int>
    {
        public int x;

        public int y;

        public Vector2Int(int x, int y)
        {
            this.x = x;
            this.y = y;
        }








        public static bool operator ==(Vector2Int a, Vector2Int b)
        {
            return a.x == b.x && a.y == b.y;
        }

        public static bool operator !=(Vector2Int a, Vector2Int b)
        {
            return !(a == b);
        }


        public bool Equals(Vector2Int other)
        {
            return this == other;
        }

        public override bool Equals(object other)
        {
            return other is Vector2Int && this == (Vector2Int)other;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(this.x, this.y);
        }

        public override string ToString()
        {
            return "(" + this.x + ", " + this.y + ")";
        }
    }
}
