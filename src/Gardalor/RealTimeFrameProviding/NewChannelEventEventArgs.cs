using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// A channel event as an event receiver fires it, with the id of whatever generated it
    /// (Guid.Empty when nothing in particular did).
    /// </summary>
    public class NewChannelEventEventArgs : EventArgs
    {
        public NewChannelEventEventArgs(CoreEvent chEvent, Guid generatorId)
        {
            ChEvent = chEvent;
            GeneratorId = generatorId;
        }

        public CoreEvent ChEvent { get; private set; }

        public Guid GeneratorId { get; private set; }
    }
}
