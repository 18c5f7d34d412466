/*
 * Contract exposing allowed and blocked channel lists as integer arrays.
 */
namespace Gardalor
{
    public interface IChannelFilter
    {
        int[] AllowedChannels { get; }
        int[] BlockedChannels { get; }
    }
}
