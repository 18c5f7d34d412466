using Gardalor;
using Gardalor.Archiving;
using Gardalor.Archiving.InteractiveSearch;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using System;
using System.Collections.Generic;
using System.Net;
using BotResult = BotResponseBase;

public interface ISignatureProvider : Gardalor.IService
{
    string ComputeSignature(string camera_name, string ipaddr, System.DateTime timeOfMessage, string message);
    
}
