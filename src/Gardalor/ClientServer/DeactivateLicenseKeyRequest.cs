/*
 * Asks to deactivate a license key given by a 64-bit id; the id stays writable after construction.
 */
using System;

namespace Gardalor.ClientServer
{
	[Serializable]
	[GardalorSerializable]
	public class DeactivateLicenseKeyRequest : ServerRequest
	{
		public DeactivateLicenseKeyRequest(ServerUrls serverUrls, AuthInfo authInfo, ulong keyId)
			: base(serverUrls, Guid.Empty, authInfo)
		{
			KeyId = keyId;
		}

		public ulong KeyId { get; set; }
	}
}
