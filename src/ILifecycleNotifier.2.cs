/*
 * Start and Stop controls, plus Connected, Disconnected, Ready and Closed lifecycle events.
 */
using System;

public interface ILifecycleNotifier
{
    void Start();

    void Stop();

    event EventHandler Connected;

    event EventHandler Disconnected;

    event EventHandler Ready;

    event EventHandler Closed;
}
