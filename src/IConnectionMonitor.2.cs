/*
 * Monitor started by Begin and stopped by Shutdown, with separate events for connected,
 * disconnected, reconnecting and failed states.
 */
using System;

public interface IConnectionMonitor
{
    void Begin();
    void Shutdown();
    event EventHandler Connected;
    event EventHandler Disconnected;
    event EventHandler Reconnecting;
    event EventHandler Failed;
}
