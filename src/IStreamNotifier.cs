/*
 * Stream identified by a Guid; TryWriteFrame reports success as a bool, and DataAvailable is a
 * parameterless Action event.
 */
using System;

public interface IStreamNotifier: IDisposable
{
    event Action DataAvailable;
    Guid StreamId { get; }
    bool TryWriteFrame(StreamFrame frame);
}
