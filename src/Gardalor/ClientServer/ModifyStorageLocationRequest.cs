/*
 * Command request describing a storage's new location, its identifier, an initiator name and a
 * second set of credentials. requestAuthInfo goes to the base with Guid.Empty, while
 * storageSuperAuthInfo travels as a separate field; every field is optional for deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor.ClientServer
{
	[Serializable]
    [GardalorSerializable]
	public class ModifyStorageLocationRequest : CommandRequest
	{
        [OptionalField]
        public ServerLocation StorageLocation;

        [OptionalField]
		public string InitiatorName;

        [OptionalField]
        public Guid StorageId;

        [OptionalField]
        public AuthInfo StorageSuperAuthInfo;

        public ModifyStorageLocationRequest(ServerUrls serverUrls, AuthInfo requestAuthInfo, 
            ServerLocation storageLocation, Guid storageId, AuthInfo storageSuperAuthInfo,
            string initiatorName)
			: base(serverUrls, Guid.Empty, requestAuthInfo)
		{
			StorageLocation = storageLocation;
			StorageId = storageId;
            StorageSuperAuthInfo = storageSuperAuthInfo;
            InitiatorName = initiatorName;
		}
	}
}
