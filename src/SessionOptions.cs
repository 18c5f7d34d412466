/// <summary>
/// Plain settings bag defaulting to enabled, verbose, one retry and zero limit.
/// </summary>
public class SessionOptions
{
    public int Limit;
    public bool Enabled = true;
    public bool Verbose = true;
    public int Retries = 1;

    public SessionOptions()
    {
    }
}
