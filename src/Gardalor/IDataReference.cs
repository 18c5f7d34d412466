/*
 * Disposable handle to shared data; CreateReferencedCopy yields another handle to it and GetData
 * returns the data.
 */
namespace Gardalor
{
    using System;

    /// <summary>
    /// https://en.wikipedia.org/wiki/Reference_counting
    /// </summary>
    public interface IDataReference<out T> : IDisposable
    {
        IDataReference<T> CreateReferencedCopy();
        T GetData();
    }
}
