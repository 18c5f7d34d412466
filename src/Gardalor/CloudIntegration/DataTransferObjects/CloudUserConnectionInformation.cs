using System;
using System.Collections.Generic;

namespace Gardalor.CloudIntegration.DataTransferObjects
{
    /// <summary>
    /// The signed-in cloud user's connection data: the login servers take from it, and the user's systems.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class CloudUserConnectionInformation
    {
        public string ServerLogin { get; set; }

        public List<CloudSystemInfo> SystemsInformation { get; set; } = new List<CloudSystemInfo>();
    }
}
