/*
 * Serializable kinds of certificate: empty, self-generated, or uploaded by the user.
 */
using System;

namespace Gardalor.Security
{
    [Serializable, GardalorSerializable]
    public enum CertificateType
    {
        Empty,
        SelfGenerated,
        UploadedByUser
    }
}
