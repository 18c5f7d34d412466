/// <summary>
///     Denotes a high precision vector.
/// </summary>
public struct PreciseVector
{
    /// <summary>
    /// Doubles are used so that values keep full precision.
    /// </summary>
    public double X;
    public double Y;
    public double Z;
}
