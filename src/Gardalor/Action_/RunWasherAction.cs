/*
 * Action that, when run, raises a RunWasherEvent and then sends a RunWasherPtzCommand through
 * ExecuteCommand, without reading the event it is given.
 */
using System;
using System.Runtime.InteropServices;
using Gardalor.Archiving;
using Gardalor.IpDevices.Commands;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Action_
{
    [Serializable]
    [Guid("DC83C506-E245-4E31-A4A7-C5D1AED89E28")]
    [ActionGUILocalizedName("Common.Action.RunWasherAction")]
    [ActionTargetHost(ActionTarget.Active)]
    [GardalorSerializable]
    public class RunWasherAction : InternalAction
    {
        public override bool IsConfigurated => true;
        public override bool IsChannelIndependent => false;
        public override string Description => string.Empty;

        public override void Run(CoreEvent chEvent)
        {
            // The event is raised first, so it is produced even if sending the command throws.
            RaiseGenerateEvent(new RunWasherEvent(), false);
            ExecuteCommand.Invoke(new RunWasherPtzCommand());
        }
    }
}
