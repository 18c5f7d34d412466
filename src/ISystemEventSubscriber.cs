using Gardalor;
using Gardalor.Archiving;
using Gardalor.Archiving.InteractiveSearch;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using System;
using System.Collections.Generic;
using System.Net;
using BotResult = BotResponseBase;

public interface ISystemEventSubscriber
{
    void SubscribeSystemEvent(System.Guid subscriberId, System.Type systemEventType, Gardalor.RealTimeFrameProviding.NewChannelEventEventHandler handler);
    void SubscribeSystemEvent(System.Guid subscriberId, Gardalor.RealTimeFrameProviding.NewChannelEventEventHandler handler);
    void UnsubscribeSystemEvent(System.Guid subscriberId);
    void GenerateCoreEventOnServer(Gardalor.RealTimeFrameProviding.CoreEvent coreEvent);
    
}
