/// <summary>
/// This class describes a list point what composes a cluster.
/// </summary>
public struct PixelPoint
{
    public int X, Y;
    public PixelPoint(int x, int y)
    {
        X = x;
        Y = y;
    }
}
