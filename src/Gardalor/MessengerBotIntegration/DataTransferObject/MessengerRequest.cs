/*
 * A messenger request made up of a type string, channel and frame-time parameters, and a request
 * id.
 */
using System;

namespace Gardalor.MessengerBotIntegration.DataTransferObject
{
    [Serializable]
    [GardalorSerializable]
    public class MessengerRequest
    {
        public string Type { get; set; }

        public MessengerRequestParameters Parameters { get; set; }

        public Guid RequestId { get; set; }
    }
}
