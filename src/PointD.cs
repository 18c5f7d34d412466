/// <summary>
/// A point with double-precision X and Y.
/// </summary>
public struct PointD
{
    public double X;
    public double Y;
}
