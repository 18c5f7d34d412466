/*
 * A server-side action that turns the triggering event into an alarm. It marks the incoming
 * event's category as Alarm, then generates an OtherChannelAlarmEvent built from the raw event.
 * The new event carries the viewer-activation flag and an optional archive lag in seconds.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Gardalor.RealTimeFrameProviding;
using Localization;
using Gardalor;

namespace Gardalor.Action_
{
    [Serializable]
    [GardalorSerializable]
    [Guid("CC252545-EDCC-4C28-9E0B-AB9080FFD5CA")]
    [ActionGUILocalizedName("Common.Action.GenerateAlarm")]
    [ActionTargetHost(ActionTarget.Server)]
    [ActionNeedsEventArgument]
    public class GenerateAlarmAction : InternalAction
    {
        /// <summary>
        /// OptionalField lets serialized data that lacks these three fields still deserialize;
        /// missing fields keep their defaults of false and 0.
        /// </summary>
        [OptionalField]
        private bool _needActivateViewer;
        [OptionalField]
        private int _archiveCellLagOnAlarmMonitorSec;
        [OptionalField]
        private bool _needUseVideoLagOnAlarmMonitor;

        public bool NeedActivateViewer
        {
            get { return _needActivateViewer; }
            set { _needActivateViewer = value; }
        }

        //Параметры действия
        public override bool IsConfigurated
        {
            get { return true; }
        }

        public override bool IsChannelIndependent
        {
            get { return false; }
        }

        public override string Description
        {
            get { return ""; }
        }

        public int ArchiveCellLagOnAlarmMonitorSec
        {
            get { return _archiveCellLagOnAlarmMonitorSec; }
            set { _archiveCellLagOnAlarmMonitorSec = value; }
        }

        public bool NeedUseVideoLagOnAlarmMonitor
        {
            get { return _needUseVideoLagOnAlarmMonitor; }
            set { _needUseVideoLagOnAlarmMonitor = value; }
        }

        //Действие
        public override void Run(CoreEvent chEvent)
        {
            // This changes the caller's event object in place, before the new event is generated.
            chEvent.EventCategory = EventCategories.Alarm;
            // The lag is forwarded only when the flag is on. For example, a lag of 10 with the
            // flag off sends 0, and with the flag on it sends 10.
            var archiveCellLagOnAlarmMonitorSecForMsg = NeedUseVideoLagOnAlarmMonitor
                ? ArchiveCellLagOnAlarmMonitorSec
                : 0;
            var newEvent = new OtherChannelAlarmEvent(chEvent.RawEvent, NeedActivateViewer, archiveCellLagOnAlarmMonitorSecForMsg);
            GenerateEvent(newEvent, true);
        }
    }
}
