/*
 * Serializable holder that pairs raw certificate bytes with the password needed to open them. Both
 * are stored as given, with no checks, and exposed read-only.
 */
using System;

namespace Gardalor.Security
{
    [Serializable]
    [GardalorSerializable]
    public class CertificateData
    {
        private readonly byte[] _certificateBytes;
        private readonly string _certificatePassword;

        public CertificateData(byte[] certificateBytes, string certificatePassword)
        {
            _certificateBytes = certificateBytes;
            _certificatePassword = certificatePassword;
        }

        public byte[] CertificateBytes => _certificateBytes;

        public string CertificatePassword => _certificatePassword;
    }
}
