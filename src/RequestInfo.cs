/*
 * Plain data about a client's endpoint, request hash, monitor and computer ids.
 */
using System;

public class RequestInfo
{
    public string EndPoint;
    public int RequestId;
    public string RemoteIp;
    public int RemotePort;
    public Guid MonitorId;
    public Guid ComputerId;
}
