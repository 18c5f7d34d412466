/*
 * Disposable holder of a primary and a secondary interface watcher and a state map keyed by
 * NetworkInterface.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;

public interface INetworkMonitor : IDisposable
{
	PrimaryInterfaceWatcher PrimaryWatcher { get; }
	SecondaryInterfaceWatcher SecondaryWatcher { get; }
	Dictionary<NetworkInterface, _wFPOL6wrMawACdSgn5KL1FwyNfy> AdapterStates { get; }
}
