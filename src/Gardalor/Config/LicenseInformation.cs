using System;

namespace Gardalor.Config
{
    /// <summary>
    /// What a server reports about its licence: the licence's id (ServerInfo, telemetry). Data only; the licence
    /// itself is checked elsewhere.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class LicenseInformation
    {
        private readonly string _licenseId;

        public LicenseInformation(string licenseId)
        {
            _licenseId = licenseId;
        }

        /// <summary>
        /// No licence id known; a new instance on each read.
        /// </summary>
        public static LicenseInformation Empty
        {
            get { return new LicenseInformation(null); }
        }

        public string LicenseId
        {
            get { return _licenseId; }
        }
    }
}
