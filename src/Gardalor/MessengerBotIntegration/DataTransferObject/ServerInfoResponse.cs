/*
 * Response to a server information request, carrying channel totals, server details, the server id
 * and the request id.
 */
using System;
using Gardalor.ClientServer;

namespace Gardalor.MessengerBotIntegration.DataTransferObject
{
    [Serializable]
    [GardalorSerializable]
    public class ServerInfoResponse
    {
        public ChannelsInfo ChannelsInfo { get; set; }

        public ServerInfo ServerInfo { get; set; }
        public Guid ServerId { get; set; }
        public Guid RequestId { get; set; }
    }
}
