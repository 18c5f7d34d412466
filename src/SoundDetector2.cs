/*
 * Measures the loudness of 16-bit audio frames as the mean absolute deviation from their mean
 * sample. It also keeps a ring of the last 100 levels and uses their average as a background
 * level. Process computes the level, stores it, then averages the ring, so the background always
 * includes the current frame.
 */
using System;
using System.Numerics;
using Gardalor.Analysis.SoundAnalysis;
using Gardalor.RealTimeFrameProviding;

public class SoundDetector2
{
    /// <summary>
    /// Настройки для анализ аудио
    /// </summary>
    private SoundDetectorParameters parameters;

    /// <summary>
    /// Параметры для анализа аудио
    /// </summary>
    public SoundDetectorParameters Parameters
    {
        get { return parameters; }
    }

    /// <summary>
    /// Entries of -1 mark empty slots. ComputeLevel never returns a negative number, so -1 cannot
    /// be mistaken for a real level.
    /// </summary>
    private double[] levelHistory;

    private int historyIndex;

    public SoundDetector2(SoundDetectorParameters detectorParameters)
    {
        parameters = detectorParameters;
        levelHistory = new double[100];
        for (int i = 0; i < levelHistory.Length; i++)
        {
            levelHistory[i] = -1;
        }

        historyIndex = 0;
    }

    /// <summary>
    /// Averages only entries &gt;= 0. That skips empty slots and also NaN levels, because NaN &gt;=
    /// 0 is false. With no valid entries, it returns 0.
    /// </summary>
    private double ComputeBackgroundLevel()
    {
        int i = 0;
        double value = 0;
        int sampleCount = 0;

        for (; i < levelHistory.Length; i++)
        {
            if (levelHistory[i] >= 0)
            {
                value += levelHistory[i];
                sampleCount++;
            }
        }

        if (sampleCount > 0)
        {
            return value / sampleCount;
        }

        return 0d;
    }

    /// <summary>
    /// Wraps the index to 0 before writing, so after 100 calls the oldest level is overwritten.
    /// </summary>
    private void AddLevel(double level)
    {
        if (historyIndex >= levelHistory.Length)
        {
            historyIndex = 0;
        }

        levelHistory[historyIndex] = level;
        historyIndex++;        
    }

    /// <summary>
    /// Поиск текущего уровня
    /// </summary>
    /// <param name="buffer">Аудиокадр</param>
    public static double ComputeLevel(IAudioBuffer buffer)
    {
        double value = 0;
        double am = 0;
        int n = buffer.Data.Length / 2;
        double[] dtAmplitude = new double[n];
        for (int i = 0; i < buffer.Data.Length; i += 2)
        {
            // Reads each sample in machine byte order. An odd byte count makes the last read
            // throw.
            double amplitude = System.BitConverter.ToInt16(buffer.Data, i);
            am += amplitude;

            dtAmplitude[i / 2] = amplitude;
        }
        // Divides by the sample count. For 4 bytes with samples 100
        // and 300, the mean is 400 / 2 = 200.
        am = am / n;

        for (int i = 0; i < n; i++)
        {
            double amplitude = dtAmplitude[i];
            value = value + Math.Abs(am - amplitude);
        }

        // The result is the absolute deviation sum, divided by twice the byte length.
        // An empty buffer gives NaN.
        return value / buffer.Data.Length / 2;
    }

    public SoundDetectorData Process(IAudioBuffer sFrame)
    {
        // Samples 100 and 300 in 4 bytes have mean 200. The deviations sum to 200, and 200 / 4 / 2
        // gives level 25.
        double level = SoundDetector2.ComputeLevel(sFrame);
        AddLevel(level);

        // Spectr is left null, and DetectLevel is the constant 2000.
        var result = new Gardalor.RealTimeFrameProviding.SoundDetectorData()
        {
            Level = level,
            BkgLevel = ComputeBackgroundLevel(),
            Spectr = null,
            DetectLevel = 2000,
        };
        return result;
    }
}
