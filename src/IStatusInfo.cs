using Gardalor;
using Gardalor.Archiving;
using Gardalor.Archiving.InteractiveSearch;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using System;
using System.Collections.Generic;
using System.Net;
using BotResult = BotResponseBase;

internal interface IStatusInfo
{
    string Description { get; }
    bool IsActive { get; set; }
    bool IsPending { get; }
    bool IsReady { get; }
    bool IsBusy { get; }
    bool IsFaulted { get; }
    bool IsDisabled { get; }
}
