/*
 * Disposable frame reader that reads either by a next flag, which defaults to true, or by an
 * integer offset.
 */
using System;

public interface IReaderProvider : IDisposable {
    IFrameInfo ReadFrame(bool next = true);

    IFrameInfo ReadFrame(int offset);
}
