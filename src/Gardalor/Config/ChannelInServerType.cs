/*
 * Role of a channel on a server; Default, at 0, is also the type's default.
 */
using System.Diagnostics.CodeAnalysis;

namespace Gardalor.Config
{
    public enum ChannelInServerType
    {
        Default       = 0,
        Reserved      = 1,
        Replication   = 2,
        VideoAnalyst  = 3
    }
}
