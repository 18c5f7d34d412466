/*
 * Serializable request for the common configuration, built from server URLs, auth info and a
 * client config priority, with Guid.Empty as the base's second argument.
 */
using System;
using System.Runtime.Serialization;
using Gardalor.Config;

namespace Gardalor.ClientServer
{
    [Serializable]
    [GardalorSerializable]
	public class CommonConfigRequest : SingleObjectRequest
    {
        [OptionalField]
        private ClientsConfigPriority _clientsConfigPriority;

        [OptionalField]
        private int _networkId;

        [OptionalField]
        private bool _isGetConfigFromServer;        

        public ClientsConfigPriority ClientsConfigPriority
        {
            get { return _clientsConfigPriority; }
            set { _clientsConfigPriority = value; }
        }
        public int NetworkId
        {
            get { return _networkId; }
            set { _networkId = value; }
        }
        public bool IsGetConfigFromServer
        {
            get { return _isGetConfigFromServer; }
            set { _isGetConfigFromServer = value; }
        }
        /// <summary>
        /// Only the priority is set here, so NetworkId stays 0 and IsGetConfigFromServer false
        /// unless assigned; as optional fields, they also take those defaults when absent from a
        /// deserialized payload.
        /// </summary>
        public CommonConfigRequest(ServerUrls serverUrls, AuthInfo authInfo, ClientsConfigPriority priority)
            : base(serverUrls, Guid.Empty, authInfo)
        {
            this.ClientsConfigPriority = priority;
        }
    }
}
