/// <summary>
/// Describes a parameter by type and name, with required and read-only flags.
/// </summary>
public struct ParameterDescriptor {
    public System.Type ParameterType;

    public string Name;

    public bool IsRequired;

    public bool IsReadOnly;
}
