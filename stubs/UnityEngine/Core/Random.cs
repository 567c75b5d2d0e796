// Stand-in for UnityEngine (plain stand-in of the engine): Random. A seeded xorshift128 generator
// of its own: the same seed (InitState) gives the same sequence.
using System;

namespace UnityEngine
{
    public static class Random
    {
        [Serializable]
        public struct State
        {
            internal uint s0, s1, s2, s3;
        }

        private static State st = Seeded(Environment.TickCount);

        private static State Seeded(int seed)
        {
            // Each word comes from a multiply-xorshift of the seed so nearby seeds diverge at once.
            State s = new State();
            uint x = (uint)seed;
            s.s0 = x = 1812433253u * (x ^ (x >> 30)) + 1u;
            s.s1 = x = 1812433253u * (x ^ (x >> 30)) + 2u;
            s.s2 = x = 1812433253u * (x ^ (x >> 30)) + 3u;
            s.s3 = x = 1812433253u * (x ^ (x >> 30)) + 4u;
            if ((s.s0 | s.s1 | s.s2 | s.s3) == 0)
            {
                s.s0 = 1;
            }
            return s;
        }

        private static uint Next()
        {
            uint t = st.s0 ^ (st.s0 << 11);
            st.s0 = st.s1;
            st.s1 = st.s2;
            st.s2 = st.s3;
            st.s3 = st.s3 ^ (st.s3 >> 19) ^ t ^ (t >> 8);
            return st.s3;
        }

        public static void InitState(int seed) { st = Seeded(seed); }

        /// <summary>In [0, 1], both ends included.</summary>
        public static float value { get { return (Next() & 0x7FFFFF) / (float)0x7FFFFF; } }

        /// <summary>In [min, max], both ends included.</summary>
        public static float Range(float min, float max) { return min + (max - min) * value; }

        /// <summary>In [min, max), max excluded (in (max, min] when max &lt; min; min when equal).</summary>
        public static int Range(int min, int max)
        {
            if (max == min)
            {
                return min;
            }
            if (max < min)
            {
                return min - Range(0, min - max);
            }
            ulong span = (ulong)((long)max - min);
            return (int)(min + (long)(Next() % span));
        }
    }
}
