/*
 * Mobile push service: sends one message or a list, manages device subscriptions, and can stop
 * sending notifications.
 */
using System.Collections.Generic;

public interface IMobilePushService : Gardalor.IService
{
    void SendMessage(Gardalor.MobilePush.MobilePushRunnableMessage message);
    void SendMessage(List<Gardalor.MobilePush.MobilePushRunnableMessage> messages);
    /// <summary>
    /// Subscribe, unsubscribe and the subscription check each return a bool for the given device.
    /// </summary>
    bool SubscribeDevice(Gardalor.MobilePush.MobilePushDeviceInfo device);
    bool UnsubscribeDevice(Gardalor.MobilePush.MobilePushDeviceInfo device);
    bool IsDeviceSubscribed(Gardalor.MobilePush.MobilePushDeviceInfo device);
    void StopSendingNotifications();
}
