/// <summary>
/// Per-frame value record with three byte fields, a scale and offset, an X/Y position, an index and
/// a visibility flag.
/// </summary>
public struct FrameMetrics
{
    public byte Level;
    public byte Quality;
    public byte Category;
    public double Scale;
    public double Offset;
    public double X;
    public double Y;
    public int Index;
    public bool IsVisible;
}
