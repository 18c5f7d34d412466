/*
 * Disposable service that enqueues push messages one at a time or as a list. It also answers
 * whether a device is registered, can receive pushes, or is active.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.MobilePush;

public interface IMobilePushService : IService, IDisposable
{
    void EnqueueMessage(MobilePushRunnableMessage message);
    void EnqueueMessage(List<MobilePushRunnableMessage> messages);
    bool IsDeviceRegistered(MobilePushDeviceInfo deviceInfo);
    bool CanReceivePush(MobilePushDeviceInfo deviceInfo);
    bool IsDeviceActive(MobilePushDeviceInfo deviceInfo);
}
