using System;

namespace Gardalor.CloudIntegration.DataTransferObjects
{
    /// <summary>
    /// How a peer-to-peer connection is encrypted, as its two ends exchange it.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class EncryptionInfo
    {
    }
}
