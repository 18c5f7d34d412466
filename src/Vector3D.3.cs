/// <summary>
/// Plain three-component vector with X, Y and Z stored as doubles.
/// </summary>
public struct Vector3D {
	public double X;
	public double Y;
	public double Z;
}
