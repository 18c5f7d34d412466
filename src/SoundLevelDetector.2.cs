/*
 * Measures each audio frame's loudness as the mean absolute deviation of its 16-bit samples and
 * keeps a running background level. Process computes the frame's level and stores it in a 100-slot
 * ring buffer. It then reports that level together with the average of all slots filled so far and
 * a fixed detect level of 2000.
 */
using System;

using Gardalor.Analysis.SoundAnalysis;
using Gardalor.RealTimeFrameProviding;

public class SoundLevelDetector
{
    private SoundDetectorParameters m_parameters;

    /// <summary>
    /// This is a ring buffer of recent levels. A value of -1 marks an unused slot and is skipped by
    /// GetCurrentBkg, so the background averages only stored levels until all 100 slots are filled.
    /// </summary>
    private double[] m_noiseLevels;
    private int m_curLevelId = 0;


    public SoundDetectorParameters Parameters
    {
        get { return m_parameters; }
    }

    public SoundLevelDetector(SoundDetectorParameters p)
    {
        m_parameters = p;

        m_noiseLevels = new double[100];
        for (int i = 0; i < m_noiseLevels.Length; i++)
        {
            m_noiseLevels[i] = -1.0;
        }

        m_curLevelId = 0; ;
    }

    private double GetCurrentBkg()
    {
        int count = 0;
        double ret = 0;
        for (int i = 0; i < m_noiseLevels.Length; i++)
        {
            if (m_noiseLevels[i] >= 0.0)
            {
                ret += m_noiseLevels[i];
                count++;
            }
        }
        // Returns 0 before any level has been stored.
        if (count > 0)
            return ret / (double)count;
        else
            return 0;
    }

    private void PutLevel(double level)
    {
        // After the 100th level the index wraps to 0, so each new level overwrites the oldest one.
        if (m_curLevelId >= m_noiseLevels.Length)
            m_curLevelId = 0;
        m_noiseLevels[m_curLevelId] = level;
        m_curLevelId++;
    }

    public static double MeanAbsoluteDeviation(IAudioStream sFrame)
    {
        double ret = 0.0;
        double avg = 0.0;
        // Each sample is two bytes. With an odd byte count, the final ToInt16 call would start at
        // the last byte and throw.
        int count = sFrame.AudioData.Length / 2;
        double[] tmpl = new double[count];
        int cNum;

        for (int i = 0; i < sFrame.AudioData.Length; i = i + 2)
        {
            Int16 val = BitConverter.ToInt16(sFrame.AudioData, i);
            avg += (double)val;
            tmpl[i / 2] = val;
        }
        // Divides by the sample count (half the byte count), so with 4 samples (8 bytes) summing
        // to 400 the result is 400 / (8 / 2) = 100.
        avg = avg / ((double)sFrame.AudioData.Length / 2);

        for (cNum = 0; cNum < count; cNum++)
        {
            double val = tmpl[cNum];
            ret += Math.Abs(avg - val);
        }
        // This evaluates left to right as (ret / byteCount) / 2. For 4 samples (8 bytes) with
        // deviation sum 80, the result is 80 / 8 / 2 = 5.
        return ret / (double)sFrame.AudioData.Length / 2;
    }

    public Gardalor.RealTimeFrameProviding.SoundDetectorData Process(IAudioStream sFrame)
    {

        double level = MeanAbsoluteDeviation(sFrame);
        PutLevel(level);
        // Spectr is left null and DetectLevel is the constant 2000. BkgLevel already includes the
        // level stored just above.
        return new Gardalor.RealTimeFrameProviding.SoundDetectorData()
        {
            Level = level,
            BkgLevel = GetCurrentBkg(),
            Spectr = null,
            DetectLevel = 2000
        };

    }

}
