/*
 * Tracks, for one camera id, the latest motion or no-motion status reported by the server and the
 * event time it carried, plus whether the analytics server is connected. It updates from the
 * receiver's NewEvent, which it subscribes to in the constructor and unsubscribes from in Dispose.
 * MotionAnalysisChannel.RefreshArchiveState reads these values. Status counts as fresh only if a
 * motion or no-motion event arrived within 30000 ms of wall-clock time and the server is
 * connected.
 */
using System;
using Gardalor.RealTimeFrameProviding;

internal class ServerEventWatcher : IDisposable
{
    private const int StatusTimeoutMs = 30000;
    private readonly ServerEventReceiver _serverEventReceiver;
    private readonly Guid _cameraId;
    private bool _isAnalyticsServerConnected;
    private bool _isMotionDetected;
    private DateTime _lastMotionEventTime;
    /// <summary>
    /// MinValue keeps IsStatusFresh false until the first motion or no-motion event.
    /// </summary>
    private DateTime _lastStatusUpdateUtc = DateTime.MinValue;

    public ServerEventWatcher(ServerEventReceiver serverEventReceiver, Guid cameraId)
    {
        _serverEventReceiver = serverEventReceiver;
        _cameraId = cameraId;
        _serverEventReceiver.NewEvent += ChangeMotionDetectionStatus;
    }

    public void Dispose()
    {
        _serverEventReceiver.NewEvent -= ChangeMotionDetectionStatus;
    }

    public bool IsStatusFresh
    {
        get
        {
            // Example: last update at 12:00:00 UTC, queried at 12:00:31 gives 31000 > 30000, so
            // stale. Connection events never refresh this time.
            if ((DateTime.UtcNow - _lastStatusUpdateUtc).TotalMilliseconds > StatusTimeoutMs)
            {
                return false;
            }

            return _isAnalyticsServerConnected;
        }
    }

    public bool IsMotionDetected
    {
        get { return _isMotionDetected; }
        set { _isMotionDetected = value; }
    }

    public DateTime LastMotionEventTime
    {
        get { return _lastMotionEventTime; }
        set { _lastMotionEventTime = value; }
    }

    private void ChangeMotionDetectionStatus(object sender, NewChannelEventEventArgs e)
    {
        try
        {
            if (!(e?.ChEvent?.RawEvent is RawEvent rawEvent))
            {
                return;
            }

            // Every event kind, including connection events, is ignored unless it belongs to this
            // camera.
            if (e.ChEvent.ChannelId != _cameraId)
            {
                return;
            }

            var rawEventType = rawEvent.GetType().GUID;

            if (rawEventType == typeof(MotionDetectionEvent).GUID)
            {
                IsMotionDetected = true;
                // The time stored is the event's own time, which the archive logic later uses as
                // the motion or no-motion time.
                LastMotionEventTime = rawEvent.EventTime;
                _lastStatusUpdateUtc = DateTime.UtcNow;
            }
            else if (rawEventType == typeof(NoMotionDetectionEvent).GUID)
            {
                IsMotionDetected = false;
                LastMotionEventTime = rawEvent.EventTime;
                _lastStatusUpdateUtc = DateTime.UtcNow;
            }
            else if (rawEventType == typeof(VideoAnalyticsServerConnectedEvent).GUID)
            {
                _isAnalyticsServerConnected = true;
            }
            else if (rawEventType == typeof(VideoAnalyticsServerDisconnectedEvent).GUID)
            {
                _isAnalyticsServerConnected = false;
            }
        }
        catch (Exception)
        {
        }
    }
}
