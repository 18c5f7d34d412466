/// <summary>
/// Mutable value type holding an X and a Y coordinate as doubles.
/// </summary>
public struct DoublePoint
{
    public double X;
    public double Y;
}
