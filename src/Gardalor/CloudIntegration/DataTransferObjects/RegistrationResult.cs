using System;

namespace Gardalor.CloudIntegration.DataTransferObjects
{
    /// <summary>
    /// The outcome of registering a system with the cloud service.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class RegistrationResult
    {
    }
}
