/// <summary>
/// Reader settings with defaults: caching and verification on, one thread, Capacity zero.
/// </summary>
public class ChunkReaderOptions
{
    public int Capacity;

    public bool UseCache = true;

    public bool Verify = true;

    public int ThreadCount = 1;
}
