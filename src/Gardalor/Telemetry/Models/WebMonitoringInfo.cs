/*
 * Captures whether web monitoring is enabled and how many servers it monitors.
 */
using System;
using Gardalor.Config;

namespace Gardalor.Telemetry.Models
{
    [GardalorSerializable]
    [Serializable]
    internal class WebMonitoringInfo
    {
        public WebMonitoringInfo(MonitoringInfo monitoringInfo)
        {
            // With null input, both properties keep their defaults, false and 0, and no exception
            // is thrown.
            if (monitoringInfo == null)
            {
                return;
            }

            this.IsMonitoringEnabled = monitoringInfo.MonitoringIsEnabled;
            this.MonitoringServersCount = monitoringInfo.ServerForMonitoring.Count;
        }

        public bool IsMonitoringEnabled { get; }
        public int MonitoringServersCount { get; }
    }
}
