/*
 * Command request naming one server by ServerId; the base gets the target URLs, Guid.Empty and the
 * auth info.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor.ClientServer
{
    [Serializable]
    [GardalorSerializable]
	public class DetachServerRequest : CommandRequest
	{
        [OptionalField]
	    public Guid ServerId;

        public DetachServerRequest(ServerUrls serverUrls, Guid serverId, AuthInfo authInfo)
            : base(serverUrls, Guid.Empty, authInfo)
        {
            ServerId = serverId;
        }
	}
}
