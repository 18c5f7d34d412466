/*
 * Provides a list of archive playback speeds and maps between a speed and its position in that
 * list. GetSpeedIndex and GetSpeedAt both fall back to normal speed 1.0, and they throw when the
 * list lacks 1.0.
 */
using System.Collections.Generic;
using System.Linq;
using Gardalor;

/// <summary>
/// Archive playback speeds.
/// </summary>
public class ArchiveSpeeds
{
    public readonly static List<double> DefaultSpeeds = new List<double> { 0.1, 0.2, 0.5, 1, 2, 5, 10, 20, 60, 120 };
    /// <summary>
    /// Keeps the default entries up to 5, so it holds 0.1, 0.2, 0.5, 1, 2 and 5.
    /// </summary>
    public readonly static List<double> SlowSpeeds = DefaultSpeeds.Where(speed => speed <= 5).ToList();

    //speed by default
    public const double defaultReplaySpeed = 1.0;
    private const double defaultSpeed = 5.0;
    private List<double> speeds = null;

    public List<double> Speeds
    {
        get { return speeds; }
        set { speeds = value; }
    }

    public ArchiveSpeeds(List<double> speeds = null)
    {
        // A null argument makes this instance share the static DefaultSpeeds list itself, not a
        // copy of it.
        Speeds = speeds ?? DefaultSpeeds;
    }

    /// <summary>
    /// A speed not in the list falls back to the index of 1.0. For example, 3.0 with the default
    /// list gives index 3.
    /// </summary>
    public int GetSpeedIndex(double speed)
    {
        int index = Speeds.IndexOf(speed);
        if (index < 0)
        {
            index = Speeds.IndexOf(defaultReplaySpeed);
        }

        if (index < 0)
        {
            throw new GardalorException("Error when choosing an archive speed indication of the speed." +
                "In the speed list, there is no normal playback speed (1.0)");
        }
        return index;
    }

    /// <summary>
    /// The speed linking: the index => speed
    /// </summary>
    public double GetSpeedAt(int speedIndex)
    {
        // Only an index past the end is redirected. With the default ten speeds, index 10 returns
        // 1.0 instead of reading out of range.
        if (Speeds.Count <= speedIndex)
        {
            if (!Speeds.Contains(defaultReplaySpeed))
            {
                throw new GardalorException("Error when choosing a reference speed of an archive in the index." +
                "In the speed list, there is no normal playback speed (1.0)");
            }
            return defaultReplaySpeed;
        }
        return Speeds[speedIndex];
    }
}
