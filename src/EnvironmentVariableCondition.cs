/// <summary>
/// Name and value pair tested by PluginConditionChecker through DynamicRegistryPath.
/// </summary>
class EnvironmentVariableCondition
{
    public string Name;
    public string Value;
}
