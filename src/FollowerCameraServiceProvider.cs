/*
 * Receives frames for one camera from a frame router and republishes them as NewRawFrame events.
 * The constructor registers this provider's bounded queue with the router under the camera guid,
 * so frames routed to that guid land here. StartStream for video launches a long-running loop that
 * dequeues each frame and raises the event. StopStream cancels that loop. Non-video stream types
 * are ignored. Capability, archive, output and PTZ queries return null, and IsStreamActive reports
 * true for every stream type.
 */
using System;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.Frames;
using Gardalor.IpDevices;
using Gardalor.Util;

    public class FollowerCameraServiceProvider : ICameraServiceProvider
    {
        /// <summary>
        /// Bounded to 50 entries. The router writes to this queue, and ProcessFrames is the only
        /// reader shown.
        /// </summary>
        private readonly AsyncDataQueue<RawFrame> _frameQueue = new AsyncDataQueue<RawFrame>(50);
        private System.Threading.CancellationTokenSource _cancellationTokenSource =  new System.Threading.CancellationTokenSource();

        public FollowerCameraServiceProvider(Guid cameraGuid, IFrameRouter frameRouter)
        {
            frameRouter.SetFrameQueue(cameraGuid, _frameQueue);
        }

        public IAsyncResult BeginGetCapabilities(AsyncCallback callback, object state)
        {
            return null;
        }

        public DeviceCapabilities EndGetCapabilities(IAsyncResult asyncResult)
        {
            return null;
        }

        public Gardalor.IpDevices.Storage.Archive.IDeviceArchiveController GetDeviceArchiveController()
        {
            return null;
        }

        public Gardalor.IpDevices.IO.IDigitalOutputsController GetDigitalOutputsController()
        {
            return null;
        }

        public Gardalor.IpDevices.PTZ.IPtzController GetPtzController()
        {
            return null;
        }

        public bool IsStreamActive(ChannelStreamTypes streamType)
        {
            return true;
        }

        public void Release()
        {
            
        }

        public void SendSound(Gardalor.Frames.Sound.RawSoundFrame frame)
        {
            
        }

        public void StartStream(ChannelStreamTypes channelStreamType)
        {
            if (channelStreamType != ChannelStreamTypes.Video) return;

            // StopStream leaves the source cancelled, so a new one is created on restart;
            // otherwise the new loop would see cancellation and exit at once. A second StartStream
            // without a StopStream starts another loop on the same token and queue.
            if (_cancellationTokenSource.IsCancellationRequested)
                _cancellationTokenSource = new System.Threading.CancellationTokenSource();

            // The token is captured before launch, so the loop keeps watching the source that was
            // current when it started, even if a later restart replaces the field.
            var ct = _cancellationTokenSource.Token;
            Gardalor.Util.TaskUtility.TaskLauncher.RunLongRunningTaskAsync(
                () => ProcessFrames(ct),
                ct,
                "Error in WebSocketCameraServiceProvider.WorkFunc {831E6450-420A-4AD9-B8CA-2C1E54CAE9C6}");
        }

        public void StopStream(ChannelStreamTypes channelStreamType)
        {
            if (channelStreamType != ChannelStreamTypes.Video) return;

            // The loop checks this token on every iteration and passes it to DequeueAsync and
            // Task.Delay.
            _cancellationTokenSource.Cancel();
        }

        //async void because will be started in fire and forget mode
        private async void ProcessFrames(System.Threading.CancellationToken ct)
        {
            while (!ct.IsCancellationRequested)
            {
                try
                {
                    var frame = await _frameQueue.DequeueAsync(ct);
                    // Re-checked after the await so that a frame dequeued during a stop is dropped
                    // rather than raised.
                    if (ct.IsCancellationRequested) return;

                    if (frame == null)
                    {
                        // A null dequeue result gets a 10 ms pause, so the loop does not spin on
                        // the queue.
                        await Task.Delay(10, ct);
                        continue;
                    }

                    NewRawFrame?.Invoke(this, new NewRawFrameEventArgs(ChannelStreamTypes.Video, frame));
                }
                catch (Exception ex)
                {
                    // Handlers of NewRawFrame run inside this try, so an exception from a
                    // subscriber is logged here and the loop goes on after the pause.
                    LogHost.LogException(ex, "An error occurred when managing frames. {E7348385-811F-4A86-A113-6A6519C7E1A0}");

                    if (ct.IsCancellationRequested) return;

                    await Task.Delay(10, ct);
                }
            }
        }

        public event NewRawFrameEventHandler NewRawFrame;
        public event NewRawEventHandler NewRawEvent;
    }
