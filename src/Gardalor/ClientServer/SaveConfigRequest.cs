/*
 * Command request carrying a whole CommonConfig to save; the base gets the server URLs, Guid.Empty
 * and the auth info.
 */
using System;
using System.Runtime.Serialization;
using Gardalor.Config;

namespace Gardalor.ClientServer
{
    [Serializable]
    [GardalorSerializable]
	public class SaveConfigRequest : CommandRequest
	{
	    [OptionalField]
        public CommonConfig CommonConfig;

        public SaveConfigRequest(ServerUrls serverUrls, CommonConfig commonConfig, AuthInfo authInfo)
            : base(serverUrls, Guid.Empty, authInfo)
        {
            CommonConfig = commonConfig;
        }
	}
}
