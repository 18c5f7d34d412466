/*
 * Holds one client connection: the remote endpoint as text and as address and port, a
 * caller-supplied handle, and the client's identifiers and kind.
 */
using System;
using System.Net;
using Gardalor.ClientServer;

public class ClientConnectionInfo
{
	public string EndPointText;

	public int ContextId;

	public string RemoteAddress;

	public int RemotePort;

	public Guid MonitorId;

	public Guid ComputerId;

	public ClientType ClientKind;

	public ClientConnectionInfo(IPEndPoint clientContext, int clientHandle, Guid id, ClientType clientType, Guid commandId)
	{
		EndPointText = clientContext.ToString();
		ContextId = clientHandle;
		RemoteAddress = clientContext.Address.ToString();
		RemotePort = clientContext.Port;
		// commandId fills MonitorId, while id fills ComputerId.
		MonitorId = commandId;
		ComputerId = id;
		ClientKind = clientType;
	}
}
