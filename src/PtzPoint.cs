/// <summary>
/// Ответ камеры pelco с координатами данной точки в кадре
/// </summary>
public struct PtzPoint
{
    /// <summary>
    /// This is a value type, so assignments copy all three coordinates.
    /// </summary>
    public double X;
    public double Y;
    public double Z;
}
