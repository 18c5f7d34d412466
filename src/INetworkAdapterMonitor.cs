using Gardalor;
using Gardalor.Archiving;
using Gardalor.Archiving.InteractiveSearch;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using System;
using System.Collections.Generic;
using System.Net;
using BotResult = BotResponseBase;

public interface INetworkAdapterMonitor : System.IDisposable
{
    ServiceSettings Settings { get; }
    ServiceStatus Status { get; }
    System.Collections.Generic.Dictionary<System.Net.NetworkInformation.NetworkInterface,
     AdapterState> Adapters { get; }
    
}
