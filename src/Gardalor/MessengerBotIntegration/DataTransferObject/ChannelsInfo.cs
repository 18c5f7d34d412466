/*
 * Counts of all channels and broken channels plus the broken channels' names; the count and the
 * list are set separately.
 */
using System;
using System.Collections.Generic;

namespace Gardalor.MessengerBotIntegration.DataTransferObject
{
    [Serializable]
    [GardalorSerializable]
    public class ChannelsInfo
    {
        public int TotalChannelsCount { get; set; }

        public int BrokenChannelsCount { get; set; }

        public List<string> BrokenChannelsName { get; set; }
    }
}
