/// <summary>
/// Mutable value type holding three double components: X, Y and Z.
/// </summary>
public struct ColorVector
{
    public double X;
    public double Y;
    public double Z;
}
