using Gardalor;
using Gardalor.Archiving;
using Gardalor.Archiving.InteractiveSearch;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using System;
using System.Collections.Generic;
using System.Net;
using BotResult = BotResponseBase;

public interface IFragmentArchive
{
    System.Collections.Generic.List<Gardalor.Archiving.VideoFragment> GetOriginalFragments
     (System.Guid srcId, System.DateTime fromTime, System.DateTime toTime, int maxObjectsNum, Gardalor.AuthInfo authInfo);
    
}
