using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// A panoramic (fish-eye) view mode that a device plugin registers for its device type; each
    /// mode class must be [Serializable] (PluginHost checks it).
    /// </summary>
    [Serializable]
    public class PanoramicMode
    {
    }
}
