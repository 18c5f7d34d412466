using System;

namespace Gardalor.CloudProviding
{
    /// <summary>
    /// The header of a frame handed in from outside.
    /// </summary>
    public class BinaryFrameHeader
    {
        public Guid ChannelId { get; set; }
    }
}
