/*
 * Worker with two Start forms, Stop, and posting a callback with a state object to its context.
 */
using System.Windows;
using System.Windows.Interop;
using System.Threading;

public interface IDispatcherWorker
{
    void Start();
    void Start(string message);
    void Stop();
    void PostToContext(SendOrPostCallback action, object message);
}
