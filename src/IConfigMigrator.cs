/// <summary>
/// Migrator exposing a list of config items and a conversion to the new config.
/// </summary>
public interface IConfigMigrator
{
    System.Collections.Generic.List<ObjectModel2> ConfigItems { get; }
    void ConvertToNewConfig();
}
