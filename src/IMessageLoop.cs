/*
 * Message loop started by Begin, optionally with a name, stopped by Shutdown, and accepting posted
 * callbacks with state.
 */
using System.Threading;

public interface IMessageLoop
{
    void Begin();
    void Begin(string name);
    void Shutdown();
    void Post(SendOrPostCallback callback, object state);
}
