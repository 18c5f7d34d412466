using Gardalor;
using Gardalor.Archiving;
using Gardalor.Archiving.InteractiveSearch;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using System;
using System.Collections.Generic;
using System.Net;
using BotResult = BotResponseBase;

/// <summary>
/// This is a value type, so each assignment copies both flags. Setting a flag on a copy leaves the
/// original unchanged.
/// </summary>
internal struct ToggleState
{
    public bool IsChanged;
    public bool IsLocked;
    
}
