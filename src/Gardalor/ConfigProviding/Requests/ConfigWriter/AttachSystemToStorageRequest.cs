/*
 * Serializable command that carries a whole CommonConfig to the server to be attached to its
 * storage.
 */
using System;
using System.Runtime.Serialization;
using Gardalor.ClientServer;
using Gardalor.Config;

namespace Gardalor.ConfigProviding.Requests.ConfigWriter
{
    [Serializable]
    [GardalorSerializable]
    public class AttachSystemToStorageRequest : CommandRequest
    {
        /// <summary>
        /// OptionalField lets deserialization accept data that lacks this field, leaving it null.
        /// </summary>
        [OptionalField]
        public CommonConfig AttachedConfig;

        public AttachSystemToStorageRequest(ServerUrls serverUrls, CommonConfig attachedConfig, AuthInfo authInfo)
            : base(serverUrls, Guid.Empty, authInfo)
        {
            AttachedConfig = attachedConfig;
        }
    }
}
