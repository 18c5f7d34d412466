/*
 * Start/Stop contract that raises Connected, Disconnected, Faulted and Closed events.
 */
using System;

public interface ILifecycleNotifier
{
    void Start();
    void Stop();
    event EventHandler Connected;
    event EventHandler Disconnected;
    event EventHandler Faulted;
    event EventHandler Closed;
}
