using System;

using Gardalor;

/// <summary>
/// Value object compared by all four fields; a change is how a new decoding configuration is
/// detected.
/// </summary>
public class OptimalVideoDecoderParams : IEquatable<OptimalVideoDecoderParams>
{
    #region Приватные поля

    /// <summary>
    /// Размер округления декодированных данных
    /// </summary>
    private readonly Int32Size _size;

    /// <summary>
    /// Размер отображения, используемый для поиска наиболее подходящего размера для декодирования
    /// </summary>
    private readonly Int32Size _maxSize;

    /// <summary>
    /// Поворот декодированного изображения
    /// </summary>
    private readonly ImageRotation _rotation;

    /// <summary>
    /// Отключено ли использование на видеокарте
    /// </summary>
    private readonly bool _disableGpu;

    #endregion // Приватные поля

    #region Конструкторы

    public OptimalVideoDecoderParams(Int32Size roundSize, Int32Size viewSize, ImageRotation rotationMode, bool disableGpuDecoding)
    {
        _size = roundSize;
        _maxSize = viewSize;
        _rotation = rotationMode;
        _disableGpu = disableGpuDecoding;
    }

    #endregion // Конструкторы

    #region Открытые атрибуты

    /// <summary>
    /// Размер округления декодированных данных
    /// </summary>
    public Int32Size Size
    {
        get => _size;
    }

    /// <summary>
    /// Размер отображения, используемый для поиска наиболее подходящего размера для декодирования
    /// </summary>
    public Int32Size MaxSize
    {
        get => _maxSize;
    }

    /// <summary>
    /// Поворот декодированного изображения
    /// </summary>
    public ImageRotation Rotation
    {
        get => _rotation;
    }

    /// <summary>
    /// Отключено ли использование на видеокарте
    /// </summary>
    public bool DisableGpu
    {
        get => _disableGpu;
    }

    #endregion // Открытые атрибуты


    #region Открытые методы

    /// <summary>
    /// Проверяет равенство с передаваемым объектом
    /// </summary>
    /// <param name="other">Объект, с которым выполняется сравнение</param>
    /// <returns>Равны - true, не равны - false.</returns>
    public bool Equals(OptimalVideoDecoderParams other)
    {
        if (other is null)
            return false;

        // The sizes are compared with != on Int32Size; the rotation is compared with Equals.
        if (other.Size != Size)
            return false;

        if (other.MaxSize != MaxSize)
            return false;

        if (other.Rotation.Equals(Rotation) == false)
            return false;

        if (other.DisableGpu != DisableGpu)
            return false;

        return true;
    }

    public override bool Equals(object obj)
    {
        return Equals(obj as OptimalVideoDecoderParams);
    }

    public override int GetHashCode()
    {
        // XOR of the field hashes: objects that are equal always get the same hash.
        return
            Size.GetHashCode() ^ MaxSize.GetHashCode() ^ Rotation.GetHashCode() ^ DisableGpu.GetHashCode();
    }

    #endregion // Открытые методы

    #region Поля

    /// <summary>
    /// Empty size and default rotation; DecodedVideoParamsTracker treats parameters equal to this
    /// as no decoding request.
    /// </summary>
    public static OptimalVideoDecoderParams Empty =
      new OptimalVideoDecoderParams(Int32Size.Empty, Int32Size.Empty, ImageRotation.CreateDefault(), false);

    #endregion // Поля
}
