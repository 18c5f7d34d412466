using System;

namespace Gardalor.CloudIntegration.DataTransferObjects
{
    /// <summary>
    /// The signal server that the cloud service names for peer-to-peer connections to a server.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class SignalServerInformation
    {
    }
}
