/// <summary>
/// Mutable value type holding three double coordinates, X, Y and Z.
/// </summary>
public struct Point3D
{
	public double X;
	public double Y;
	public double Z;
}
