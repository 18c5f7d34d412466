/*
 * Disposable monitor exposing a performance snapshot, memory usage and a status map keyed by
 * network interface.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;

public interface INetworkInterfaceMonitor : Gardalor.IService, IDisposable
{
	PerformanceSnapshot InterfaceInfo { get; }
	MemoryUsage Monitor { get; }
	Dictionary<NetworkInterface, InterfaceStatus> InterfaceStatuses { get; }
}
