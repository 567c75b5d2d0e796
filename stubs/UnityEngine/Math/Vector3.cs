// Stand-in for UnityEngine (plain stand-in of the engine): Vector3.
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>Three-component vector, left-handed (forward is +z), compared approximately.</summary>
    public struct Vector3 : IEquatable<Vector3>
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public float this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return x;
                    case 1: return y;
                    case 2: return z;
                    default: throw new IndexOutOfRangeException("Invalid Vector3 index!");
                }
            }
            set
            {
                switch (index)
                {
                    case 0: x = value; break;
                    case 1: y = value; break;
                    case 2: z = value; break;
                    default: throw new IndexOutOfRangeException("Invalid Vector3 index!");
                }
            }
        }

        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
        public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
        public static Vector3 down { get { return new Vector3(0f, -1f, 0f); } }
        public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }
        public static Vector3 left { get { return new Vector3(-1f, 0f, 0f); } }
        public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
        public static Vector3 back { get { return new Vector3(0f, 0f, -1f); } }

        public float sqrMagnitude { get { return x * x + y * y + z * z; } }
        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
        public Vector3 normalized { get { return Normalize(this); } }

        public void Normalize() { this = Normalize(this); }

        /// <summary>Unit vector of v, or zero when v is too short to have a direction.</summary>
        public static Vector3 Normalize(Vector3 v)
        {
            float m = v.magnitude;
            return m > 1e-5f ? v / m : zero;
        }

        public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }

        public static Vector3 Cross(Vector3 a, Vector3 b)
        {
            return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        }

        public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }

        public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

        /// <summary>Linear interpolation, t clamped to [0,1].</summary>
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        /// <summary>Angle in degrees between two directions (0..180).</summary>
        public static float Angle(Vector3 from, Vector3 to)
        {
            double d = Math.Sqrt((double)from.sqrMagnitude * to.sqrMagnitude);
            if (d < 1e-15) return 0f;
            double c = Math.Max(-1.0, Math.Min(1.0, Dot(from, to) / d));
            return (float)(Math.Acos(c) * (180.0 / Math.PI));
        }

        /// <summary>
        /// Turns the direction of current toward target by at most maxRadiansDelta and moves its length
        /// toward target's length by at most maxMagnitudeDelta.
        /// </summary>
        public static Vector3 RotateTowards(Vector3 current, Vector3 target, float maxRadiansDelta, float maxMagnitudeDelta)
        {
            float lc = current.magnitude, lt = target.magnitude;
            if (lc < 1e-5f || lt < 1e-5f)
            {
                Vector3 d = target - current;
                float len = d.magnitude;
                float step = maxMagnitudeDelta;
                return (len <= step || len == 0f) ? target : current + d / len * step;
            }
            Vector3 dc = current / lc, dt = target / lt;
            double angle = Math.Acos(Math.Max(-1.0, Math.Min(1.0, Dot(dc, dt))));
            Vector3 dir;
            if (angle <= maxRadiansDelta)
            {
                dir = dt;
            }
            else
            {
                Vector3 axis = Cross(dc, dt);
                if (axis.sqrMagnitude < 1e-12f)
                {
                    // Opposite directions: any perpendicular axis will do.
                    axis = Cross(dc, Math.Abs(dc.x) < 0.9f ? right : up);
                }
                axis = Normalize(axis);
                double c = Math.Cos(maxRadiansDelta), s = Math.Sin(maxRadiansDelta);
                Vector3 k = Cross(axis, dc);
                dir = new Vector3((float)(dc.x * c + k.x * s), (float)(dc.y * c + k.y * s), (float)(dc.z * c + k.z * s));
            }
            float mag = lc;
            if (Math.Abs(lt - lc) <= maxMagnitudeDelta) mag = lt;
            else mag = lc + Math.Sign(lt - lc) * maxMagnitudeDelta;
            return dir * mag;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator *(float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

        /// <summary>Approximate equality, like the engine's: the difference is shorter than about 1e-5.</summary>
        public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).sqrMagnitude < 9.99999944E-11f; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

        public bool Equals(Vector3 other) { return x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z); }
        public override bool Equals(object obj) { return obj is Vector3 && Equals((Vector3)obj); }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
        }
    }
}
