/// <summary>
/// A value type with public mutable fields. Assigning it, or reading it from a list or dictionary,
/// gives a copy, so changing that copy leaves the stored registration as it was.
/// </summary>
public struct ServiceRegistration {
    public System.Type ServiceType;
    public System.String ServiceName;
    public System.Boolean IsEnabled;
    public System.Boolean IsSingleton;
}
