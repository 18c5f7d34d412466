using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// A user accepted the server's SSL certificate.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [Guid("A28E20DC-45F1-41FF-861E-66EE4839EF04")]
    public class AcceptedSslCertificateEvent : RawEvent
    {
    }
}
