/*
 * Disposable pool of frame headers; Acquire either waits according to a flag or is bounded by a
 * millisecond timeout.
 */
namespace Gardalor
{
    using Gardalor.AnalyzingProviding.GrpcGateway.WorkItems;
    using Gardalor.AnalyzingProviding.GrpcGateway;
    using System;

    public interface IFrameHeaderPool : IDisposable
    {
        IFrameHeader Acquire(bool wait = true);
        IFrameHeader Acquire(int timeoutMs);
    }
}
