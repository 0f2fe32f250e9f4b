// Stand-in for UnityEngine.Color (Unity engine): written for this project, not Unity's code.
using System;

namespace UnityEngine
{
    /// <summary>An RGBA colour of floats with value equality.</summary>
    [Serializable]
    public struct Color : IEquatable<Color>
    {
        public float r;

        public float g;

        public float b;

        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public Color(float r, float g, float b) : this(r, g, b, 1f)
        {
        }

        public static Color white
        {
            get { return new Color(1f, 1f, 1f, 1f); }
        }

        public static Color black
        {
            get { return new Color(0f, 0f, 0f, 1f); }
        }

        public static Color red
        {
            get { return new Color(1f, 0f, 0f, 1f); }
        }

        public static Color green
        {
            get { return new Color(0f, 1f, 0f, 1f); }
        }


        public static Color yellow
        {
            get { return new Color(1f, 0.921568632f, 0.0156862754f, 1f); }
        }

        public static Color gray
        {
            get { return new Color(0.5f, 0.5f, 0.5f, 1f); }
        }



        public static Color operator *(Color c, float d)
        {
            return new Color(c.r * d, c.g * d, c.b * d, c.a * d);
        }



        /// <summary>
        /// Unlike Unity, whose == treats two colours as equal when they differ by less than a small
        /// tolerance, this stub's == and != compare each channel exactly.
        /// </summary>
        public static bool operator ==(Color x, Color y)
        {
            return x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a;
        }

        public static bool operator !=(Color x, Color y)
        {
            return !(x == y);
        }

        public bool Equals(Color other)
        {
            return this.r.Equals(other.r) && this.g.Equals(other.g) && this.b.Equals(other.b) && this.a.Equals(other.a);
        }

        public override bool Equals(object other)
        {
            return other is Color && this.Equals((Color)other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(this.r, this.g, this.b, this.a);
        }

        public override string ToString()
        {
            return "RGBA(" + this.r.ToString("F3") + ", " + this.g.ToString("F3") + ", " + this.b.ToString("F3") + ", " + this.a.ToString("F3") + ")";
        }
    }
}
