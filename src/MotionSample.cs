using System;

/// <summary>
/// One motion reading of a channel: when it was taken, whether motion was seen and how strong it
/// was (0 means none).
/// </summary>
public class MotionSample
{
    public DateTime Time { get; set; }

    public bool IsDetected { get; set; }

    public Guid ChannelId { get; set; }

    public int MotionLevel { get; set; }

    /// <summary>
    /// How likely the reading is real motion (0 means none); TagSelector picks the highest.
    /// </summary>
    public double RealDataProbability { get; set; }

    /// <summary>
    /// Id of the tracked object the reading belongs to.
    /// </summary>
    public Guid uid { get; set; }
}
