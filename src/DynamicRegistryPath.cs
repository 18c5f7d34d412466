/// <summary>
/// Path read from a registry value
/// </summary>
class DynamicRegistryPath
{
    private readonly string _keyName;
    private readonly string _valueName;

    public DynamicRegistryPath(string keyName, string valueName)
    {
        _keyName = keyName;
        _valueName = valueName;
    }

    public string Value
    {
        // The registry is read on every access, so a changed value shows on the next read, and a
        // null result stays null.
        get { return EnvironmentHelper.ReadRegistryValue(_keyName, _valueName, string.Empty)?.ToString(); }
    }
}
