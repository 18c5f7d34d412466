public struct ColorRegion
{
    public byte Red;
    public byte Green;
    public byte Blue;
    public double Left;
    public double Top;
    public double Right;
    public double Bottom;
    public int Index;
    public bool IsValid;
}
