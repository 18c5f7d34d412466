using System;

namespace Gardalor.CloudIntegration.DataTransferObjects
{
    /// <summary>
    /// How long a peer-to-peer connection attempt to a server is to wait, as the negotiation hands it on.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ServerConnectionDelayInfo
    {
    }
}
