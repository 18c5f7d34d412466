using System;
using Gardalor.DecodingSystem;

/// <summary>
/// Интерфейс фрейма для запуска декодера кадров из объектов GardalorFrameBuffer
/// </summary>
public interface AsyncFrameDistributor : IDisposable
{
    /// <summary>
    /// Событие завершения декодирования
    /// </summary>
    event Action<DecodedFrameStatus, IDataHandle> DecodedFrame;
}
