/*
 * UI synchronization context with Start (optionally named), Stop and callback posting.
 */
using System.Threading;

public interface IUiSyncContext
{
    void Start();

    void Start(string name);

    void Stop();

    void Post(SendOrPostCallback callback, object state);
}
