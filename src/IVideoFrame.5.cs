using Gardalor;
using System;

/// <summary>
/// Декодированный кадр. После использования кадра необходимо вызвать IDisposable.Dispose.
/// </summary>
public interface IVideoFrame : IDisposable, IReferencedData, IEncodedFrame
{
    /// <summary>
    /// Горизонтальное смещение изображения в пикселах.
    /// </summary>
    int StartX { get; }
    
    /// <summary>
    /// Вертикальное смещение изображения в пикселах.
    /// </summary>
    int StartY { get; }

    /// <summary>
    /// Ширина изображения в пикселах.
    /// </summary>
    int Width { get; }

    /// <summary>
    /// Высота изображения в пикселах.
    /// </summary>
    int Height { get; }

    /// <summary>
    /// Длина строки изображения в байтах.
    /// </summary>
    int Stride { get; }
    
    /// <summary>
    /// Время создания кадра.
    /// </summary>
    DateTime Timestamp2 { get; }
    
    /// <summary>
    /// Формат пикселей.
    /// </summary>
    new McPixelFormats Format { get; }

    /// <summary>
    /// Признак ключевого кадра.
    /// </summary>
    bool IsKeyFrame2 { get; }

    /// <summary>
    /// Масштаб по горизонтали.
    /// </summary>
    double ScaleX { get; }
    
    /// <summary>
    /// Масштаб по вертикали.
    /// </summary>
    double ScaleY { get; }

    /// <summary>
    /// Горизонтальное смещение ROI (области, заданной для канала) относительно начала кадра в пикселах.
    /// </summary>
    int OffsetX { get; }

    /// <summary>
    /// Вертикальное смещение ROI (области, заданной для канала) относительно начала кадра в пикселах.
    /// </summary>
    int OffsetY { get; }

    /// <summary>
    /// Возвращает копию кадра.
    /// </summary>
    IVideoFrame Clone();

    VideoRequiredTypes RequiredTypes { get; }
    VideoRequiredTypes OptionalTypes { get; }
}
