/*
 * Asks for an update download of server or client type, optionally tied to a network id. NetworkId
 * has a private setter, so only the constructors can set it.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor.ClientServer
{
	[GardalorSerializable]
	[Serializable]
	public class DownloadUpdateRequest : MultipleObjectsRequest
	{
		[OptionalField]
		private InstallUpdateRequest.UpdateType updateType;
		public InstallUpdateRequest.UpdateType UpdateType
		{
			get { return updateType; }
			set { updateType = value; }
		}

		[OptionalField]
		private int _networkId = 0;
		public int NetworkId
		{
			get { return _networkId; }
			private set { _networkId = value; }
		}

		/// <summary>
		/// Use this overload when no network id applies; NetworkId keeps its initial 0.
		/// </summary>
		public DownloadUpdateRequest(ServerUrls serverUrls, AuthInfo authInfo, InstallUpdateRequest.UpdateType updateType)
			: base(serverUrls, Guid.Empty, authInfo)
		{
			this.updateType = updateType;
		}

		public DownloadUpdateRequest(ServerUrls serverUrls, AuthInfo authInfo, InstallUpdateRequest.UpdateType updateType, int networkId)
			: base(serverUrls, Guid.Empty, authInfo)
		{
			this.updateType = updateType;
			NetworkId = networkId;
		}
	}
}
