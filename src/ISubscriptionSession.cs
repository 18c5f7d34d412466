/*
 * A disposable session that subscribes and unsubscribes connection ids, resets by type and
 * flushes.
 */
using System;

public interface ISubscriptionSession : IDisposable
{
    void Reset<T>();
    void Subscribe(Guid connectId);
    void Unsubscribe(Guid connectId);
    void Flush();
}
