using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// The server's SSL certificate was changed.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [Guid("395CC54C-CF1D-4CCF-9438-57617099CAFE")]
    public class SslCertificateChangedEvent : RawEvent
    {
    }
}
