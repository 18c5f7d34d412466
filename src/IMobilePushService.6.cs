/*
 * Disposable service contract that sends one push message or a list of them and manages device
 * subscriptions. Subscribe, unsubscribe and the subscription check each take device info and
 * return a bool.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.MobilePush;

public interface IMobilePushService : IService, IDisposable
{
	void SendMessage(MobilePushRunnableMessage message);
	void SendMessage(List<MobilePushRunnableMessage> messages);
	bool SubscribeDevice(MobilePushDeviceInfo device);
	bool UnsubscribeDevice(MobilePushDeviceInfo device);
	bool IsDeviceSubscribed(MobilePushDeviceInfo device);
}
