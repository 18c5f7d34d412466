/*
 * Pairs a referenced value with the time it belongs to; disposing the pair disposes the value, and
 * a copy keeps the same time around the value's own referenced copy.
 */
using System;

namespace Gardalor
{
    public class ReferencedTimedData<T> : IDisposable, IReferencedData where T : IReferencedData
    {
        public readonly DateTime Time;
        public readonly T Value;

        public ReferencedTimedData(DateTime time, T value)
        {
            Value = value;
            Time = time;
        }

        public void Dispose()
        {
            Value.Dispose();
        }

        public IReferencedData CreateReferencedCopy()
        {
            return new ReferencedTimedData<T>(Time, (T)Value.CreateReferencedCopy());
        }
    }
}
