// Stand-in for UnityEngine (plain stand-in of the engine): Mathf.
using System;

namespace UnityEngine
{
    /// <summary>Float maths helpers of the engine.</summary>
    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;
        public const float Infinity = float.PositiveInfinity;
        public static readonly float Epsilon = float.Epsilon;

        public static float Abs(float f) { return Math.Abs(f); }
        public static int Abs(int value) { return Math.Abs(value); }
        public static float Min(float a, float b) { return a < b ? a : b; }
        public static int Min(int a, int b) { return a < b ? a : b; }
        public static float Max(float a, float b) { return a > b ? a : b; }
        public static int Max(int a, int b) { return a > b ? a : b; }
        public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Cos(float f) { return (float)Math.Cos(f); }
        public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
        public static float Sign(float f) { return f >= 0f ? 1f : -1f; }
        public static float Floor(float f) { return (float)Math.Floor(f); }
        public static int FloorToInt(float f) { return (int)Math.Floor(f); }

        /// <summary>Nearest whole number; halves go to the even neighbour.</summary>
        public static float Round(float f) { return (float)Math.Round(f, MidpointRounding.ToEven); }
        public static int RoundToInt(float f) { return (int)Math.Round(f, MidpointRounding.ToEven); }

        public static float Clamp(float value, float min, float max) { return value < min ? min : (value > max ? max : value); }
        public static float Clamp01(float value) { return value < 0f ? 0f : (value > 1f ? 1f : value); }

        /// <summary>a + (b - a) * t with t clamped to [0,1].</summary>
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }

        /// <summary>True when a and b differ by less than a tiny relative (or absolute) tolerance.</summary>
        public static bool Approximately(float a, float b)
        {
            return Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), Epsilon * 8f);
        }

        /// <summary>
        /// Smooth 2D gradient noise in [0,1]: gradients hashed from the lattice corners, blended with a
        /// quintic fade. The same (x, y) always gives the same value.
        /// </summary>
        public static float PerlinNoise(float x, float y)
        {
            double fx = Math.Floor(x), fy = Math.Floor(y);
            int ix = (int)fx, iy = (int)fy;
            double dx = x - fx, dy = y - fy;
            double u = Fade(dx), v = Fade(dy);
            double n00 = Grad(ix, iy, dx, dy);
            double n10 = Grad(ix + 1, iy, dx - 1, dy);
            double n01 = Grad(ix, iy + 1, dx, dy - 1);
            double n11 = Grad(ix + 1, iy + 1, dx - 1, dy - 1);
            double nx0 = n00 + (n10 - n00) * u;
            double nx1 = n01 + (n11 - n01) * u;
            double n = nx0 + (nx1 - nx0) * v;
            // n lies within about [-0.71, 0.71] for unit gradients.
            return Clamp01((float)(0.5 + n * 0.7071));
        }

        private static double Fade(double t) { return t * t * t * (t * (t * 6 - 15) + 10); }

        private static double Grad(int ix, int iy, double dx, double dy)
        {
            unchecked
            {
                uint h = (uint)ix * 0x8da6b343u ^ (uint)iy * 0xd8163841u;
                h ^= h >> 15; h *= 0x2c1b3c6du; h ^= h >> 12; h *= 0x297a2d39u; h ^= h >> 15;
                double a = (h & 0xffff) * (2.0 * Math.PI / 65536.0);
                return Math.Cos(a) * dx + Math.Sin(a) * dy;
            }
        }
    }
}
