using System.Collections.Generic;

namespace Gardalor.Analysis.VideoAnalysts
{
    /// <summary>
    /// A video analyst plugin whose zones are set in the config-wide plugin settings rather than per channel.
    /// </summary>
    public interface IGeneralZonesAnalyst
    {
        List<VideoAnalystZone> GetGeneralZones(object settings);
    }
}
