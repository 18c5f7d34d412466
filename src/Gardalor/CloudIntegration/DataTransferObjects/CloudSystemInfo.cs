using System;

namespace Gardalor.CloudIntegration.DataTransferObjects
{
    /// <summary>
    /// One system of the signed-in cloud user, with the url its server is reached at.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class CloudSystemInfo
    {
        public string ServerUrl { get; set; }
    }
}
