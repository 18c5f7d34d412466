/// <summary>
/// A plain detection settings struct: an RGB colour as bytes, scale and step factors, X and Y,
/// minimum neighbours and a fast-mode switch.
/// </summary>
public struct RawDetectionSettings
{
    public byte Red;
    public byte Green;
    public byte Blue;
    public double ScaleFactor;
    public double StepFactor;
    public double X;
    public double Y;
    public int MinNeighbors;
    public bool UseFastMode;
}
