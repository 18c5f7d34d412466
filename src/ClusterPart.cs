/// <summary>
/// Holds one cluster's part index, size and X/Y position, with a shared all-zero Empty instance.
/// </summary>
public class ClusterPart
{
    public int Part;
    public double Size;
    public double X;
    public double Y;

    public static readonly ClusterPart Empty = new ClusterPart()
    {
        Part = 0,
        Size = 0,
        X = 0,
        Y = 0
    };
}
