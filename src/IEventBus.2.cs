/*
 * Plain data carrier for one connection's endpoint, request hash and identifiers.
 */
using System;

public class IEventBus
{
    public string RemoteEndPoint;
    public int RequestHash;
    public string RemoteAddress;
    public int RemotePort;
    public Guid MonitorId;
    public Guid ComputerId;
}
