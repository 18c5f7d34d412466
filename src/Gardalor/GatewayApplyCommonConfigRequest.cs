/*
 * Carries a CommonConfig to the Gateway as a command. It is built with Guid.Empty and with auth
 * made from two empty strings, and each constructed instance gets a fresh Id.
 */
using Gardalor.ClientServer;
using System;
using System.Runtime.Serialization;

namespace Gardalor
{
	[Serializable]
	[GardalorSerializable]
	public class GatewayApplyCommonConfigRequest : CommandRequest
	{
		public readonly Guid Id = Guid.NewGuid();

		[OptionalField]
		private Config.CommonConfig commonConfig;

		public Config.CommonConfig CommonConfig
		{
			get
			{
				return commonConfig;
			}
			set
			{
				commonConfig = value;
			}
		}

		public GatewayApplyCommonConfigRequest(ServerUrls serverUrls, Config.CommonConfig commonConfig)
			: base(serverUrls, Guid.Empty, AuthInfo.CreateFromStrings(string.Empty, string.Empty))
		{
			CommonConfig = commonConfig;
		}
	}
}
