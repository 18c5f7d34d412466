using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.ServiceProcess;
using System.Threading.Tasks;
using System.Windows.Threading;
using Gardalor;
using ClientServer = Gardalor.ClientServer;
using Config = Gardalor.Config;
using RealTimeFrameProviding = Gardalor.RealTimeFrameProviding;
using SelfDiagnostics = Gardalor.SelfDiagnostics;

public interface IPersistentStateProvider
{
    IPerformanceSource LoadState();
}
