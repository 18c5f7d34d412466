/*
 * Disposable mobile push service that sends one or many push messages and registers, updates or
 * removes devices, each device call returning a bool.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.MobilePush;

public interface IMobilePushService : IService, IDisposable
{
    void SendMessage(MobilePushRunnableMessage message);
    void SendMessage(List<MobilePushRunnableMessage> messages);
    bool RegisterDevice(MobilePushDeviceInfo device);
    bool UpdateDevice(MobilePushDeviceInfo device);
    bool RemoveDevice(MobilePushDeviceInfo device);
}
