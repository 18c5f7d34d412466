/*
 * Serializable command carrying new network settings for one server, identified by
 * ChangedServerId.
 */
using System;
using System.Runtime.Serialization;
using Gardalor.ClientServer;
using Gardalor.Config;

namespace Gardalor.ConfigProviding.Requests.ConfigWriter
{
    [Serializable]
    [GardalorSerializable]
    public class SaveServerNetworkInfoRequest : CommandRequest
    {
        /// <summary>
        /// ChangedServerId names the target server, while the base constructor receives Guid.Empty.
        /// With OptionalField, missing data deserializes to Guid.Empty.
        /// </summary>
        [OptionalField]
        public Guid ChangedServerId;

        [OptionalField]
        public ServerNetworkInfo ServerNetworkInfo;

        public SaveServerNetworkInfoRequest(ServerUrls serverUrls, Guid changedServerId, ServerNetworkInfo serverNetworkInfo, AuthInfo authInfo)
            : base(serverUrls, Guid.Empty, authInfo)
        {
            ChangedServerId = changedServerId;
            ServerNetworkInfo = serverNetworkInfo;
        }
    }
}
