/// <summary>
/// Ответ камеры pelco с углами поворота ptz камеры
/// </summary>
public struct PtzAngles
{
    /// <summary>
    /// These are plain double fields with no range enforced, and the struct has value-copy
    /// semantics.
    /// </summary>
    public double X;
    public double Y;
    public double Z;
}
