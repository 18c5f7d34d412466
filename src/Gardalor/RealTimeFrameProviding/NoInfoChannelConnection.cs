/*
 * Local-only serializable raw event with no payload, identified only by its type.
 */
using System;

namespace Gardalor.RealTimeFrameProviding
{
    [Serializable]
    [GardalorSerializable]
    [EventLocalOnly]
    public class NoInfoChannelConnection : RawEvent
    {
        public NoInfoChannelConnection()
        { 
        }
    }
}
