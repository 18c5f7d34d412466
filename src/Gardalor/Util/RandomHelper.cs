/*
 * Hands out random integers from one shared Random seeded by a new GUID's hash, locking each call
 * because Random is not thread-safe.
 */
using System;
using JetBrains.Annotations;

namespace Gardalor.Util
{
    public class RandomHelper
    {
        private static readonly Random Random = new Random(Guid.NewGuid().GetHashCode());

        [Pure]
        public static int GetRandomNumber(int minValue, int maxValue)
        {
            lock (Random)
            {
                // maxValue is exclusive.
                return Random.Next(minValue, maxValue);
            }
        }
        
        [Pure]
        public static int GetRandomNumber()
        {
            lock (Random)
            {
                return Random.Next();
            }
        }
    }
}
