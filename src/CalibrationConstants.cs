/// <summary>
/// Holds fixed calibration constants: a latitude and longitude origin, two grid counts, a
/// precision, and per-axis tolerances.
/// </summary>
public static class CalibrationConstants
{
    public const double LatitudeOrigin = 57.6235941;
    public const double LongitudeOrigin = 56.8851324;
    public const int GridDivisions = 3;
    public const int GridSize = 18;
    public const int Precision = 2;
    public const double LatitudeTolerance = 0.0001;
    public const double LongitudeTolerance = 0.0001;
}
