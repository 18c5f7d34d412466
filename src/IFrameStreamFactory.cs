using Gardalor;
using Gardalor.Archiving;
using Gardalor.Archiving.InteractiveSearch;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using System;
using System.Collections.Generic;
using System.Net;
using BotResult = BotResponseBase;

public interface IFrameStreamFactory
{
    /// <summary>
    /// Callers bake the optional values 5 and 0 into their own code when they compile. Changing
    /// these defaults does not affect callers that are not rebuilt.
    /// </summary>
    IPayloadWriter
     CreateFrameWriter(System.IO.Stream stream, int p1 = 5, int p2 = 0);
    bool IsReady();
    
}
