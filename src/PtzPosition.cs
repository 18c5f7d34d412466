/// <summary>
/// Mutable value type holding pan, tilt and zoom as doubles; because it is a struct, assignment
/// produces independent copies.
/// </summary>
public struct PtzPosition
{
    public double Pan;
    public double Tilt;
    public double Zoom;
}
