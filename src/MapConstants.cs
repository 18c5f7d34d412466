/// <summary>
/// Map defaults and limits: default latitude and longitude, zoom range 3 to 18, two coordinate
/// decimals, and tolerances of 0.0001 for coordinates and distances.
/// </summary>
public static class MapConstants
{
    /// <summary> 
    /// Координаты камеры
    /// </summary>
    public const double DefaultLatitude = 57.62359410d;
    public const double DefaultLongitude = 56.885132400d;

    public const int MinZoomLevel = 3;
    public const int MaxZoomLevel = 18;
    public const int CoordinateDecimals = 2;

    public const double CoordinateTolerance = 0.0001;

    public const double DistanceTolerance = 0.0001;
}
