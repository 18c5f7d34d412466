/// <summary>
/// Supplies an ICounterSource through a single parameterless method.
/// </summary>
public interface IDataSourceProvider
{
    ICounterSource GetDataSource();
}
