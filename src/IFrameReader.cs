/*
 * Disposable reader that returns a frame, waiting by default or bounded by a timeout in
 * milliseconds.
 */
using System;

public interface IFrameReader : IDisposable
{
    IReferencedFrame GetFrame(bool wait = true);
    IReferencedFrame GetFrame(int timeoutMs);
}
