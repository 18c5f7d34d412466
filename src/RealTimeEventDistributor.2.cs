/*
 * Fans out connection-state events from real-time camera channels to subscribed handlers. Link
 * gives each server and camera pair its own queue, stores it in a per-server registry and attaches
 * it to the camera's channel; Unlink removes and detaches it. A thread started by the constructor
 * polls every queue and keeps the seven listed raw event types. It invokes the matching handler
 * list on that thread. Handler lists change lock-free through the Add and Remove methods, and
 * Dispose only stops the polling.
 */
#region

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;

#endregion

public sealed class RealTimeEventDistributor : IDisposable, ILinkManager
{
    private readonly IRtChannelsProvider _rtChannelsProvider;
    /// <summary>
    /// Maps a server id to its per-camera queue registry; it is concurrent because Link and Unlink
    /// run on caller threads while Run enumerates the values.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, EventQueueRegistry> _serverChannelsMapper = new ConcurrentDictionary<Guid, EventQueueRegistry>();
    /// <summary>
    /// Matched by exact type, so an event of a subclass is dequeued and dropped; each entry has a
    /// branch in RaiseEventifNecessary.
    /// </summary>
    private readonly List<Type> _rawEventTypes = new List<Type>
    {
        typeof (DeviceNoDataConnectionEvent), typeof (DeviceConnectionAttemptEvent)
        , typeof (DeviceContiniousNoConnectionEvent), typeof (DeviceEstablishedDataConnectionEvent)
        , typeof (DeviceUnauthorizedErrorEvent), typeof(NoInfoChannelConnection), typeof(EstablishedInfoChannelConnectionEvent)
    };

    /// <summary>
    /// Serves both as the sleep after a pass that took no event and as the first argument of each
    /// DataQueue made in Link.
    /// </summary>
    private const int _idleDelayMs = 100;

    private volatile bool _isDisposed;

    /// <summary>
    /// Null while empty; written only through CombineHandler and RemoveHandler, and read once per
    /// invoke by the null-conditional calls.
    /// </summary>
    private CoreEventHandler _ContinuousNoConnection;
    private CoreEventHandler _ConnectionAttempt;
    private CoreEventHandler _EstablishedDataConnection;
    private CoreEventHandler _UnauthorizedError;
    private CoreEventHandler _NoInfoChannelConnection;
    private CoreEventHandler _EstablishedInfoChannelConnection;

    public RealTimeEventDistributor(IRtChannelsProvider rtChannelsProvider)
    {
        if (rtChannelsProvider == null) throw new ArgumentNullException("rtChannelsProvider");

        _rtChannelsProvider = rtChannelsProvider;

        // Polling starts here; until Link adds a queue, each pass finds nothing and sleeps.
        ThreadUtils.StartThread(Run, "Distribute Channel Events Thread");
    }

    /// <summary>
    /// Данные потока пусты - проблемы с устройством наблюдения
    /// </summary>
    public void AddConnectionLostHandler(CoreEventHandler handler)
    {
        CombineHandler(ref _ContinuousNoConnection, handler);
    }

    public void RemoveConnectionLostHandler(CoreEventHandler handler)
    {
        RemoveHandler(ref _ContinuousNoConnection, handler);
    }

    public void AddConnectionAttemptedHandler(CoreEventHandler handler)
    {
        CombineHandler(ref _ConnectionAttempt, handler);
    }

    public void RemoveConnectionAttemptedHandler(CoreEventHandler handler)
    {
        RemoveHandler(ref _ConnectionAttempt, handler);
    }

    public void AddDataConnectionEstablishedHandler(CoreEventHandler handler)
    {
        CombineHandler(ref _EstablishedDataConnection, handler);
    }

    public void RemoveDataConnectionEstablishedHandler(CoreEventHandler handler)
    {
        RemoveHandler(ref _EstablishedDataConnection, handler);
    }

    /// <summary>
    /// Неправильный логин или пароль
    /// </summary>
    public void AddUnauthorizedHandler(CoreEventHandler handler)
    {
        CombineHandler(ref _UnauthorizedError, handler);
    }

    public void RemoveUnauthorizedHandler(CoreEventHandler handler)
    {
        RemoveHandler(ref _UnauthorizedError, handler);
    }

    public void AddInfoChannelLostHandler(CoreEventHandler handler)
    {
        CombineHandler(ref _NoInfoChannelConnection, handler);
    }

    public void RemoveInfoChannelLostHandler(CoreEventHandler handler)
    {
        RemoveHandler(ref _NoInfoChannelConnection, handler);
    }

    public void AddInfoChannelEstablishedHandler(CoreEventHandler handler)
    {
        CombineHandler(ref _EstablishedInfoChannelConnection, handler);
    }

    public void RemoveInfoChannelEstablishedHandler(CoreEventHandler handler)
    {
        RemoveHandler(ref _EstablishedInfoChannelConnection, handler);
    }

    /// <summary>
    /// Lock-free add: a new combined list is built from the snapshot and installed only if the
    /// field still holds it; otherwise CompareExchange returns the newer value and the loop retries
    /// from it. Adding the same handler twice makes it run twice per event.
    /// </summary>
    private static void CombineHandler(ref CoreEventHandler field, CoreEventHandler handler)
    {
        CoreEventHandler current = field;
        CoreEventHandler previous;
        do
        {
            previous = current;
            var combined = (CoreEventHandler)Delegate.Combine(previous, handler);
            current = Interlocked.CompareExchange(ref field, combined, previous);
        } while (!ReferenceEquals(current, previous));
    }

