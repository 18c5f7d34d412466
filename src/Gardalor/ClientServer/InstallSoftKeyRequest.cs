/*
 * Command request that carries a soft key's raw bytes together with its key id and vendor, sent
 * with an empty object id.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor.ClientServer
{
    [Serializable]
    [GardalorSerializable]
    public class InstallSoftKeyRequest : CommandRequest
    {
        /// <summary>
        /// The array is stored as a reference, not copied, so later changes to the caller's array
        /// show through Bytes.
        /// </summary>
        [OptionalField]
        private byte[] bytes;
        [OptionalField]
        private ulong _keyId;
        [OptionalField]
        private LicenseInstall.LicenseKeyVendor? _keyVendor;

        public InstallSoftKeyRequest(ServerUrls serverUrls, AuthInfo authInfo, byte[] bytes, ulong keyId, LicenseInstall.LicenseKeyVendor? keyVendor)
            : base(serverUrls, Guid.Empty, authInfo)
        {
            this.bytes = bytes;
            _keyId = keyId;
            _keyVendor = keyVendor;
        }

        public byte[] Bytes
        {
            get { return bytes; }
            set { bytes = value; }
        }

        public ulong KeyId
        {
            get { return _keyId; }
            set { _keyId = value; }
        }

        public LicenseInstall.LicenseKeyVendor KeyVendor
        {
            // A null vendor reads as Vendor2, whether it was passed to the constructor or left
            // unset by data serialized without this optional field.
            get { return _keyVendor ?? LicenseInstall.LicenseKeyVendor.Vendor2; }
            set { _keyVendor = value; }
        }
    }
}
