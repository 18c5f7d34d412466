using System;

namespace Gardalor
{
    /// <summary>
    /// Data shared between several holders. Each holder takes its own reference with
    /// CreateReferencedCopy and gives it back with Dispose; the data is released with the last one.
    /// </summary>
    public interface IReferencedData : IDisposable
    {
        IReferencedData CreateReferencedCopy();
    }
}
