using Gardalor;
using System;

/// <summary>
/// Базовый интерфейс для декодированного и сырого кадров
/// </summary>
public interface IEncodedFrame : IDisposable, IReferencedData
{
    /// <summary>
    /// Identifies the source that produced the frame.
    /// </summary>
    Guid SourceId { get; }
    
    /// <summary>
    /// Время создания кадра.
    /// </summary>
    DateTime Timestamp { get; }
    
    bool IsKeyFrame { get; }
    
    FrameEncodingFormats EncodingFormat { get; }
}
