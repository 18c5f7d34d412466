/*
 * Declares server-side contracts for tracking client connections by id and host, querying drives
 * and their SMART data, listing network adapters and stepping through time range points.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Gardalor;


public interface IClientConnectionRegistry : IService
{
    List<Guid> GetClientIds(string clientIp);
    void AddOrUpdateClientConnection(ClientInfo clientData, Gardalor.Config.User user);
    void SetClientName(Guid id, string loginName);
    System.Collections.Generic.List<Gardalor.ClientServer.RemoteClientControl.RemoteConnectionInfo> GetConnections();
    void RemoveClientConnections(System.Collections.Generic.List<string> remoteHosts);
}


public interface IDriveHardwareService
{
    void Refresh();
    List<DriveHardware> GetDrives();
    /// <summary>
    /// Takes a CancellationToken, so the caller can cancel a running self-test.
    /// </summary>
    void RunSelfTestAsync(string driveName, CancellationToken cancellationToken);
    DriveHardwareSmartInfo GetSmartInfo(string driveName);
}

public interface INetworkAdapterService
{
    List<NetworkAdapterInfo> GetAdapters();
    /// <summary>
    /// Returns the adapter's error as an Exception object rather than throwing it.
    /// </summary>
    Exception GetAdapterError(NetworkAdapterInfo networkAdapterInfo);
}


public interface ITimeRangeNavigator
{
    TimeRangePoint Previous(TimeRangePoint userConnection);
    TimeRangePoint Next(TimeRangePoint userConnection);
    TimeRangePoint FindPoint(DateTime time);
    System.Collections.Generic.IEnumerable<TimeRangePoint> GetPoints();
}
