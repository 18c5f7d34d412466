using System;
using System.Collections.Generic;

namespace Gardalor.Config
{
    /// <summary>
    /// The servers of the system and the bindings of channels to them, as the common configuration holds them.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ServersConfig
    {
        public ServersConfig(IEnumerable<SecServer> servers, Dictionary<Guid, ChannelBindings> channelBindings)
        {
            Servers = new List<SecServer>(servers ?? new SecServer[0]);
            ChannelBindings = channelBindings ?? new Dictionary<Guid, ChannelBindings>();
        }

        public List<SecServer> Servers { get; }

        public Dictionary<Guid, ChannelBindings> ChannelBindings { get; }
    }
}
