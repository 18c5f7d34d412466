/*
 * Raises NewFrame with raw frame wrappers, and lets callers seek to a time or pause.
 */
namespace Gardalor
{
    using Gardalor.RealTimeFrameProviding;
    using System;

    public interface IFrameSource
    {
        event Action<RawFrameWrapper> NewFrame;

        void SeekTo(DateTime time);
        void Pause();
    }
}
