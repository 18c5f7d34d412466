/*
 * Mobile push service that sends either a single MobilePushRunnableMessage or a list of them. It
 * subscribes, unsubscribes and checks devices, reporting each result as a bool, and can stop
 * sending notifications.
 */
using System.Collections.Generic;
using Gardalor;
using Gardalor.MobilePush;

public interface IMobilePushService : IService
{
    void SendMessage( MobilePushRunnableMessage message );
    void SendMessage( List<MobilePushRunnableMessage> messages );
    bool SubscribeDevice( MobilePushDeviceInfo device );
    bool UnsubscribeDevice( MobilePushDeviceInfo device );
    bool IsDeviceSubscribed( MobilePushDeviceInfo device );
    void StopSendingNotifications();
}
