using System;

namespace Gardalor.Analysis
{
    /// <summary>
    /// A zone a video analyst works in, by id and the name shown for it.
    /// </summary>
    public class VideoAnalystZone
    {
        public Guid Id { get; private set; }

        public string Name { get; private set; }

        public VideoAnalystZone(Guid id, string name)
        {
            Id = id;
            Name = name;
        }
    }
}
