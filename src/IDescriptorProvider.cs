/// <summary>
/// Returns a counter provider, the only thing this interface exposes.
/// </summary>
public interface IDescriptorProvider
{
    ICounterProvider GetCounterProvider();
}
