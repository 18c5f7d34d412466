using System;

namespace Gardalor.ScheduledReports
{
    /// <summary>
    /// The channel a report generator belongs to, as the engine logs it and finds generators by it.
    /// </summary>
    public sealed class RawChannelInfo
    {
        public RawChannelInfo(Guid id, string name, string ip)
        {
            Id = id;
            Name = name;
            Ip = ip;
        }

        public Guid Id { get; }

        public string Name { get; }

        public string Ip { get; }
    }
}
