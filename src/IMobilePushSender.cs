/*
 * Disposable mobile push service that sends one message or a batch, and answers whether a device
 * is registered, active or able to receive pushes.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.MobilePush;

public interface IMobilePushSender : IService, IDisposable
{
    void Send(MobilePushRunnableMessage message);
    void Send(List<MobilePushRunnableMessage> messages);
    bool IsDeviceRegistered(MobilePushDeviceInfo deviceInfo);
    bool IsDeviceActive(MobilePushDeviceInfo deviceInfo);
    bool CanPushTo(MobilePushDeviceInfo deviceInfo);
}
