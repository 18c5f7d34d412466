/*
 * Exposes legacy config entries and a method to convert to the new config.
 */
using System.Collections.Generic;

public interface IConfigMigrator
{
    List<LegacyConfigEntry> LegacyConfigs { get; }
    void ConvertToNewConfig();
}
