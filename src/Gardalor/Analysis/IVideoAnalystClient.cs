using System.Collections.Generic;

namespace Gardalor.Analysis
{
    /// <summary>
    /// The client side of a video analyst plugin: it reads the analysis zones from the analyst's settings.
    /// </summary>
    public interface IVideoAnalystClient
    {
        List<VideoAnalystZone> GetZones(object settings);
    }
}
