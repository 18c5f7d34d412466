/*
 * Disposable hub that subscribes and unsubscribes types and processes plugin assembly changes.
 */
using System;

public interface IChangeSubscriptionHub : IDisposable
{
    void Subscribe<T>() where T : IEventSubscriber;
    void Unsubscribe<T>() where T : IWebApiController;
    void ProcessChange(PluginAssembly pluginAssembly);
}
