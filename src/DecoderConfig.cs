using System;
using Gardalor;
using Gardalor.Config;

/// <summary>
/// Информация об открытии потока для рендеринга
/// </summary>
public class DecoderConfig : IEquatable<DecoderConfig>
{
    /// <summary>
    /// Describes how a stream is opened for decoding and rendering; instances are immutable and can
    /// serve as keys in equality-based lookups.
    /// </summary>
    private readonly Int32Size _renderSize;
    private readonly StreamTypes _streamType;
    private readonly IppScaleQuality _scaleQuality;
    private readonly bool _useGpuDecoding;

    /// <summary>
    /// Инициализирует RenderInfo.
    /// </summary>
    /// <param name="renderSize">Размер рендера</param>
    /// <param name="streamType">Тип потока</param>
    /// <param name="rotationMode">Режим поворота изображения</param>
    /// <param name="scaleQuality">Режим качества масштабирования</param>
    /// <param name="useGpuDecoding">Использовать декодинг на GPU</param>
    public DecoderConfig(
        Int32Size renderSize,
        StreamTypes streamType,
        RotationModes rotationMode,
        IppScaleQuality scaleQuality = IppScaleQuality.Low,
        bool useGpuDecoding = false)
    {
        _renderSize = renderSize;
        _streamType = streamType;
        RotationMode = rotationMode;
        _useGpuDecoding = useGpuDecoding;
        _scaleQuality = scaleQuality;
    }

    /// <summary>
    /// Размер рендера
    /// </summary>
    public Int32Size RenderSize => _renderSize;

    /// <summary>
    /// Тип потока
    /// </summary>
    public StreamTypes StreamType => _streamType;

    /// <summary>
    /// Режим поворота изображения
    /// </summary>
    public RotationModes RotationMode { get; }

    /// <summary>
    /// Режим качества масштабирования
    /// </summary>
    public IppScaleQuality ScaleQuality => _scaleQuality;

    /// <summary>
    /// Декодировать на GPU
    /// </summary>
    public bool UseGpuDecoding => _useGpuDecoding;

    /// <summary>
    /// Сравнение объектов
    /// </summary>
    /// <param name="other">Сравниваемый объект</param>
    /// <returns>true - если объекты одинаковы</returns>
    public bool Equals(DecoderConfig other)
    {
        if (other is null)
        {
            return false;
        }

        if (!other.RenderSize.Equals(RenderSize))
        {
            return false;
        }

        if (other.StreamType != StreamType)
        {
            return false;
        }

        if (other.RotationMode != RotationMode)
        {
            return false;
        }

        if (other.ScaleQuality != ScaleQuality)
        {
            return false;
        }

        if (other.UseGpuDecoding != UseGpuDecoding)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Сравниваемый объект
    /// </summary>
    /// <param name="obj">Объект</param>
    /// <returns>true - объекты одинаковы</returns>
    public override bool Equals(object obj)
    {
        // Matching type rules out null here, so the extra null test does nothing.
        if (obj is DecoderConfig other)
        {
            return !(other is null) && Equals(other);
        }

        return false;
    }

    /// <summary>
    /// Возвращает код для объекта
    /// </summary>
    /// <returns>Уникальное значение объекта</returns>
    public override int GetHashCode()
    {
        // RotationMode and ScaleQuality are left out of the hash. Configs that differ only in
        // those fields collide but stay unequal, which is still consistent with Equals. Any new
        // field used in Equals may join the hash, but a field must never be hashed without also
        // being compared.
        return RenderSize.GetHashCode()
               ^ StreamType.GetHashCode()
               ^ UseGpuDecoding.GetHashCode();
    }
}
