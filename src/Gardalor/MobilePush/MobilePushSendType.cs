/*
 * Which servers a push is sent for: the current one, the others, or both.
 */
namespace Gardalor.MobilePush
{
    public enum MobilePushSendType
    {
        CurrentServer = 0,
        OtherServers = 1,
        CurrentAndOther = 2
    }
}
