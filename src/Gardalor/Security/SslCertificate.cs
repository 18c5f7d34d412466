/*
 * Serializable bundle describing a server certificate: its kind, a default and a current
 * CertificateInfo, and optional raw bytes with their password.
 */
using System;

namespace Gardalor.Security
{
    [Serializable]
    [GardalorSerializable]
    public class SslCertificate
    {
        private readonly CertificateType _type;
        private readonly CertificateInfo _defaultInfo;
        private readonly CertificateInfo _info;
        private readonly CertificateData _data;

        public SslCertificate(CertificateType type, CertificateInfo defaultInfo, CertificateInfo info, CertificateData data)
        {
            _type = type;
            _defaultInfo = defaultInfo;
            _info = info;
            _data = data;
        }

        public CertificateType Type => _type;

        public CertificateInfo DefaultInfo => _defaultInfo;

        public CertificateInfo Info => _info;

        public CertificateData Data => _data;
        /// <summary>
        /// Subject name searched for when no configured certificate is found. It is built once per
        /// process from the machine name and the executable name.
        /// </summary>
        public static readonly string DefaultCertName = $"Macroscop_{Environment.MachineName}_{AppEnvironment.ExecutableName}";
        /// <summary>
        /// Null Data means no raw bytes travel with this value. ApplyCertificate dereferences Data,
        /// so it needs a non-null one.
        /// </summary>
        public static readonly SslCertificate EmptySslCertificate = new SslCertificate(CertificateType.Empty, CertificateInfo.EmptyCertificateInfo, CertificateInfo.EmptyCertificateInfo, null);
    }
}
