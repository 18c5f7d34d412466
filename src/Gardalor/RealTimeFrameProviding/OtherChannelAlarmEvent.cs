using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// An alarm that a scenario raises on a channel for an event of another one (GenerateAlarmAction):
    /// the event that caused it, whether the viewers are to show the channel, and how many seconds
    /// back the alarm monitor's archive cell starts.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [EventNotUseInScenarios]
    [Guid("D271734F-BC39-49CB-9AEF-EBB43E5C8756")]
    public class OtherChannelAlarmEvent : RawEvent
    {
        public OtherChannelAlarmEvent(RawEvent sourceEvent, bool needActivateViewer, int archiveCellLagOnAlarmMonitorSec)
        {
            SourceEvent = sourceEvent;
            NeedActivateViewer = needActivateViewer;
            ArchiveCellLagOnAlarmMonitorSec = archiveCellLagOnAlarmMonitorSec;
        }

        public RawEvent SourceEvent { get; private set; }

        public bool NeedActivateViewer { get; private set; }

        public int ArchiveCellLagOnAlarmMonitorSec { get; private set; }
    }
}
