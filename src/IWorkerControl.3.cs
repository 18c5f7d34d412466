/*
 * Starts a worker, optionally under a name, stops it, and posts callbacks with state to its
 * context.
 */
using System.Threading;

public interface IWorkerControl
{
    void Start();

    void Start(string name);

    void Stop();

    void PostToContext(SendOrPostCallback callback, object state);
}
