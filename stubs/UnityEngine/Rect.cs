// Stand-in for UnityEngine.Rect (Unity engine): written for this project, not Unity's code.
using System;

namespace UnityEngine
{
    /// <summary>A rectangle from a corner (x, y) and a size, with value equality.</summary>
    [Serializable]
    public struct Rect : IEquatable<Rect>
    {
        public float x;

        public float y;

        public float width;

        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public float xMin
        {
            get { return this.x; }
        }

        public float yMin
        {
            get { return this.y; }
        }

        public float xMax
        {
            get { return this.x + this.width; }
        }

        public float yMax
        {
            get { return this.y + this.height; }
        }

        public Vector2 center
        {
            get { return new Vector2(this.x + this.width / 2f, this.y + this.height / 2f); }
        }





        public bool Equals(Rect other)
        {
            // Uses ==, so a Rect holding NaN never equals itself, unlike Unity, whose Rect.Equals
            // compares each float with Equals.
            return this.x == other.x && this.y == other.y && this.width == other.width && this.height == other.height;
        }

        public override bool Equals(object other)
        {
            return other is Rect && this.Equals((Rect)other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(this.x, this.y, this.width, this.height);
        }
    }
}
