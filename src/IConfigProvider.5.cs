/// <summary>
/// Exposes one method that returns an IByteCounters instance.
/// </summary>
public interface IConfigProvider
{
    IByteCounters GetByteCounters();
}
