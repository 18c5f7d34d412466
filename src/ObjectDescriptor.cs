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
/// This is a value type, so a copy read from a list or dictionary is independent. Changing its
/// fields does not update the stored entry unless the copy is written back.
/// </summary>
public struct ObjectDescriptor
{
    public Type ObjectType;
    public string Name;
    public bool IsEnabled;
    public bool IsReadOnly;
    
}
