/*
 * Disposable recording session that can be flushed and rewound.
 */
using System;

public interface IRecordingSession : IDisposable
{
    void Flush();
    void Rewind();
}
