/*
 * Serializable, immutable summary of a certificate's display name, expiry, subject name and
 * issuer, stored exactly as the caller passes them.
 */
using System;

namespace Gardalor.Security
{
    [Serializable]
    [GardalorSerializable]
    public class CertificateInfo
    {
        private readonly string _fullName;
        private readonly DateTime _certificateExpirationDate;
        private readonly string _name;
        private readonly string _issuer;

        public CertificateInfo(string fullName, DateTime certificateExpirationDate, string name, string issuer)
        {
            _fullName = fullName;
            _certificateExpirationDate = certificateExpirationDate;
            _name = name;
            _issuer = issuer;
        }

        public string FullName => _fullName;

        public DateTime CertificateExpirationDate => _certificateExpirationDate;

        public string Name => _name;

        public string Issuer => _issuer;

        /// <summary>
        /// Shared placeholder with empty strings and default(DateTime) as its expiry.
        /// SslCertificate.EmptySslCertificate uses it for both of its info slots.
        /// </summary>
        public static readonly CertificateInfo EmptyCertificateInfo = new CertificateInfo(string.Empty, new DateTime(), string.Empty, string.Empty);
    }
}
