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

public interface IPlanSchedule
{
    void Initialize(List<Config.Plan> planList);
    /// <summary>
    /// Maps each plan id to the moment it expires.
    /// </summary>
    SortedList<Guid, DateTime> CalculateExpirations(List<Tuple<Guid, DateTime>> plans);
    /// <summary>
    /// Results are keyed by plan id and give the time left as of the passed moment.
    /// </summary>
    SortedList<Guid, TimeSpan> CalculateRemainingTime(Guid planId, DateTime time);
}
