using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// The state of one of a channel's streams in its ChannelState; every stream starts Stopped.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public enum StreamState
    {
        Stopped = 0
    }
}
