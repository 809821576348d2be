// Stand-in for the Unity engine (UnityEngine): the UnityEngine.Random number source. Own code written from the game's callers.
using System;

namespace UnityEngine
{
    /// <summary>Global pseudo-random source, backed by a single System.Random.</summary>
    public static class Random
    {
        private static System.Random s_Rng = new System.Random();
        private static int s_Seed;
        private static readonly object s_Lock = new object();

        /// <summary>Restarts the sequence from the given seed.</summary>
        public static void InitState(int seed)
        {
            lock (s_Lock) { s_Seed = seed; s_Rng = new System.Random(seed); }
        }

        /// <summary>Uniform float in [0, 1], both ends included.</summary>
        public static float value
        {
            get { lock (s_Lock) return s_Rng.Next(0, (1 << 24) + 1) / (float)(1 << 24); }
        }

        /// <summary>Float in [min, max], both ends included.</summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        /// <summary>Int in [min, max): the max is EXCLUDED. Returns min when they are equal; a reversed pair gives (max, min].</summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            long span = Math.Abs((long)maxExclusive - minInclusive);
            long offset;
            lock (s_Lock) offset = s_Rng.NextInt64(span);
            return minInclusive < maxExclusive ? (int)(minInclusive + offset) : (int)(minInclusive - offset);
        }
    }
}
