/// <summary>
/// Red, green and blue bytes alongside minimum, maximum, mean, deviation, count and a validity
/// flag.
/// </summary>
public struct PixelStatistics {
    public byte Red;
    public byte Green;
    public byte Blue;
    public double Minimum;
    public double Maximum;
    public double Mean;
    public double Deviation;
    public int Count;
    public bool IsValid;
}
