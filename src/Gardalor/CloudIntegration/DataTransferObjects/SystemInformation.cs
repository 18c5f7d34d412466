using System;

namespace Gardalor.CloudIntegration.DataTransferObjects
{
    /// <summary>
    /// A system (server) as the cloud service describes it; the cloud client reads and updates it.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class SystemInformation
    {
    }
}
