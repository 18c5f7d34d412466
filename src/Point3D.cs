/// <summary>
/// Mutable value type holding a point's three double coordinates.
/// </summary>
public struct Point3D {
    public double X;

    public double Y;

    public double Z;
}
