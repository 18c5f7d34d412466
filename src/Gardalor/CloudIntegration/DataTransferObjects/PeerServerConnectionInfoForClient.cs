using System;

namespace Gardalor.CloudIntegration.DataTransferObjects
{
    /// <summary>
    /// A server's connection data, as the signal server passes it to a peer client.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class PeerServerConnectionInfoForClient
    {
    }
}
