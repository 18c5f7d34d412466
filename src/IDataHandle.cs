using System;
using Gardalor;

/// <summary>
/// Общий интерфейс объекта с данными, формируемыми из потока данных
/// </summary>
public interface IDataHandle : IDisposable, IReferencedData
{
    /// <summary>
    /// Идентификатор камеры - источника объекта
    /// </summary>
    Guid SourceId { get; }

    /// <summary>
    /// Метка времени записи в UTC
    /// </summary>
    DateTime Timestamp { get; }

    /// <summary>
    /// Объект содержит подлинные выдернутые данные ?
    /// При захвате из камеры данные объекта являются подлинными, а при разжатии из архивного квантра нет
    /// </summary>
    bool IsKeyFrame { get; }

    /// <summary>
    /// This is the encoding of the source data, separate from the key-frame flag above.
    /// </summary>
    FrameEncodingFormats EncodingFormat { get; }
}
