/*
 * Keeps per-channel temperature trackers and computes face and black-body temperatures from
 * thermal grids. The registry maps a channel id to the tracker registered for it. Each tracker
 * holds the frames of the last ten seconds under one lock. GetRegionTemperature picks the frame
 * nearest a face's timestamp and takes the hottest cell in the face rectangle. It then corrects
 * that reading by how far the black-body hot spot, read from the same frame, is from its expected
 * temperature. CalculateBlackBodySystemTemperature locates that hot spot in the newest frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor;
using Gardalor.CameraAnalytics.Settings;
using Gardalor.CameraAnalytics.Temperature;

public class TemperatureProviderRegistry : ICameraAnalyticsProvider
{
    /// <summary>
    /// Keyed by channel id. This dictionary is not guarded by any lock.
    /// </summary>
    private readonly Dictionary<Guid, IFrameTemperatureProvider> _temperatureReceivers
        = new Dictionary<Guid, IFrameTemperatureProvider>();

    /// <summary>
    /// Returns null when no receiver has been set for the channel. FindTemperatureProvider below
    /// behaves the same way.
    /// </summary>
    public IFrameTemperatureProvider GetTemperatureProvider(Guid channelId)
    {
        IFrameTemperatureProvider temperatureProvider;
        return _temperatureReceivers.TryGetValue(channelId, out temperatureProvider)
            ? temperatureProvider
            : null;
    }
    
    public void SetTemperatureReceiver(Guid channelId, FrameTemperatureTracker receiver)
    {
        // Replaces any receiver already set for the channel. The cast cannot fail because
        // FrameTemperatureTracker implements IFrameTemperatureProvider.
        _temperatureReceivers[channelId] = (IFrameTemperatureProvider) receiver;

    }

    public IFrameTemperatureProvider FindTemperatureProvider(Guid channelId)
    {
        IFrameTemperatureProvider receiver;
        _temperatureReceivers.TryGetValue(channelId, out receiver);
        return receiver;
    }

}

public class FrameTemperatureTracker : IFrameTemperatureReceiver,IFrameTemperatureProvider
{
    /// <summary>
    /// Frames older than this, measured against the clock when a new frame arrives, are dropped.
    /// </summary>
    private static readonly TimeSpan SearchMeasurementDeviation = TimeSpan.FromSeconds(10);

    private readonly string _provider;
    /// <summary>
    /// Replaced by UpdateSettings outside the lock. It is read on each face temperature correction.
    /// </summary>
    private ThermalMeasurementSettings _thermalMeasurementSettings;

    private readonly List<TemperatureMeasurement> _temperatures = new List<TemperatureMeasurement>();
    private readonly object _temperaturesLock = new object();

    private readonly IMcLogger _logger = LogHost.GetLogger2("FaceTemperatureLog");

    public FrameTemperatureTracker(string provider, ThermalMeasurementSettings thermalMeasurementSettings)
    {
        _provider = provider;
        _thermalMeasurementSettings = thermalMeasurementSettings;
    }

    public void UpdateSettings(ThermalMeasurementSettings s)
    {
        _thermalMeasurementSettings = s;
    }

    /// <summary>
    /// One thermal frame. The grid is indexed [x, y]: dimension 0 is columns and dimension 1 is
    /// rows.
    /// </summary>
    private class TemperatureMeasurement
    {
        private readonly DateTime _measurementTimeUtc;
        private readonly float[,] _temperatures;

        public TemperatureMeasurement(DateTime measurementTimeUtc, float[,] temperatures)
        {
            _measurementTimeUtc = measurementTimeUtc;
            _temperatures = temperatures;
        }

        public DateTime TimeUtc
        {
            get { return _measurementTimeUtc; }
        }

        public float[,] Temperatures
        {
            get { return _temperatures; }
        }
    }
        
    /// <summary>
    /// Adds the frame, then prunes by wall-clock time. For example, with now at 12:00:20, a frame
    /// stamped 12:00:05 gives 05 + 10 = 15 &lt; 20, so it is removed even if it was just added.
    /// </summary>
    public void AddNewMeasurement(DateTime measurementTimeUtc, float[,] temperatures)
    {
        var newItem = new TemperatureMeasurement(measurementTimeUtc, temperatures);
        
        lock (_temperaturesLock)
        {
            _temperatures.Add(newItem);
        }

        var utcNow = DateTime.UtcNow;
        lock (_temperaturesLock)
        {
            _temperatures.RemoveAll(x => x.TimeUtc + SearchMeasurementDeviation < utcNow);
        }
    }

    /// <summary>
    /// Returns 0 when no frames are held, when no cell in the region is positive, or when any step
    /// throws.
    /// </summary>
    public float GetRegionTemperature(DateTime dateTimeUtc, System.Windows.Rect normalizedFaceRect)
    {
        try
        {
            lock (_temperaturesLock)
            {
                if (_temperatures.Count == 0)
                    return 0;

                var closestData = FindMeasurement(dateTimeUtc);
                

                // The hottest cell found so far. It starts at 0, so a region with no positive cell
                // yields 0.
                var faceSquare = 0f;

                var sizeX = closestData.Temperatures.GetLength(0);
                var sizeY = closestData.Temperatures.GetLength(1);
                // Scales the normalized rectangle to cells and clamps it. For example, with 80
                // columns, Left 0.25 and Right 0.5 give 20 and 40, so columns 20 to 39 are
                // scanned. Right is exclusive and capped at size-1, so the last column and row are
                // never read.
                var left = Math.Min((int) (sizeX * normalizedFaceRect.Left), sizeX - 2);
                var right = Math.Min((int) (sizeX * normalizedFaceRect.Right), sizeX - 1);
                var top = Math.Min((int) (sizeY * normalizedFaceRect.Top), sizeY - 2);
                var bottom = Math.Min((int) (sizeY * normalizedFaceRect.Bottom), sizeY - 1);

                for (int x = left; x < right; x++)
                {
                    for (int y = top; y < bottom; y++)
                    {
                        if (closestData.Temperatures[x, y] > faceSquare)
                            faceSquare = closestData.Temperatures[x, y];
                    }
                }

                // A CSV dump is written only for a positive reading with deep logging on, and it
                // runs on a pool thread so the lock is not held during file output.
                if (faceSquare > 0 && LogHost.IsDeepLoggingEnabled)
                    System.Threading.Tasks.Task.Run(() => SaveMeasurementsToCSV(closestData));
                
                // Correction runs while still holding the lock, because it calls FindMeasurement
                // on the shared list.
                return CalculateFaceTemperature(dateTimeUtc, faceSquare);
            }
        }
        catch (Exception exc)
        {
            _logger.LogInfoException(exc, _provider + ": Failed to get region temp");
        }

        return 0;
    }

    /// <summary>
    /// Locates the hottest cell in a black-body area of the newest frame. A width or height of 0
    /// means the scan runs to the frame edge, and the context keeps the given w and h unchanged.
    /// </summary>
    public ThermalMeasurementContext CalculateBlackBodySystemTemperature(int x, int y, int w, int h)
    {
        lock (_temperaturesLock)
        {
            if (_temperatures.Count == 0)
                return new ThermalMeasurementContext(new BlackBodySettings(), 0, 0, 0f);
            var closestData = _temperatures.Last();


            var sizeX = closestData.Temperatures.GetLength(0);
            var sizeY = closestData.Temperatures.GetLength(1);
            var left = x;
            var top = y;
            var right = w == 0 ? sizeX : w;
            var bottom = h == 0 ? sizeY : h;

            // Out-of-grid x or y throws here, and this method does not catch it.
            var max = closestData.Temperatures[x, y];
            // The scan runs from x to x + right inclusive and stops at the edge. For example, with
            // 160 columns, x = 10 and w = 0, it scans columns 10 to 159.
            for (int i = x; i <= right + x; i++)
            {
                if (i > sizeX - 1)
                    break;
                for (int u = y; u <= bottom + y; u++)
                {
                    if (u > sizeY - 1)
                        break;
                    // Ties update the position, so the last hottest cell in scan order is
                    // reported.
                    if (max > closestData.Temperatures[i, u])
                        continue;

                    max = closestData.Temperatures[i, u];
                    left = i;
                    top = u;
                }
            }
            return new ThermalMeasurementContext(new BlackBodySettings()
                   {
                       MaxHotSpotXCoordinate = left,
                       MaxHotSpotYCoordinate = top,
                       BlackBodyAreaHeight = h,
                       BlackBodyAreaWidth = w,
                       BlackBodyAreaXCoordinate = x,
                       BlackBodyAreaYCoordinate = y
                   }, sizeX, sizeY, max);
        }
    }

    /// <summary>
    /// Applies an offset correction. For example, with expected 37.0, a measured black body of 38.2
    /// gives an error of 1.2, so a sensor value of 36.5 becomes 35.3. The input is returned
    /// unchanged without black-body settings, with an expected value of 0, or when it truncates to
    /// 0.
    /// </summary>
    private float CalculateFaceTemperature(DateTime dateTime, float sensorTemperature)
    {
        if (_thermalMeasurementSettings.BlackBodySettings == null || _thermalMeasurementSettings.BlackBodySettings.ExpectedBlackBodyTemperatureCelsius == 0 ||
            (int)sensorTemperature == 0) return sensorTemperature;
        var blackBodySensorTemperatureMeasured = GetBlackBodyTemperature(dateTime,_thermalMeasurementSettings.BlackBodySettings.MaxHotSpotXCoordinate,
                                                                         _thermalMeasurementSettings.BlackBodySettings.MaxHotSpotYCoordinate);
        var error = blackBodySensorTemperatureMeasured - _thermalMeasurementSettings.BlackBodySettings.ExpectedBlackBodyTemperatureCelsius;
        return sensorTemperature - error;
    }

    /// <summary>
    /// Takes the maximum over the 6x6 cells x-3 to x+2 and y-3 to y+2 of the frame nearest the
    /// time, starting from 0. If that window leaves the grid, it logs and returns the single cell
    /// at (x, y).
    /// </summary>
    private float GetBlackBodyTemperature(DateTime dateTime, int x, int y)
    {
        var closestData = FindMeasurement(dateTime);
        try
        {
            float max = 0;
            
            for (int i = x - 3; i < x + 3; i++)
            {
                for (int u = y - 3; u < y + 3; u++)
                {
                    if (closestData.Temperatures[i, u] > max)
                        max = closestData.Temperatures[i, u];
                }
            }
            return max;
        }
        catch (Exception ex)
        {
            _logger.LogInfoException(ex, "Error while GetBlackBodyTemperature");
            return closestData.Temperatures[x, y];
        }
    }
    

    /// <summary>
    /// Writes one text row per y and one column per x, each value separated by a semicolon, with a
    /// comma as the decimal mark. The file lands in the working directory, named from the provider
    /// and the frame's 12-hour time.
    /// </summary>
    private void SaveMeasurementsToCSV(TemperatureMeasurement measurement)
    {
        try
        {
            var text = new System.Text.StringBuilder();
            int bufColNum = measurement.Temperatures.GetLength(0);
            int bufLineNum = measurement.Temperatures.GetLength(1);
            for (int line = 0; line < bufLineNum; line++)
            {
                for (int column = 0; column < bufColNum; column++)
                {
                    text.Append(measurement.Temperatures[column, line].ToString(System.Globalization.CultureInfo.InvariantCulture).Replace('.', ','));
                    text.Append(";");
                }
                text.AppendLine();
            }
            System.IO.File.WriteAllText($"Temp_{_provider}_{measurement.TimeUtc:hh.mm.ss.fff}.csv", text.ToString());
        }
        catch (Exception exc)
        {
            _logger.LogInfoException(exc, _provider + ": failed to save to csv");
        }
    }

    /// <summary>
    /// Picks the frame whose time is nearest the face time. The list must be non-empty because Last
    /// throws otherwise, and callers hold the lock. For example, frames at 10.0, 10.4 and 10.8 s
    /// with a face at 10.5 give gaps of 0.5, 0.1 and 0.3, so the 10.4 frame is chosen. On equal
    /// gaps the earlier frame is kept.
    /// </summary>
    private TemperatureMeasurement FindMeasurement(DateTime faceTimeUtc)
    {
        var closest = _temperatures.Last();
        var timeDistance = TimeSpan.MaxValue;
        foreach (var m in _temperatures)
        {
            var currentTimeDiff = m.TimeUtc - faceTimeUtc;
            var timeDistAbsolute = currentTimeDiff.Duration();
            if (timeDistance <= timeDistAbsolute) 
                continue;
            timeDistance = timeDistAbsolute;
            closest = m;
        }
        // Used only for the log line. It finds the first frame sharing the chosen frame's time.
        var index = _temperatures.FindIndex(x => x.TimeUtc == closest.TimeUtc);
        _logger.LogInfo($"{_provider}: Closet temperature measurement index: {index}, " +
                        $"face time: {faceTimeUtc:s}, " +
                        $"closest measurement time: {closest.TimeUtc:s}, " +
                        $"last measurement time: {_temperatures.Last().TimeUtc:s} " +
                        $"temps count: {_temperatures.Count}");
        return closest;
    }
}
