/// <summary>
/// Holds fixed retry-delay settings: initial delay, growth factor, jitter factor and a delay
/// ceiling.
/// </summary>
public class BackoffSettings
{
    public readonly double InitialDelaySeconds = 0.1;
    public readonly double GrowthFactor = 1.25;
    public readonly double JitterFactor = 0.1;
    public readonly double MaxDelayMs = 1000;
}
