using System;

namespace Gardalor.CloudIntegration.DataTransferObjects
{
    /// <summary>
    /// The STUN server that the cloud service names for finding a peer's outside address.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class StunServerInformation
    {
    }
}
