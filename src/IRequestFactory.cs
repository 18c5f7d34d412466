using Gardalor;
using Gardalor.Archiving;
using Gardalor.Archiving.InteractiveSearch;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using System;
using System.Collections.Generic;
using System.Net;
using BotResult = BotResponseBase;

public interface IRequestFactory : Gardalor.IService
{
    WarningState
     CreateRequest(ArchiveRequestSource p0, string p1, string p2, string p3, string p4);
    
}
