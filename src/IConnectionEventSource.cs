/*
 * Connection that opens and closes and raises connect, disconnect, data and error events.
 */
using System;

public interface IConnectionEventSource
{
	void Open();
	void Close();
	event EventHandler Connected;
	event EventHandler Disconnected;
	event EventHandler DataReceived;
	event EventHandler ErrorOccurred;
}
