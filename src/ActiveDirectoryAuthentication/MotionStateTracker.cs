/*
 * Tracks the motion-detection state of one camera from server events. The constructor subscribes
 * to NewEvent and Dispose unsubscribes. The handler ignores events for other channels. Motion and
 * no-motion events set the motion flag, the event time and a local receive time. Analytics connect
 * and disconnect events set the connection flag.
 */
using System;

namespace ActiveDirectoryAuthentication
{
    /// <summary>
    /// Состояние видеоаналитика
    /// </summary>
    internal class MotionStateTracker : IDisposable
    {
        private readonly Gardalor.RealTimeFrameProviding.ServerEventReceiver events;
        private readonly Guid cameraGid;
        private bool isAnalystConnected;
        private bool isMotionDetected;
        private DateTime lastEventTime;
        /// <summary>
        /// MinValue keeps IsMotionActive false until the first motion or no-motion event.
        /// </summary>
        private DateTime lastAnalystEventTime = DateTime.MinValue;

        public MotionStateTracker(Gardalor.RealTimeFrameProviding.ServerEventReceiver events, Guid cameraGid)
        {
            this.events = events;
            this.cameraGid = cameraGid;
            // The subscription lasts until Dispose is called.
            this.events.NewEvent += NewEventHandler;
        }

        public void Dispose()
        {
            events.NewEvent -= NewEventHandler;
        }

        /// <summary>
        /// Доступность видеоаналитика
        /// </summary>
        public bool IsMotionActive()
        {
            // 30 * 1000 = 30000 ms. Both values are local UTC times, so this is true when no
            // motion or no-motion event has arrived in the last 30 seconds. Connect and disconnect
            // events do not refresh this time.
            if ((DateTime.UtcNow - lastAnalystEventTime).TotalMilliseconds > 30 * 1000)
            {
                return false;
            }

            return isAnalystConnected;
        }

        /// <summary>
        /// Детекция движения
        /// </summary>
        public bool IsMotionDetected()
        {
            return isMotionDetected;
        }

        public void SetMotionDetected(bool value)
        {
            isMotionDetected = value;
        }

        /// <summary>
        /// Время последнего события детекции движения
        /// </summary>
        public DateTime GetLastEventTime()
        {
            return lastEventTime;
        }

        public void SetLastEventTime(DateTime value)
        {
            lastEventTime = value;
        }

        private void NewEventHandler(object sender, Gardalor.RealTimeFrameProviding.NewChannelEventEventArgs e)
        {
            // Everything is caught, so no exception leaves the event handler.
            try
            {
                //Проверка, что канал правильный
                if (e?.ChEvent?.RawEvent == null)
                    return;
                if (e.ChEvent.ChannelId != this.cameraGid)
                    return;

                Gardalor.RealTimeFrameProviding.RawEvent motionEvent = e.ChEvent.RawEvent;
                // Dispatch compares the GUID of the event's runtime type with each known event
                // type.
                Guid eventType = motionEvent.GetType().GUID;

                if (eventType == typeof(Gardalor.RealTimeFrameProviding.MotionDetectionEvent).GUID)
                {
                    SetMotionDetected(true);
                    // The stored time comes from the event itself, while lastAnalystEventTime uses
                    // the local clock.
                    SetLastEventTime(motionEvent.EventTime);
                    lastAnalystEventTime = DateTime.UtcNow;
                }
                else if (eventType == typeof(Gardalor.RealTimeFrameProviding.NoMotionDetectionEvent).GUID)
                {
                    SetMotionDetected(false);
                    SetLastEventTime(motionEvent.EventTime);
                    lastAnalystEventTime = DateTime.UtcNow;
                }
                else if (eventType == typeof(Gardalor.RealTimeFrameProviding.VideoAnalyticsServerConnectedEvent).GUID)
                {
                    this.isAnalystConnected = true;
                }
                else if (eventType == typeof(Gardalor.RealTimeFrameProviding.VideoAnalyticsServerDisconnectedEvent).GUID)
                {
                    this.isAnalystConnected = false;
                }
            }
            catch (Exception)
            {
                //Исключение не должно покидать обработчик события
            }
        }

    }
}
