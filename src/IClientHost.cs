/*
 * Host-side contract around a client's lifetime. It exposes command-line args and a real-time
 * system events channel. It also has a hook after creation with credentials, another before
 * closing, type-based system event subscription, and raising core events on the server.
 */
using System;
using System.Web.UI;
using Gardalor;
using Gardalor.Config;
using Gardalor.IpDevices;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;
using Autofac;
using Autofac.Core;
using Gardalor.ClientServer;

public interface IClientHost
{
    CommandLineArgs CommandLine { get; }
    void AfterClientCreated(ClientCredentials credentials);
    void BeforeClientClosed();
    void SubscribeSystemEvent(Guid subscriberId, Type systemEventType, NewChannelEventEventHandler handler);
    void GenerateCoreEventOnServer(CoreEvent coreEvent);
    IRealTimeSystemEventsChannel RealTimeSystemEventsChannel { get; }
}
