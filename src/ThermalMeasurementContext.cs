/*
 * Bundles black-body settings with an integer origin point and one float value. All are fixed at
 * construction, and the origin defaults to (0, 0) and the float to 0.
 */
using Gardalor.CameraAnalytics.Temperature;

public class ThermalMeasurementContext
{
    private readonly BlackBodySettings _blackBodySettings;

    private readonly int _x;
    private readonly int _y;

    private readonly float _temperatureOfCenterBlackBody;

    public ThermalMeasurementContext(BlackBodySettings blackBodySettings, int x = 0, int y = 0, float temperatureOfCenterBlackBody = 0)
    {
        _blackBodySettings = blackBodySettings;

        _x = x;
        _y = y;

        _temperatureOfCenterBlackBody = temperatureOfCenterBlackBody;
    }

    public BlackBodySettings Calibration => _blackBodySettings;

    public int OriginX => _x;
    public int OriginY => _y;

    /// <summary>
    /// Returns the constructor's temperatureOfCenterBlackBody argument.
    /// </summary>
    public float Emissivity => _temperatureOfCenterBlackBody;
}
