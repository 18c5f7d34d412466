/*
 * Wraps a CommonConfig in a serializable raw event. The constructor sets the readonly field, and
 * nothing can reassign it afterwards.
 */
using System;
using System.Runtime.InteropServices;

using Gardalor.Config;

namespace Gardalor.RealTimeFrameProviding
{
    [Serializable]
    [Guid("BC2E493F-34F9-4AF5-AB91-2E92BDF6DBD2")]
    [GardalorSerializable]
    public class CmnConfigChangedEvent : RawEvent
    {
        public readonly CommonConfig CmnConf;

        public CmnConfigChangedEvent(CommonConfig cmnConf)
        {
            this.CmnConf = cmnConf;
        }
    }
}
