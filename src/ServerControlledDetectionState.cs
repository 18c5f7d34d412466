using System;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// Управляет состоянием обнаружения движения для серверной камеры,
/// при котором такое состояние возможно определить на видеосервере.
/// </summary>
internal class ServerControlledDetectionState : IDisposable
{
    //Сколько может пройти времени с последнего сообщения о движении от видеосервера,
    //чтобы видеосервер считался работающим
    private const int ServerAliveTimeoutMs = 30000;

    private readonly ServerEventReceiver _serverEventReceiver;

    private readonly Guid _cameraId;

    /// <summary>
    /// Флаг меняется после получения событий об окончании видеоаналитики для камеры (VideoAnalyticsServerDisconnected)
    /// и о наличии камеры среди поддерживаемых видеосервером VideoAnalyticsServerConnected
    /// </summary>
    private bool _isDetectionActiveOnVideoAnalyticServer;

    private bool _isMotionActive;

    private DateTime _lastMotionDetectedServerTime;

    /// <summary>
    /// Время получения последнего сообщения о движении или его отсутствии от видеосервера
    /// </summary>
    private DateTime _lastStatusReceivedTime = DateTime.MinValue;

    /// <summary>
    /// Subscribes at once; Dispose must be called to unsubscribe, or the receiver keeps this object
    /// alive.
    /// </summary>
    public ServerControlledDetectionState(ServerEventReceiver serverEventReceiver, Guid cameraId)
    {
        _serverEventReceiver = serverEventReceiver;
        _cameraId = cameraId;
        _serverEventReceiver.NewEvent += ChangeMotionDetectionStatus;
    }

    public void Dispose()
    {
        _serverEventReceiver.NewEvent -= ChangeMotionDetectionStatus;
    }

    /// <summary>
    /// Видеоаналитика для камеры работает на видеосервере и от него недавно приходили сообщения о движении
    /// </summary>
    public bool IsServerAlive
    {
        get
        {
            // Both conditions must hold: a status message within the last 30 s, and a connected
            // event not yet followed by a disconnected one. Before any status arrives, MinValue
            // makes it count as not alive.
            if ((DateTime.UtcNow - _lastStatusReceivedTime).TotalMilliseconds > ServerAliveTimeoutMs)
                return false;

            return _isDetectionActiveOnVideoAnalyticServer;
        }
    }

    /// <summary>
    /// Обнаружено ли движение на видеосервере
    /// </summary>
    public bool IsMotionActive
    {
        get { return _isMotionActive; }
        set { _isMotionActive = value; }
    }

    /// <summary>
    /// Время последнего сообщения о движении или его отсутствии на видеосервере
    /// </summary>
    public DateTime LastMotionDetectedServerTime
    {
        get { return _lastMotionDetectedServerTime; }
        set { _lastMotionDetectedServerTime = value; }
    }

    /// <summary>
    /// Event handler; ignores other cameras and unknown event types, and swallows every exception
    /// so a bad event cannot break the receiver.
    /// </summary>
    private void ChangeMotionDetectionStatus(object sender, NewChannelEventEventArgs e)
    {
        try
        {
            var rawEvent = e?.ChEvent?.RawEvent;
            if (rawEvent == null)
                return;

            if (e.ChEvent.ChannelId != _cameraId)
                return;

            // Types are matched by their type GUID, not by is-checks, so only these exact classes
            // are recognised.
            var eventTypeGuid = rawEvent.GetType().GUID;

            if (eventTypeGuid == typeof(MotionDetectionEvent).GUID)
            {
                IsMotionActive = true;
                LastMotionDetectedServerTime = rawEvent.EventTime;
                // Only motion and no-motion messages refresh the alive timestamp; connect and
                // disconnect messages do not.
                _lastStatusReceivedTime = DateTime.UtcNow;
            }
            else if (eventTypeGuid == typeof(NoMotionDetectionEvent).GUID)
            {
                IsMotionActive = false;
                LastMotionDetectedServerTime = rawEvent.EventTime;
                _lastStatusReceivedTime = DateTime.UtcNow;
            }
            else if (eventTypeGuid == typeof(VideoAnalyticsServerConnectedEvent).GUID)
            {
                _isDetectionActiveOnVideoAnalyticServer = true;
            }
            else if (eventTypeGuid == typeof(VideoAnalyticsServerDisconnectedEvent).GUID)
            {
                _isDetectionActiveOnVideoAnalyticServer = false;
            }
        }
        catch (Exception)
        {
        }
    }
}
