using System;
using System.Runtime.InteropServices;
using Gardalor.Config;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// The PTZ priority level a camera is held at now, with the token of its holder.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [EventNotUseInScenarios]
    [Guid("080B98B2-8DA9-4CCA-B50F-0F64E2BFD101")]
    public class PtzPriorityLevelStateEvent : RawEvent
    {
        public PtzPriorityLevelStateEvent(PtzPriorityLevel level, Guid token)
        {
            Level = level;
            Token = token;
        }

        public PtzPriorityLevel Level { get; private set; }

        public Guid Token { get; private set; }
    }
}
