/// <summary>
/// Supplies a ConfigSource to code that needs configuration data.
/// </summary>
public interface IDataProvider
{
    ConfigSource GetConfigSource();
}
