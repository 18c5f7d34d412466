/*
 * Value type holding an RGB colour, two coordinate pairs as doubles, an integer threshold and an
 * inversion flag.
 */
#pragma warning disable 1591
#pragma warning disable 1591
public struct PixelSamplingParams
{
    public byte Red;
    public byte Green;
    public byte Blue;
    public double X1;
    public double Y1;
    public double X2;
    public double Y2;
    public int Threshold;
    public bool IsInverted;
}
#pragma warning restore 1591
