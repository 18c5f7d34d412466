/*
 * Extension method that marks a core event as a system event when its channel id equals
 * SystemEventId.
 */
namespace Gardalor.RealTimeFrameProviding
{
public static class CoreEventExtension
    {
        public static bool IsSystemEvent(this CoreEvent coreEvent)
        {
            return coreEvent.ChannelId == CoreEvent.SystemEventId;
        }
    }
}
