using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Base of the commands that a plugin's action hands to a channel; ChannelCommandConstructor
    /// turns each kind into the server's ChannelCommand.
    /// </summary>
    [Serializable]
    public abstract class RawChannelCommand
    {
    }
}
