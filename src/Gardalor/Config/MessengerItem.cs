/*
 * Serializable pairing of a messenger channel type with its state, as listed in a bot user's
 * Messengers.
 */
using System;
using Gardalor.MessengerBotIntegration.DataTransferObject;

namespace Gardalor.Config
{
    [Serializable, GardalorSerializable]
    public class MessengerItem
    {
        public MessengersChannelType MessengerType { get; set; }

        public MessengerState State { get; set; }
    }
}
