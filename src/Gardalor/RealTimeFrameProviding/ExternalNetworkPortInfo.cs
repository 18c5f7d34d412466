using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// A device port as seen from outside a NAT, keyed by the device's own port number in the
    /// connection parameters.
    /// </summary>
    [Serializable]
    public class ExternalNetworkPortInfo
    {
    }
}
