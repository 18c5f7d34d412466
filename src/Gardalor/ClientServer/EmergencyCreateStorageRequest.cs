/*
 * Command request carrying a new storage identifier and new server URLs; the base receives the
 * target URLs, Guid.Empty and the request auth info.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor.ClientServer
{
    [Serializable]
    [GardalorSerializable]
	public class EmergencyCreateStorageRequest : CommandRequest
	{
        [OptionalField]
        public string NewServerUrl;

        [OptionalField]
	    public Guid NewStorageId;

        [OptionalField]
        public ServerUrls NewServerUrls;
        
        public EmergencyCreateStorageRequest(ServerUrls serverUrls, AuthInfo requestAuthInfo,
            ServerUrls newServerUrls, Guid newStorageId)
            : base(serverUrls, Guid.Empty, requestAuthInfo)
        {
            NewServerUrls = newServerUrls;
            NewStorageId = newStorageId;
            // The local URL is also kept alone as a string, so a null newServerUrls throws here.
            NewServerUrl = newServerUrls.LocalUrl;
        }
	}
}
