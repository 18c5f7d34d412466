using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.ClientServer.Videowall;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

public interface IServerIdNotifier
{
    event Action<Guid> ServerIdChanged;
}
