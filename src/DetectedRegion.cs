/// <summary>
/// One detection result: three byte channels, a rectangle given by its four edges as doubles, an
/// index and a validity flag.
/// </summary>
public struct DetectedRegion
{
    public byte Channel0;
    public byte Channel1;
    public byte Channel2;

    public double Left;
    public double Top;
    public double Right;
    public double Bottom;

    public int Index;
    public bool IsValid;
}
