/*
 * Monitor with Start and Stop that raises events when a connection is established, closed, failed
 * or restored.
 */
using System;

public interface IConnectionMonitor {
	void Start();
	void Stop();

	event EventHandler ConnectionEstablished;
	event EventHandler ConnectionClosed;
	event EventHandler ConnectionFailed;
	event EventHandler ConnectionRestored;
}
