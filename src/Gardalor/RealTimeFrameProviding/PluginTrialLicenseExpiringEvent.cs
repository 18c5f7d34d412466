using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// A plugin's trial licence runs out at ExpiringDateTime (PluginTrialLicenseExpiringMonitor).
    /// The fields are saved, as TrialLicenseNotifier reads the events back from the archive.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [EventSaveable(EventSaveMode.Save, "PluginTrialLicenseExpiring")]
    [EventNotUseInScenarios]
    [Guid("A283C9A8-A3AF-4E46-AA50-D54D28F9AF62")]
    public class PluginTrialLicenseExpiringEvent : RawEvent
    {
        [EventFieldSaveableOrScenariesUsable(0, false)]
        public DateTime ExpiringDateTime;

        [EventFieldSaveableOrScenariesUsable(1, false)]
        public Guid PluginId;

        [EventFieldSaveableOrScenariesUsable(2, false)]
        public string ServerName;

        [EventFieldSaveableOrScenariesUsable(3, false)]
        public string ServerIp;

        public PluginTrialLicenseExpiringEvent(DateTime expiringDateTime, Guid pluginId, string serverName, string serverIp)
        {
            ExpiringDateTime = expiringDateTime;
            PluginId = pluginId;
            ServerName = serverName;
            ServerIp = serverIp;
        }
    }
}
