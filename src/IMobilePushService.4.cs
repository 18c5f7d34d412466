/*
 * Service contract that sends push messages singly or in batches, manages device subscriptions
 * with boolean results, and can stop sending notifications.
 */
using System.Collections.Generic;
using Gardalor;
using Gardalor.MobilePush;

public interface IMobilePushService : IService
{
    void SendMessage(MobilePushRunnableMessage message);
    void SendMessage(List<MobilePushRunnableMessage> messages);
    bool SubscribeDevice(MobilePushDeviceInfo device);
    bool UnsubscribeDevice(MobilePushDeviceInfo device);
    bool IsDeviceSubscribed(MobilePushDeviceInfo device);
    void StopSendingNotifications();
}
