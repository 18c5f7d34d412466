/*
 * Starts a thread, optionally with a name, stops it, and posts callbacks with state to a
 * synchronization context.
 */
#region

using System.Threading;

#endregion

public interface IThreadControl
{
    void Start();

    void Start(string threadName);

    void Stop();

    void PostToContext(SendOrPostCallback callback, object state);
}
