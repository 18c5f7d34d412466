/*
 * Serializable raw event holding one integer limit, copied as is from the constructor argument.
 */
using System;

namespace Gardalor.RealTimeFrameProviding
{
    [Serializable]
    [GardalorSerializable]
    public class ClientLimitExceededEvent : RawEvent
    {
        public int Limit;

        public ClientLimitExceededEvent(int limit)
        {
            this.Limit = limit;
        }
    }
}
