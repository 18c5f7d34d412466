/// <summary>
/// Mutable value type holding three double components.
/// </summary>
public struct Vector3D {
    public double X;

    public double Y;

    public double Z;
}
