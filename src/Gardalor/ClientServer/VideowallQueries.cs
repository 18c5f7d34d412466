/*
 * Declares the two videowall configuration requests: one carries a new configuration to save, and
 * the other asks for the current one.
 */
using System;
using Gardalor.ClientServer.Videowall;
using System.Runtime.Serialization;

namespace Gardalor.ClientServer
{
    [Serializable]
    [GardalorSerializable]
    public class SaveVideowallConfigRequest : CommandRequest
    {
        /// <summary>
        /// Set only by the constructor; OptionalField lets serialized data lacking it still
        /// deserialize.
        /// </summary>
        [OptionalField] private readonly VideowallConfig _newVideowallConfig;

        public VideowallConfig NewVideowallConfig
        {
            get { return _newVideowallConfig; }
        }

        /// <summary>
        /// Passes Guid.Empty as the base's Guid argument.
        /// </summary>
        public SaveVideowallConfigRequest(ServerUrls serverUrls, AuthInfo authInfo, VideowallConfig newVideowallConfig)
            : base(serverUrls, Guid.Empty, authInfo)
        {
            _newVideowallConfig = newVideowallConfig;
        }
    }

    [Serializable]
    [GardalorSerializable]
    public class GetVideowallConfigRequest : SingleObjectRequest
    {
        /// <summary>
        /// Also passes Guid.Empty as the base's Guid argument.
        /// </summary>
        public GetVideowallConfigRequest(ServerUrls serverUrls, AuthInfo authInfo)
            : base(serverUrls, Guid.Empty, authInfo)
        {
        }
    }
}
