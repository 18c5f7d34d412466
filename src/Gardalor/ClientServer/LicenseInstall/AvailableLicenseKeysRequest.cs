/*
 * Carries a request for the available license keys, with a flag that limits the search to local
 * keys; the constructor passes Guid.Empty as the base object id.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor.ClientServer.LicenseInstall
{
	[Serializable]
	[GardalorSerializable]
	public class AvailableLicenseKeysRequest : SingleObjectRequest
	{
		[OptionalField]
		private bool _findOnlyLocalKeys;

		public AvailableLicenseKeysRequest(ServerUrls serverUrls, AuthInfo authInfo)
			: base(serverUrls, Guid.Empty, authInfo)
		{
		}

		public bool FindOnlyLocalKeys
		{
			get
			{
				return _findOnlyLocalKeys;
			}
			set
			{
				_findOnlyLocalKeys = value;
			}
		}
	}
}
