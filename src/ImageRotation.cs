using Gardalor.Config;

/// <summary>
/// Поворот декодированного изображения: a value compared by its mode, so two default rotations
/// are equal (OptimalVideoDecoderParams.Empty relies on that).
/// </summary>
public struct ImageRotation
{
    private readonly RotationModes _mode;

    private ImageRotation(RotationModes mode)
    {
        _mode = mode;
    }

    /// <summary>
    /// No rotation.
    /// </summary>
    public static ImageRotation CreateDefault()
    {
        return new ImageRotation(RotationModes.None);
    }
}
