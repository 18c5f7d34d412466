/// <summary>
/// Mutable value type holding a two-dimensional point with double-precision X and Y coordinates.
/// </summary>
public struct DoublePoint
{
    public double X;
    public double Y;
}
