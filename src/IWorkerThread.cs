/*
 * Worker thread that can be started with or without a name, stopped, and given posted callbacks
 * with a state object.
 */
using System.Threading;

public interface IWorkerThread
{
    void Start();

    void Start(string name);

    void Stop();

    void Post(SendOrPostCallback callback, object state);
}
