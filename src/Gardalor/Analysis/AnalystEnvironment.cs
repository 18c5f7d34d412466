using System.Collections.Generic;

namespace Gardalor.Analysis
{
    /// <summary>
    /// A channel's analysis settings as an analyst sees them: the motion zones, the perspective,
    /// the server's role and data of the channel's own detector (AnalystMiscData).
    /// </summary>
    public class AnalystEnvironment
    {
        public List<MDZone> mdZones;

        public PerspectiveInitialiseSettings perspectiveSettings;

        public ServerRole ServerRole { get; set; }

        public object AnalystMiscData { get; set; }
    }
}
