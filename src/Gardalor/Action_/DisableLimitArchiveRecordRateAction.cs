/*
 * A server-side scenario action that, when run, sends a LimitArchiveRecordRateCommand for the
 * triggering event's channel. It passes the scenario-action initiator, the configured interval
 * converted to milliseconds, and false. EnableLimitArchiveRecordRateAction sends the same command
 * with 0 and true.
 */
using System;
using System.Runtime.InteropServices;
using Gardalor.RealTimeFrameProviding;
using Localization;
using RecordInitiatorTypes = Gardalor.RecordInitiatorTypes;

namespace Gardalor.Action_
{
    [Serializable]
    [GardalorSerializable]
    [Guid("6755E265-88D9-41B5-A14C-5DC3DAC11737")]
    [ActionGUILocalizedName("Common.Action.DisableArchiveRecordTempAction")]
    [ActionTargetHost(ActionTarget.Server)]
    public class DisableLimitArchiveRecordRateAction : InternalAction, IActionWithInterval
    {
        /// <summary>
        /// Interval in seconds, 30 by default. Run multiplies it by 1000, so 30 becomes 30000 ms in
        /// the command.
        /// </summary>
        private int _timeIntervalSec = 30;

        public int TimeIntervalSec
        {
            get { return _timeIntervalSec; }
            set { _timeIntervalSec = value; }
        }

        public string IntervalText
        {
            get { return Strings.Common.Action.DisableArchiveRecordTempParameterLabel; }
        }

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

        public override void Run(CoreEvent chEvent)
        {
            // The channel comes from the triggering event, not from a stored setting, which is why
            // IsChannelIndependent returns false.
            var command = new LimitArchiveRecordRateCommand(chEvent.ChannelId, RecordInitiatorTypes.ScenarioAction, TimeIntervalSec*1000, false);
            ExecuteCommand(command);
        }
    }
}
