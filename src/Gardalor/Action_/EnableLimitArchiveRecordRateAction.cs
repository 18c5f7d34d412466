/*
 * A server-side scenario action that executes a LimitArchiveRecordRateCommand for the triggering
 * event's channel. It passes an interval of 0 and true, the opposite settings to
 * DisableLimitArchiveRecordRateAction.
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
    [Guid("7FD9F969-65A3-46C9-9353-8AC290D25A1D")]
    [ActionGUILocalizedName("Common.Action.EnableArchiveRecordTempAction")]
    [ActionTargetHost(ActionTarget.Server)]
    public class EnableLimitArchiveRecordRateAction : InternalAction
    {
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
            // This action has no interval to configure, so the command always receives 0 ms here.
            var command = new LimitArchiveRecordRateCommand(chEvent.ChannelId, RecordInitiatorTypes.ScenarioAction, 0, true);
            ExecuteCommand(command);
        }
    }
}
