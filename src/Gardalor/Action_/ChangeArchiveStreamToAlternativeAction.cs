/*
 * Action that, for the channel of the triggering event, executes a command switching archive
 * recording to the alternative stream. It takes no settings.
 */
using System;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Action_
{
    [Serializable]
    [GardalorSerializable]
    public class ChangeArchiveStreamToAlternativeAction : InternalAction
    {
        public override bool IsConfigurated => true;

        public override bool IsChannelIndependent => false;

        public override string Description => "";

        public override void Run(CoreEvent chEvent)
        {
            var command = new ChangeArchiveStreamToAlternativeCommand(chEvent.ChannelId);
            ExecuteCommand(command);
        }
    }
}
