using Gardalor;
using Gardalor.Archiving;
using Gardalor.Archiving.InteractiveSearch;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using System;
using System.Collections.Generic;
using System.Net;
using BotResult = BotResponseBase;

public interface IIdentifiable
{
    void SetIdentifier(string identifier);
    
}
