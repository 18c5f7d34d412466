/*
 * Serializable monitoring events: a channel or a server lost its connection, numbered 0 and 1.
 */
using System;

namespace Gardalor.MessengerBotIntegration.DataTransferObject
{
    [Serializable]
    [GardalorSerializable]
    public enum SystemMonitoringEventTypes
    {
        ChannelLostConnection,
        ServerLostConnection,
    }
}
