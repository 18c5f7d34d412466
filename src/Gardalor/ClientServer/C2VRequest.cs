/*
 * Request that carries an optional key id and a license key vendor. It is sent with an empty
 * object id and with credentials built from two empty strings.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor.ClientServer
{
    [Serializable]
    [GardalorSerializable]
    public class C2VRequest : SingleObjectRequest
    {
        [OptionalField]
        private ulong? _keyId;
        [OptionalField]
        private LicenseInstall.LicenseKeyVendor? _keyVendor;

        public C2VRequest(ServerUrls serverUrls, LicenseInstall.LicenseKeyVendor keyVendor)
            : this(serverUrls, null, keyVendor)
        {
        }

        public C2VRequest(ServerUrls serverUrls, ulong? keyId, LicenseInstall.LicenseKeyVendor keyVendor)
            : base(serverUrls, Guid.Empty, AuthInfo.CreateFromStrings(string.Empty, string.Empty))
        {
            _keyId = keyId;
            _keyVendor = keyVendor;
        }

        public ulong? KeyId
        {
            get { return _keyId; }
            set { _keyId = value; }
        }

        public LicenseInstall.LicenseKeyVendor KeyVendor
        {
            // A null vendor reads as Vendor2 instead of failing.
            get { return _keyVendor ?? LicenseInstall.LicenseKeyVendor.Vendor2; }
            set { _keyVendor = value; }
        }
    }
}
