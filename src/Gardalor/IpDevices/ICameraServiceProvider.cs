namespace Gardalor.IpDevices
{
    /// <summary>
    /// A device driver's service for one channel: it starts and stops the channel's streams and
    /// raises their frames and the device's events.
    /// </summary>
    public interface ICameraServiceProvider
    {
        event NewRawFrameEventHandler NewRawFrame;

        event NewRawEventHandler NewRawEvent;

        void StartStream(ChannelStreamTypes channelStreamType);

        void StopStream(ChannelStreamTypes channelStreamType);

        Storage.Archive.IDeviceArchiveController GetDeviceArchiveController();

        /// <summary>
        /// The device's PTZ (null if it has none).
        /// </summary>
        PTZ.IPtzController GetPtzController();

        /// <summary>
        /// The device's digital outputs (null if it has none).
        /// </summary>
        IO.IDigitalOutputsController GetDigitalOutputsController();

        /// <summary>
        /// Lets the device go when its channel stops.
        /// </summary>
        void Release();
    }
}
