/*
 * A server-side scenario action that first raises a DisableRecordEvent and then executes a
 * DisableRecordingCommand carrying the stored initiator. With the parameterless constructor, the
 * initiator keeps the enum's default value until the property is set.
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
    [Guid("66625FBC-D884-4653-8C36-D92EB75678EB")]
    [ActionGUILocalizedName("Common.Action.DisableRecAction")]
    [ActionTargetHost(ActionTarget.Server)]
    public class DisableRecAction : InternalAction
    {
        private RecordInitiatorTypes initiator;

        public RecordInitiatorTypes Initiator
        {
            get { return initiator; }
            set { initiator = value; }
        }

        public DisableRecAction()
        {
        }

        public DisableRecAction(RecordInitiatorTypes initiator)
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
            get { return ""; }
        }

        public override void Run(CoreEvent chEvent)
        {
            // The event is raised before the command, so anything listening sees the disable
            // notice before the command is executed.
            RaiseGenerateEvent(new DisableRecordEvent(), false);
            // The command's first argument is Guid.Empty rather than chEvent.ChannelId.
            ExecuteCommand(new DisableRecordingCommand(Guid.Empty, initiator));
        }
    }
}
