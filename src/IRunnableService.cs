/*
 * Runnable service that starts, optionally with a name, stops, and accepts posted callbacks with
 * state.
 */
using System.Threading;

public interface IRunnableService
{
    void Start();
    void Start(string name);
    void Stop();
    void Post(SendOrPostCallback callback, object state);
}
