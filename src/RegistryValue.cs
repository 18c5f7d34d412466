/// <summary>
/// Reads the registry on every access to Value, with no caching. It returns null when the key is
/// missing, the supplied default (an empty string) when only the value name is missing, and
/// otherwise the value's string form.
/// </summary>
class RegistryValue
{
    readonly string _keyName;
    readonly string _valueName;
    public RegistryValue(string keyName, string valueName)
    {
        _keyName = keyName;
        _valueName = valueName;
    }

    public string Value
    {
        get
        {
            var val = Microsoft.Win32.Registry.GetValue(_keyName, _valueName, string.Empty);
            if (val == null)
                return null;

            return val.ToString();
        }
    }
}
