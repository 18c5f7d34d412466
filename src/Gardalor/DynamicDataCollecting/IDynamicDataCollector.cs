/*
 * Collects data of reference type T keyed by Guid. CollectDataAsync returns nothing, so results
 * are read from CollectedDataMap, and DataUpdated carries a Guid.
 */
using Gardalor.ClientServer;
using System;
using System.Collections.Generic;

namespace Gardalor.DynamicDataCollecting
{
    public interface IDynamicDataCollector<T> : IDisposable where T : class
    {
        event Action<Guid> DataUpdated;

        Dictionary<Guid, T> CollectedDataMap();
        void CollectDataAsync();
    }
}
