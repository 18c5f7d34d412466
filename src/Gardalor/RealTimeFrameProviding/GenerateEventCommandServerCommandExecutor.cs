/*
 * Runs a generate-event command by wrapping its raw event in a core event for this channel. The
 * core event gets an empty system initiator and the system service category.
 */
using Gardalor.ClientServer.Interfaces;

namespace Gardalor.RealTimeFrameProviding
{
    class GenerateEventCommandServerCommandExecutor : ServerCommandExecutor<GenerateEventCommand>
    {
        internal GenerateEventCommandServerCommandExecutor(IServerCommandExecutor nextExecutor, RealTimeCameraChannel rtChannel)
            : base(nextExecutor, rtChannel)
        { }

        protected override void ExecuteInternal(GenerateEventCommand generateEventCmd)
        {
            var serverEventReceiver = RtChannel.EventReceiver as ServerEventReceiver;
            // Only a ServerEventReceiver can generate the event; with any other receiver, or null,
            // the command has no effect.
            if (serverEventReceiver != null)
                serverEventReceiver.GenerateEvent(CoreEvent.CreateChannelEvent(RtChannel.ChannelId, generateEventCmd.RawEvent,
                    SystemInitiatorFactory.GetInitiator(SystemInitiatorTypes.Empty), EventCategories.SystemService));
        }
    }
}
