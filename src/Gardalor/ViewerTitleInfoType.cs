/*
 * What a viewer title shows: channel name, statistics, debug info, combinations of these, or
 * nothing.
 */
namespace Gardalor {
    public enum ViewerTitleInfoType {
        None,
        OnlyChannelName,
        ChannelNameWithStatistic,
        OnlyStatistic,
        ChannelNameWithDebugInfo,
        OnlyDebugInfo,
    }
}