    /// <summary>
    /// Same retry loop as CombineHandler; Delegate.Remove drops the last occurrence, so one call
    /// undoes one add, and removing an absent handler writes back the same list.
    /// </summary>
    private static void RemoveHandler(ref CoreEventHandler field, CoreEventHandler handler)
    {
        CoreEventHandler current = field;
        CoreEventHandler previous;
        do
        {
            previous = current;
            var reduced = (CoreEventHandler)Delegate.Remove(previous, handler);
            current = Interlocked.CompareExchange(ref field, reduced, previous);
        } while (!ReferenceEquals(current, previous));
    }

    public void Link(Guid serverId, Guid cameraId)
    {
        var rtChannel = _rtChannelsProvider.GetRealTimeCameraChannel(cameraId);
        if (rtChannel == null)
        {
            SelfDiagnosticsLog.Logger.LogError("Подписка на события RtChannel, RtChannel == null");
            return;
        }

        EventQueueRegistry channelIdList;
        // Created before the duplicate check, so it is simply dropped when the camera is already
        // linked for this server.
        var dataQueue = new DataQueue<CoreEvent>(_idleDelayMs, false, false);
        if (_serverChannelsMapper.TryGetValue(serverId, out channelIdList))
        {
            // A repeated Link for the same pair is a no-op, which keeps one queue per pair.
            if (channelIdList.ContainsChannel(cameraId))
                return;
            channelIdList.AddEventQueue(cameraId, dataQueue);
            rtChannel.AttachEventQueue(serverId, dataQueue);
            return;
        }
        channelIdList = new EventQueueRegistry();
        channelIdList.AddEventQueue(cameraId, dataQueue);
        rtChannel.AttachEventQueue(serverId, dataQueue);
        // Published last, so Run never sees this registry before it holds an attached queue.
        _serverChannelsMapper[serverId] = channelIdList;
    }

    public void Unlink(Guid serverId, Guid cameraId)
    {
        EventQueueRegistry channelIdList;
        // The server's registry is never removed from the map here, even when this was its last
        // camera.
        if (_serverChannelsMapper.TryGetValue(serverId, out channelIdList))
            if (channelIdList.ContainsChannel(cameraId))
                channelIdList.RemoveEventQueue(cameraId);

        // Detaching only goes ahead when the provider reports that the channel exists;
        // when it does not, only the local queue is removed.
        if(!_rtChannelsProvider.IsRealTimeCameraChannelExist(cameraId))
            return;

        var rtChannel = _rtChannelsProvider.GetRealTimeCameraChannel(cameraId);
        if (rtChannel == null)
        {
            SelfDiagnosticsLog.Logger.LogError("Отписка от событий RtChannel, RtChannel == null");
            return;
        }

        rtChannel.DetachEventQueue(serverId);
    }

    private void Run()
    {
        while (!_isDisposed)
        {
            // Stays false when no event was taken from the queues in a pass, including after an
            // exception, so the loop sleeps instead of spinning.
            var isSleepRequired = false;
            try
            {
                foreach (var channelIdList in _serverChannelsMapper.Values)
                {
                    // One Dequeue per queue per pass, so a busy queue cannot starve the others; a
                    // null result is skipped.
                    foreach (var eventQueue in channelIdList.GetEventQueues())
                    {
                        var coreEvent = eventQueue.Dequeue();
                        if(coreEvent == null)
                            continue;
                        // Set for any event taken, even one filtered out below, so a pass that
                        // took only unwanted events still skips the sleep.
                        isSleepRequired = true;
                        var rawEventType = coreEvent.RawEvent.GetType();
                        if (!_rawEventTypes.Contains(rawEventType))
                            continue;

                        RaiseEventifNecessary(rawEventType, coreEvent);
                        isSleepRequired = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception from a queue or a handler ends the pass early; queues not yet
                // visited wait for the next pass.
                SelfDiagnosticsLog.Logger.LogInfoException(ex, "Ошибка при получении события от rtchannenl");
            }
            finally
            {
                if (!isSleepRequired)
                    Thread.Sleep(_idleDelayMs);
            }
        }
    }

    /// <summary>
    /// Handlers run synchronously on the polling thread, so a slow handler delays every queue.
    /// </summary>
    private void RaiseEventifNecessary(Type rawEventType, CoreEvent coreEvent)
    {
        var channelEvent = new ChannelEvent()
        {
            ChannelId = coreEvent.ChannelId
            , ChannelState = coreEvent.ChannelState
            , RawEventType = rawEventType
        };

        // Both no-connection types share the connection-lost list; a DeviceNoDataConnectionEvent,
        // for example, invokes it here and matches no branch below.
        if (rawEventType == typeof (DeviceContiniousNoConnectionEvent) || rawEventType == typeof (DeviceNoDataConnectionEvent))
            _ContinuousNoConnection?.Invoke(channelEvent);

        // The other five types each have one branch; an EstablishedInfoChannelConnectionEvent with
        // IsJustStarted set reaches no handler.
        if (rawEventType == typeof (DeviceConnectionAttemptEvent))
            _ConnectionAttempt?.Invoke(channelEvent);
        else if (rawEventType == typeof (DeviceEstablishedDataConnectionEvent))
            _EstablishedDataConnection?.Invoke(channelEvent);
        else if (rawEventType == typeof(DeviceUnauthorizedErrorEvent))
            _UnauthorizedError?.Invoke(channelEvent);
        else if (rawEventType == typeof(NoInfoChannelConnection))
            _NoInfoChannelConnection?.Invoke(channelEvent);
        else if (rawEventType == typeof(EstablishedInfoChannelConnectionEvent) && !((EstablishedInfoChannelConnectionEvent) coreEvent.RawEvent).IsJustStarted)
            _EstablishedInfoChannelConnection?.Invoke(channelEvent);
    }

    public void Dispose()
    {
        // Only stops Run, which exits at its next check after the current pass or sleep; queues
        // stay attached and handlers stay subscribed.
        _isDisposed = true;
    }
}
