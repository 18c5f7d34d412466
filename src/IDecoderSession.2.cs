/*
 * Disposable decoder session that raises Disposed and turns requested video parameters into an
 * optimal stream profile.
 */
using System;

#pragma warning disable 1591
#pragma warning disable 1591
public interface IDecoderSession : IDisposable
{
    event Action Disposed;

    StreamProfile GetOptimalDecodedVideoParams(OptimalVideoDecoderParams requestedVideoParams);
}
#pragma warning restore 1591
