using System;

namespace Gardalor.CloudIntegration.DataTransferObjects
{
    /// <summary>
    /// A peer client's connection data, as the signal server passes it to the server.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class PeerClientConnectionInfo
    {
    }
}
