/// <summary>
/// Value type for a colored rectangle with double coordinates, an index and a selection flag.
/// </summary>
public struct MotionRegion
{
    public byte Red;
    public byte Green;
    public byte Blue;
    public double Left;
    public double Top;
    public double Width;
    public double Height;
    public int Index;
    public bool IsSelected;
}
