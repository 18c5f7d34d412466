/// <summary>
/// Holds a major and minor byte pair. It equals another instance only when the runtime type and
/// both bytes match, and it prints as text such as "v1.11".
/// </summary>
public class VersionedStuff
{
    public byte Major;
    public byte Minor;

    protected bool Equals(VersionedStuff other)
    {
        return Major == other.Major && Minor == other.Minor;
    }

    public override bool Equals(object obj)
    {
        if (ReferenceEquals(null, obj))
            return false;
        if (ReferenceEquals(this, obj))
            return true;
        if (obj.GetType() != GetType())
            return false;
        return Equals((VersionedStuff) obj);
    }

    public override string ToString()
    {
        return string.Format("v{0}.{1}", Major, Minor);
    }
}
