/*
 * A server-side scenario action that raises an EnableRecordEvent and then executes an
 * EnableRecordingCommand. Both receive the same recording time in milliseconds, together with the
 * stored initiator. The Description property shows that time in seconds next to a localized label.
 */
using System;
using System.Runtime.InteropServices;
using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;
using Localization;
using RecordInitiatorTypes = Gardalor.RecordInitiatorTypes;

namespace Gardalor.Action_
{
    [Serializable]
    [GardalorSerializable]
    [Guid("031ACF77-107A-47FF-BA7C-9906CA0CAA6D")]
    [ActionGUILocalizedName("Common.Action.EnableRecAction")]
    [ActionTargetHost(ActionTarget.Server)]
    public class EnableRecAction : InternalAction
    {
        private RecordInitiatorTypes initiator;

        public RecordInitiatorTypes Initiator
        {
            get { return initiator; }
            set { initiator = value; }
        }

        /// <summary>
        /// Recording time in milliseconds: 5*1000*60 = 300000, that is five minutes.
        /// </summary>
        private int timeInterval = 5*1000*60;

        public int TimeInterval
        {
            get { return timeInterval; }
            set { timeInterval = value; }
        }


        public EnableRecAction()
        {

        }

        public EnableRecAction(RecordInitiatorTypes initiator)
        {
            this.initiator = initiator;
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
            // The label is lower-cased and the milliseconds are divided by 1000, so the default
            // 300000 is shown as 300.
            get { return string.Format("{0} {1}", Strings.Common.Action.RecTimeLabel.ToLower(), timeInterval/1000); }
        }

        public override void Run(CoreEvent chEvent)
        {

            // The event goes out before the command, and both carry the same timeInterval value.
            // Like DisableRecAction, the command gets Guid.Empty as its first argument.
            RaiseGenerateEvent(new EnableRecordEvent(timeInterval), false);
            ExecuteCommand(new EnableRecordingCommand(Guid.Empty, initiator, timeInterval));
        }
    }
}
