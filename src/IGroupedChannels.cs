using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.ClientServer.Videowall;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

public interface IGroupedChannels
{
    string Label { get; }

    /// <summary>
    /// Maps each group id to the ids of its member channels.
    /// </summary>
    Dictionary<Guid, List<Guid>> GroupMembers { get; }
}
