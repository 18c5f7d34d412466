/// <summary>
/// A mutable pair of double coordinates, X and Y.
/// </summary>
public struct Point2D
{
    public double X;
    public double Y;
}
