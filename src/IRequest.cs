using Gardalor;
using Gardalor.Archiving;
using Gardalor.Archiving.InteractiveSearch;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using System;
using System.Collections.Generic;
using System.Net;
using BotResult = BotResponseBase;

public interface IRequest
{
    System.Guid Id { get; }
    string ServerUrl { get; }
    System.Guid ChannelId { get; }
    bool IsSecure { get; }
    System.Guid ClientId { get; }
    System.Guid OwnerId { get; }
    Gardalor.AuthInfo Authorization { get; }
    
}
