/*
 * Read-only holder of a provider id, an active flag and a list of names.
 */
using System.Collections.Generic;

public class ProviderInfo
{
    private readonly int _id;
    private readonly bool _isActive;
    private readonly List<string> _names;

    public ProviderInfo(int id, bool isActive, List<string> names)
    {
        _id = id;
        _isActive = isActive;
        // The names list is kept by reference, so the caller and Names share one list whose
        // contents can still change.
        _names = names;
    }

    public int Id
    {
        get { return _id; }
    }

    public bool IsActive
    {
        get { return _isActive; }
    }

    public List<string> Names
    {
        get { return _names; }
    }
}
