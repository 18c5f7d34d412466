using System;
using System.Threading;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// One holder's reference to a frame together with the frames it depends on (the last entry
    /// is the frame itself). The constructor takes over one reference of each entry; GetCopy
    /// retains them once more for a new holder, and Dispose gives this holder's back once.
    /// </summary>
    public class FrameRef : IDisposable
    {
        private int _disposed;

        public FrameRef(RawFrameWrapper[] frameWithDepends, Guid srcId)
        {
            if (frameWithDepends == null)
                throw new ArgumentNullException("frameWithDepends");
            if (frameWithDepends.Length == 0)
                throw new ArgumentException("A frame reference needs at least one frame.", "frameWithDepends");
            FrameWithDepends = frameWithDepends;
            SrcId = srcId;
        }

        public FrameRef(RawFrameWrapper frame, Guid srcId)
            : this(new[] { frame }, srcId)
        {
        }

        /// <summary>
        /// The frames from the first one needed for decoding up to the frame itself.
        /// </summary>
        public RawFrameWrapper[] FrameWithDepends { get; private set; }

        /// <summary>
        /// The channel (source) the frame comes from.
        /// </summary>
        public Guid SrcId { get; private set; }

        public RawFrameWrapper FrameWrapper
        {
            get { return FrameWithDepends[FrameWithDepends.Length - 1]; }
        }

        public FrameRef GetCopy()
        {
            if (Volatile.Read(ref _disposed) != 0)
                throw new ObjectDisposedException("FrameRef");
            FrameWithDepends.AddConsumersForIEnumerable();
            return new FrameRef((RawFrameWrapper[])FrameWithDepends.Clone(), SrcId);
        }

        public void Dispose()
        {
            if (Interlocked.Exchange(ref _disposed, 1) == 0)
            {
                FrameWithDepends.DelConsumersForIEnumerable();
            }
        }
    }
}
