/// <summary>
/// Mutable value type with double fields X, Y and Z, the same fields as Point3D.
/// </summary>
public struct Vector3D
{
    public double X;
    public double Y;
    public double Z;
}
