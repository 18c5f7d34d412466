/*
 * Plain data record of a client's remote endpoint, request hash and two GUIDs.
 */
using System;

public class ClientConnectionInfo
{
	public string RemoteEndPoint;

	public int RequestHashCode;

	public string RemoteAddress;

	public int RemotePort;

	public Guid MonitorId;

	public Guid ComputerId;
}
