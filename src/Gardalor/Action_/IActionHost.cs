using System;
using System.Collections.Generic;

namespace Gardalor.Action_
{
    /// <summary>
    /// What the server offers an action while it runs for a channel.
    /// </summary>
    public interface IActionHost
    {
        /// <summary>
        /// Hands command to a plugin for the channels given; the answers come keyed by channel.
        /// </summary>
        Dictionary<Guid, object> SendCommandToPlugin(Guid pluginId, List<Guid> channelIds, object command);
    }
}
