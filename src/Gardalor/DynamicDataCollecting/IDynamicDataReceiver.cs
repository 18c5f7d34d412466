/*
 * Lists source Guids and returns a T for one source at a time.
 */
using System;
using System.Collections.Generic;

namespace Gardalor.DynamicDataCollecting
{
    public interface IDynamicDataReceiver<out T> where T : class
    {
        List<Guid> Sources { get; }
        T          ReceiveData(Guid sourceId);
    }
}
