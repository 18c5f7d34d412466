/*
 * Connection with explicit Connect and Disconnect calls and plain EventHandler events for
 * connecting, disconnecting, received data and errors.
 */
using System;

public interface IConnectionEvents
{
	event EventHandler Connected;
	event EventHandler Disconnected;
	event EventHandler DataReceived;
	event EventHandler ErrorOccurred;
	void Connect();
	void Disconnect();
}
