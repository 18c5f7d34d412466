/*
 * Command request telling which server changes ports: ChangedServerId with its new plain and SSL
 * port numbers, while the request's own target URLs and auth info go to the base with Guid.Empty.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor.ClientServer
{
    [Serializable]
    [GardalorSerializable]
	public class SaveServerPortRequest : CommandRequest
	{
        [OptionalField]
		public Guid ChangedServerId;

        [OptionalField]
		public int ChangedServerPort;

        [OptionalField]
        public int ChangedSslServerPort;

        public SaveServerPortRequest(ServerUrls serverUrls,
            Guid changedServerId, int changedServerPort, int changedSslServerPort, AuthInfo authInfo)
			: base(serverUrls, Guid.Empty, authInfo)
		{
			ChangedServerPort = changedServerPort;
            ChangedSslServerPort = changedSslServerPort;
			ChangedServerId = changedServerId;
		}
	}
}
