using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Settings of a camera's lens washer, handed to the device with the connection parameters.
    /// </summary>
    [Serializable]
    public class WasherParameters
    {
    }
}
