/// <summary>
/// Single-method contract returning a DataSourceDescriptor for its data source.
/// </summary>
public interface IDataSource
{
    DataSourceDescriptor GetDataSource();
}
