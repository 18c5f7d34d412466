using System;
using Gardalor.Frames;

namespace Gardalor.IpDevices
{
    /// <summary>
    /// A frame that a device stream delivered, with the channel stream it belongs to.
    /// </summary>
    public class NewRawFrameEventArgs : EventArgs
    {
        public NewRawFrameEventArgs(ChannelStreamTypes streamType, RawFrame frame)
        {
            StreamType = streamType;
            Frame = frame;
        }

        public ChannelStreamTypes StreamType { get; private set; }

        public RawFrame Frame { get; private set; }
    }
}
