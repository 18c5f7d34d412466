/// <summary>
/// Geographic point.
/// </summary>
public struct Vector3D
{
    /// <summary>
    /// X is longitude, not latitude, which is the reverse of the usual latitude-longitude order.
    /// </summary>
    public double X;      // долгота
    public double Y;      // широта
    public double Z;      // высота на уровнем моря
}
